/*
 * Copies each media file that the tree names by an absolute path outside the tree's media folder
 * into that folder. It then points the MediaFile row at the copy and keeps the copy's path for
 * MovedFileNames. All rows are read before any update. Each update goes through the database's
 * Update, so it is journaled and stamps the tree's change.
 */
using System.Collections.Generic;
using System.IO;
using FTM.Data.DB;

namespace FTM.Data.NextDB.SQLite
{
    internal sealed class MediaConsolidator : IMediaConsolidator
    {
        private readonly SQLiteDatabaseNext _db;
        private readonly List<string> _copies = new List<string>();

        public MediaConsolidator(SQLiteDatabaseNext db)
        {
            _db = db;
        }

        public IEnumerable<string> MovedFileNames => _copies;

        public void ConsolidateMedia(string treeFileName)
        {
            var folder = Path.GetFullPath(StorageProvider.GetMediaDirectory(treeFileName));
            foreach (var row in _db.Query("SELECT ID, FileName FROM MediaFile WHERE FileName IS NOT NULL"))
            {
                var file = (string)row[1];
                // Relative names, missing files and files already under the folder are skipped.
                // The appended separator keeps a sibling folder whose name starts with the media
                // folder's name from matching.
                if (!Path.IsPathRooted(file) || !File.Exists(file) || Path.GetFullPath(file).StartsWith(folder + Path.DirectorySeparatorChar))
                {
                    continue;
                }

                Directory.CreateDirectory(folder);
                var copy = Path.Combine(folder, Path.GetFileName(file));
                // On a name clash "a.jpg" becomes "a (1).jpg", then "a (2).jpg", until a free name
                // turns up.
                for (var n = 1; File.Exists(copy); n++)
                {
                    copy = Path.Combine(folder, Path.GetFileNameWithoutExtension(file) + " (" + n + ")" + Path.GetExtension(file));
                }

                File.Copy(file, copy);
                _copies.Add(copy);
                _db.Update("MediaFile", (long)row[0], ("FileName", copy));
            }
        }
    }
}
