/*
 * Sends a file or folder to the recycle bin through the shell's SHFileOperation on Windows NT,
 * passing a struct laid out like the native one; other platforms delete the item outright. A
 * nonzero shell result becomes a Win32Exception.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;

namespace FTM.Shared
{
    /// <summary>Operations of the Windows shell.</summary>
    public static class ShellUtils
    {
        private const int FO_DELETE = 3;
        /// <summary>
        /// ALLOWUNDO sends the delete to the recycle bin; the other flags keep the shell from
        /// showing confirmation, progress or error dialogs.
        /// </summary>
        private const ushort FOF_SILENT = 0x4, FOF_NOCONFIRMATION = 0x10, FOF_ALLOWUNDO = 0x40, FOF_NOERRORUI = 0x400;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHFILEOPSTRUCT
        {
            public IntPtr hwnd;
            public int wFunc;
            public string pFrom;
            public string pTo;
            public ushort fFlags;
            public bool fAnyOperationsAborted;
            public IntPtr hNameMappings;
            public string lpszProgressTitle;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern int SHFileOperation(ref SHFILEOPSTRUCT fileOp);

        /// <summary>
        /// Moves a file or folder to the recycle bin (deletes it where there is none); a failure
        /// throws a Win32Exception with the system's error code.
        /// </summary>
        public static void Recycle(string path)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                if (Directory.Exists(path))
                    Directory.Delete(path, true);
                else
                    File.Delete(path);
                return;
            }

            // pFrom holds null-ended names closed by one more null, hence the two appended; the
            // path is made full because undo needs it.
            var op = new SHFILEOPSTRUCT { wFunc = FO_DELETE, pFrom = Path.GetFullPath(path) + "\0\0", fFlags = (ushort)(FOF_ALLOWUNDO | FOF_NOCONFIRMATION | FOF_SILENT | FOF_NOERRORUI) };
            int result = SHFileOperation(ref op);
            if (result != 0)
                throw new Win32Exception(result);
        }
    }
}
