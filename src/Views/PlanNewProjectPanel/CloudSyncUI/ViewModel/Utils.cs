/*
 * Static helpers for the cloud sync views. They convert images between WPF bitmaps, byte arrays
 * and base64 text, and compute a tree's size from a document response. They also run a lazy
 * breadth-first file search over one folder or over every ready drive, and list the file
 * extensions grouped as documents, backups, FTW files and locally supported files. The search
 * yields paths as it finds them and checks a cancellation token between directories, files and
 * subfolders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using FTM.Services.Contracts.TreeVault.Model;
using Sync.SMK.FTMCloud.Model;
using File = System.IO.File;

namespace FTM.UI.PlanModule.Views.PlanNewProjectPanel.CloudSyncUI.ViewModel
{
    public static class Utils
    {
        public const string DocumentExt = ".ftm";
        public const string LegacyMacDocumentExt = ".ftmm";
        public const string GedcomDocumentExt = ".ged";
        public const string BackupExt = ".ftmb";
        public const string LegacyMacBackupExt = ".ftmd";
        public const string DocumentFtwExt = ".ftw";
        public const string DocumentFbkExt = ".fbk";

        /// <summary>
        /// Adds a frame to the encoder the caller passes in, so that encoder's type sets the output
        /// format. Anything that is not a BitmapSource gives null and leaves the encoder untouched.
        /// </summary>
        public static byte[] ConvertBitmapSourceToByteArray(BitmapEncoder encoder, ImageSource imageSource)
        {
            byte[] result = null;
            if (imageSource is BitmapSource bitmapSource)
            {
                encoder.Frames.Add(BitmapFrame.Create(bitmapSource));
                using (var stream = new MemoryStream())
                {
                    encoder.Save(stream);
                    result = stream.ToArray();
                }
            }

            return result;
        }

        public static byte[] ConvertBitmapSourceToByteArray(BitmapSource image)
        {
            // This overload and the three after it always encode a single frame as JPEG, whatever
            // the source format.
            BitmapEncoder encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));
            using (var stream = new MemoryStream())
            {
                encoder.Save(stream);
                return stream.ToArray();
            }
        }

        public static byte[] ConvertBitmapSourceToByteArray(ImageSource imageSource)
        {
            var source = imageSource as BitmapSource;
            BitmapEncoder encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(source));
            using (var stream = new MemoryStream())
            {
                encoder.Save(stream);
                return stream.ToArray();
            }
        }

        public static byte[] ConvertBitmapSourceToByteArray(Uri uri)
        {

            // The image is loaded from the URI and then re-encoded as JPEG.
            var bitmapImage = new BitmapImage(uri);
            BitmapEncoder encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmapImage));
            using (var stream = new MemoryStream())
            {
                encoder.Save(stream);
                return stream.ToArray();
            }
        }

        public static byte[] ConvertBitmapSourceToByteArray(string filepath)
        {

            // The path is wrapped in a Uri, so it has to be absolute, such as a full file path.
            var bitmapImage = new BitmapImage(new Uri(filepath));
            BitmapEncoder encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmapImage));
            using (var stream = new MemoryStream())
            {
                encoder.Save(stream);
                return stream.ToArray();
            }
        }

        public static BitmapImage ConvertBase64ToBitmapImage(string picture)
        {
            if (string.IsNullOrWhiteSpace(picture))
                return null;

            // The prefix match ignores case, so "BASE64:QUJD" decodes the same as "QUJD". Text
            // that is not valid base64 throws from Convert.FromBase64String, and this method does
            // not catch that.
            const string base64Prefix = "base64:";
            if (picture.StartsWith(base64Prefix, StringComparison.OrdinalIgnoreCase))
                picture = picture.Substring(base64Prefix.Length);

            return ConvertByteArrayToBitmapImage(Convert.FromBase64String(picture));
        }

        /// <summary>
        /// Converts the byte array to a bitmap image.
        /// </summary>
        /// <param name="bytes">The bytes.</param>
        /// <returns></returns>
        public static BitmapImage ConvertByteArrayToBitmapImage(byte[] bytes)
        {
            try
            {
                // Null or empty bytes, and any exception while setting up the image, give null
                // instead of throwing.
                if (bytes == null || bytes.Length <= 0)
                    return null;

                // The stream is not disposed, because the image may keep reading from it after
                // EndInit.
                var ms = new MemoryStream(bytes);
                ms.Seek(0, SeekOrigin.Begin);

                var decoder = new BitmapImage();
                decoder.BeginInit();
                decoder.StreamSource = ms;
                decoder.EndInit();
                return decoder;
            }
            catch (Exception)
            {
            }

            return null;
        }

        public static long GetTreeSize(this DocumentGetResponse document)
        {
            // The sum is scaled by 1024: DBSize 10 and MediaSize 20 give 30720.
            return 1024 * (document.DBSize + document.MediaSize);
        }

        /// <summary>
        /// Trailing separators are trimmed, so an exclusion written as "C:\Temp\" matches a
        /// directory whose FullName is "C:\Temp".
        /// </summary>
        static DirectoryInfo ToDirectoryInfo(string path) => new DirectoryInfo(path.TrimEnd(Path.DirectorySeparatorChar));

        /// <summary>
        /// Walks the tree breadth-first with a queue: each directory yields its matching files
        /// before its subfolders are queued. Results are produced lazily, so nothing is read until
        /// the caller enumerates, and cancellation throws OperationCanceledException out of that
        /// enumeration.
        /// </summary>
        public static IEnumerable<String> FullDirList(DirectoryInfo rootDir, string searchPattern, CancellationToken cancellationToken, IEnumerable<string> pathsToExclude = null)
        {
            if (rootDir == null)
                yield break;

            var dirsToExclude = pathsToExclude?.Select(ToDirectoryInfo).ToArray();

            var dirsToProcess = new Queue<DirectoryInfo>();
            dirsToProcess.Enqueue(rootDir); // initialize with starting dir.

            while (dirsToProcess.Count > 0)
            {
                cancellationToken.ThrowIfCancellationRequested();

                var dir = dirsToProcess.Dequeue();
                {
                    IEnumerable<FileInfo> directoryFiles = null;
                    try
                    {
                        // An excluded folder is skipped together with everything below it, because
                        // its subfolders are never queued. Matching ignores case.
                        if (dirsToExclude?.Any(d => string.Equals(d.FullName, dir.FullName, StringComparison.OrdinalIgnoreCase)) == true)
                        {
                            continue;
                        }

                        directoryFiles = dir.EnumerateFiles(searchPattern);
                    }
                    catch
                    {
                        // A folder that cannot be read is skipped instead of ending the search.
                        continue;
                    }


                    foreach (var file in directoryFiles)
                    {
                        cancellationToken.ThrowIfCancellationRequested();

                        string filepath;
                        try
                        {
                            // In case permissions are denied when accessing a file path, will throw an exception
                            filepath = file.FullName;
                        }
                        catch
                        {
                            continue;
                        }

                        yield return filepath;
                    }


                    // find folders
                    IEnumerable<DirectoryInfo> directories;
                    try
                    {
                        directories = dir.EnumerateDirectories();
                    }
                    catch
                    {
                        // If the subfolders can't be listed, the files already yielded stand and
                        // the walk goes on with the rest of the queue.
                        continue;
                    }

                    foreach (var d in directories)
                    {
                        cancellationToken.ThrowIfCancellationRequested();

                        // Recycle bin folders are never searched.
                        if (string.Equals(d.Name, "$RECYCLE.BIN", StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }
                        else
                        {
                            dirsToProcess.Enqueue(d);
                        }
                    }
                }
            }
        }

        public static IEnumerable<string> GetAllFilesParallel(string searchPattern, IEnumerable<string> pathsToExclude, CancellationToken cancellationToken)
        {
            // Each ready drive is searched in parallel, so paths from different drives come out in
            // no fixed order.
            return DriveInfo.GetDrives()?.AsParallel().Where(x => x.IsReady).SelectMany((DriveInfo drive) => FullDirList(drive.RootDirectory, searchPattern, cancellationToken, pathsToExclude));
        }

        public static IEnumerable<string> DocumentExtensions
        {
            get
            {
                yield return DocumentExt;
                yield return LegacyMacDocumentExt;
            }
        }

        public static IEnumerable<string> BackupExtensions
        {
            get
            {
                yield return BackupExt;
                yield return LegacyMacBackupExt;
            }
        }

        public static IEnumerable<string> FtwExtensions
        {
            get
            {
                yield return DocumentFtwExt;
                yield return DocumentFbkExt;
            }
        }

        /// <summary>
        /// Yields ten extensions in all: the document and backup forms, their legacy Mac forms,
        /// GEDCOM, the two FTW extensions, and three more declared locally below.
        /// </summary>
        public static IEnumerable<string> LocalSupportedExtensions
        {
            get
            {
                yield return DocumentExt;
                yield return BackupExt;

                yield return LegacyMacDocumentExt;
                yield return LegacyMacBackupExt;

                yield return GedcomDocumentExt;

                yield return DocumentFtwExt;
                yield return DocumentFbkExt;

                var pafBinExtension = ".paf";
                var legacyFDBExtenstion = ".leg";
                var filemakerExtension = ".fdb";

                yield return pafBinExtension;
                yield return legacyFDBExtenstion;
                yield return filemakerExtension;
            }
        }
    }
}
