using System;
using System.IO;

namespace FTM.Shared
{
    /// <summary>File and folder conventions of the program.</summary>
    public static class FileUtils
    {
        /// <summary>The ProjectId of the open tree (Settings.CurrentProject); empty when there is none.</summary>
        public static Guid FtmProjectId
        {
            get
            {
                string tree = Settings.Default.CurrentProject;
                if (string.IsNullOrEmpty(tree) || !File.Exists(tree))
                    return Guid.Empty;
                using (var connection = FTM.Data.DF.Utils.ConnectionGenerator.Open(tree, true))
                using (var command = new System.Data.SQLite.SQLiteCommand("SELECT StringValue FROM Setting WHERE Name = 'ProjectId'", connection))
                    return Guid.TryParse(command.ExecuteScalar() as string, out Guid id) ? id : Guid.Empty;
            }
        }

        /// <summary>The open tree's file (Settings.CurrentProject).</summary>
        public static string FtmTreeDataFilePath => Settings.Default.CurrentProject;

        /// <summary>The program's own temporary folder, created on first use.</summary>
        public static string TempDirectory
        {
            get
            {
                string dir = Path.Combine(Path.GetTempPath(), "FTM");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        /// <summary>A new, empty folder under the program's temporary folder.</summary>
        public static string GetNextTempDir()
        {
            return GetNextTempDir(true);
        }

        /// <summary>A new folder path under the program's temporary folder, made when create is set.</summary>
        public static string GetNextTempDir(bool create)
        {
            string dir = Path.Combine(TempDirectory, Guid.NewGuid().ToString("N"));
            if (create)
                Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>The system's temporary folder (where trees opened from mail or archives land).</summary>
        public static string SystemTempDirectory => Path.GetTempPath();

        /// <summary>A new empty file "name-&lt;unique&gt;.ext" in the program's temporary folder.</summary>
        public static string CreateTempFile(string name, string extension)
        {
            string file = Path.Combine(TempDirectory, name + "-" + Guid.NewGuid().ToString("N") + extension);
            File.Create(file).Dispose();
            return file;
        }

        /// <summary>Whether this user may read (or, when asked, write in) the folder or file.</summary>
        public static bool HasPermissionOnFile(string path, System.Security.AccessControl.FileSystemRights rights)
        {
            const System.Security.AccessControl.FileSystemRights write = System.Security.AccessControl.FileSystemRights.Write | System.Security.AccessControl.FileSystemRights.Modify;
            try
            {
                if (Directory.Exists(path))
                {
                    Directory.GetFileSystemEntries(path);
                    if ((rights & write) != 0)
                    {
                        string probe = Path.Combine(path, Guid.NewGuid().ToString("N") + ".tmp");
                        File.Create(probe).Dispose();
                        File.Delete(probe);
                    }
                }
                else
                {
                    File.Open(path, FileMode.Open, (rights & write) != 0 ? FileAccess.ReadWrite : FileAccess.Read, FileShare.ReadWrite).Dispose();
                }

                return true;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>The path cut to at most maxLength characters for showing: its root, "...", then as many of its last folders as fit.</summary>
        public static string GetShortenedPath(string path, int maxLength)
        {
            if (path == null || path.Length <= maxLength)
                return path;
            const string dots = "...";
            string root = Path.GetPathRoot(path) ?? string.Empty;
            string tail = path.Substring(root.Length);
            while (root.Length + dots.Length + tail.Length > maxLength)
            {
                int cut = tail.Length > 1 ? tail.IndexOfAny(new[] { '\\', '/' }, 1) : -1;
                if (cut < 0)
                    return dots + path.Substring(path.Length - Math.Max(0, maxLength - dots.Length));
                tail = tail.Substring(cut);
            }

            return root + dots + tail;
        }

        public static string GetFileNameWithoutExtension(string path)
        {
            return Path.GetFileNameWithoutExtension(path);
        }

        /// <summary>The media folder that belongs to a tree file: "&lt;tree name&gt; Media" beside it.</summary>
        public static string GetMediaDirectory(string treeFile)
        {
            return Path.Combine(Path.GetDirectoryName(Path.GetFullPath(treeFile)), Path.GetFileNameWithoutExtension(treeFile) + " Media");
        }

        /// <summary>The database of a linked tree file's mappings between its own and its online tree's IDs: "&lt;tree file&gt;.sync" beside it.</summary>
        public static string GetSyncMappingsDbFilePath(string treeFile)
        {
            return treeFile + ".sync";
        }

        /// <summary>Windows error codes the program tells apart.</summary>
        public static class ErrorCodes
        {
            public const int ERROR_SHARING_VIOLATION = 32;
            public const int ERROR_HANDLE_DISK_FULL = 39;
            public const int ERROR_DISK_FULL = 112;

            /// <summary>The Windows error code held in an HRESULT (its low word).</summary>
            public static int MaskErrorCode(int hresult)
            {
                return hresult & 0xFFFF;
            }
        }

        /// <summary>
        /// A relative path taken from an archive entry or another outside source; refuses a rooted
        /// path or one that climbs out of the folder it is joined to.
        /// </summary>
        public static string GetValidatedFilePath(string path)
        {
            if (string.IsNullOrWhiteSpace(path) || path.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
                throw new ArgumentException("Invalid file path.", nameof(path));

            string normalized = path.Replace('\\', '/');
            if (normalized.StartsWith("/") || Path.IsPathRooted(path) || normalized.Contains(":"))
                throw new ArgumentException("The file path must be relative: " + path, nameof(path));
            foreach (string part in normalized.Split('/'))
            {
                if (part == "..")
                    throw new ArgumentException("The file path leaves its folder: " + path, nameof(path));
            }

            return normalized.Replace('/', Path.DirectorySeparatorChar);
        }
    }
}
