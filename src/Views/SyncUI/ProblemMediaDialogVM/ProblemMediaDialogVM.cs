/*
 * Turns a list of FileProblem records into FileMissing rows for display, along with the captions
 * for the two buttons. Each problem is copied field by field, its thumbnail is converted to a
 * bitmap, and the file's size on disk is read and formatted as a readable string. Failures are
 * swallowed per item, so every input problem yields exactly one row, even if some of its fields
 * stay empty.
 */
using FTM.Export;
using FTM.Shared.ViewModels;
using FTM.UI.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Imaging;

namespace FTM.UI.PlanModule.Views.SyncUI.ProblemMediaDialogVM
{
    /// <summary>
    /// This is VM of ProblemMediaDialog
    /// </summary>
    public class ProblemMediaDialogVM : ViewModelBase
    {
        readonly List<FileMissing> _items = new List<FileMissing>();

        public ProblemMediaDialogVM(List<FileProblem> problemFiles, string okButtonName, string cancelButtonName)
        {
            OkButtonName = okButtonName;
            CancelButtonName = cancelButtonName;

            foreach (var item in problemFiles)
            {
                var file = new FileMissing();
                // Any exception stops filling the current row partway through. For example,
                // FileInfo.Length throws for a file that no longer exists, which leaves Size null.
                // The finally block still adds that partly filled row.
                try
                {
                    file.Path = item.Path;
                    file.Name = item.MediaFile.Caption;
                    file.Error = item.Exception;
                    if (item.MediaFile.Thumbnail != null)
                    {
                        file.Thumbnail = item.MediaFile.Thumbnail.ToBitmapSource();
                    }
                    var fileInfo = new FileInfo(item.Path);
                    file.Size = GetSizeString(fileInfo.Length);
                }
                catch { }
                finally
                {
                    _items.Add(file);
                }
            }
        }

        public string OkButtonName { get; set; }
        public string CancelButtonName { get; set; }

        public List<FileMissing> Items
        {
            get
            {
                return _items;
            }
        }

        /// <summary>
        /// Picks the largest binary unit, of 1024 steps, that the length reaches, and rounds to two
        /// decimals. For example, 1536 gives "1.5 KB", 1048576 gives "1 MB" and 500 gives "500 B".
        /// The number is formatted with the current culture.
        /// </summary>
        private string GetSizeString(long length)
        {
            long K = 1024;
            long M = K * 1024;
            long G = M * 1024;
            long T = G * 1024;

            double dbl = length;
            string suffix = "B";

            if (length >= T)
            {
                dbl = Math.Round((double)length / T, 2);
                suffix = "TB";
            }
            else if (length >= G)
            {
                dbl = Math.Round((double)length / G, 2);
                suffix = "GB";
            }
            else if (length >= M)
            {
                dbl = Math.Round((double)length / M, 2);
                suffix = "MB";
            }
            else if (length >= K)
            {
                dbl = Math.Round((double)length / K, 2);
                suffix = "KB";
            }

            return string.Format("{0} {1}", dbl, suffix);
        }
    }

    /// <summary>
    /// A display row for one problem file, filled by ProblemMediaDialogVM; its properties may be
    /// null.
    /// </summary>
    public class FileMissing
    {
        public FileMissing()
        {
        }

        public string Name { get; set; }
        public string Size { get; set; }
        public string Path { get; set; }
        public Exception Error { get; set; }
        public BitmapSource Thumbnail { get; set; }
    }
}
