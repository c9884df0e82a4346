/*
 * Reports, for each of a tree's media files, whether it is on disk with content and in a given
 * cloud backup state. Media reads the MediaFile rows and any recorded state under the storage's
 * lock, then works out each file's path and checks the disk. The two public methods filter or
 * reshape that sequence.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data.SQLite;
using System.Linq;
using FTM.Data.DB.SQLite;
using FTM.Data.DF.SQLiteImpl.DataObjects;
using FTM.Data.DF.Utils;

namespace FTM.Data.DB
{
    /// <summary>The tree's media as its cloud backup has them (table TreeVaultMedia: a media file's state; none recorded is Modified).</summary>
    public sealed class CloudMediaProvider
    {
        private readonly DatabaseManager _manager;

        internal CloudMediaProvider(DatabaseManager manager)
        {
            _manager = manager;
        }

        /// <summary>Each media file of the type (its path) and whether it is there, not empty, and in that state.</summary>
        public IEnumerable<Tuple<string, bool>> GetAllMediaExistanceInfo(string mediaDirectory, CloudMediaType type, CloudMediaState state)
        {
            // Every media file of the type gets a tuple, so a missing file, an empty one or one in
            // another state is still listed, with false.
            return Media(mediaDirectory, type).Select(m => Tuple.Create(m.Path, m.Exists && m.State == state)).ToList();
        }

        /// <summary>The IDs of the media files of the type that are there, not empty, and in that state.</summary>
        public IList<long> GetAllExistedNotEmptyMediaIDs(string mediaDirectory, CloudMediaType type, CloudMediaState state)
        {
            return Media(mediaDirectory, type).Where(m => m.Exists && m.State == state).Select(m => m.Id).ToList();
        }

        private IEnumerable<(long Id, string Path, bool Exists, CloudMediaState State)> Media(string mediaDirectory, CloudMediaType type)
        {
            var storage = (SQLiteStorageProviderNext)_manager.SyncManager;
            var rows = new List<object[]>();
            // The rows are copied out under the lock, so the file checks and the lazy yields run
            // after the lock is released and the reader is closed.
            lock (storage.SyncRoot)
            {
                bool recorded = storage.Connection.IsTableExist("TreeVaultMedia", false);
                // A tree file without the TreeVaultMedia table gets no join and a NULL state
                // column.
                using (var command = new SQLiteCommand("SELECT MediaFile.ID, MediaFile.FileName, " + (recorded ? "TreeVaultMedia.State" : "NULL")
                    + " FROM MediaFile" + (recorded ? " LEFT JOIN TreeVaultMedia ON TreeVaultMedia.MediaFileID = MediaFile.ID" : string.Empty), storage.Connection))
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        rows.Add(new[] { reader[0], reader[1], reader[2] });
                    }
                }
            }

            foreach (var row in rows)
            {
                string name = row[1] as string ?? string.Empty;
                // For LocalMedia, an absolute URI that is not a file URI, such as a web address,
                // is skipped; relative names and file paths stay.
                if (type == CloudMediaType.LocalMedia && Uri.TryCreate(name, UriKind.Absolute, out var uri) && !uri.IsFile)
                {
                    continue;
                }

                // For example, "a.jpg" with mediaDirectory "C:\T Media" gives "C:\T Media\a.jpg";
                // a rooted name, or any name when there is no directory, is used as stored.
                string path = Path.IsPathRooted(name) || string.IsNullOrEmpty(mediaDirectory) ? name : Path.Combine(mediaDirectory, name);
                var file = new FileInfo(path);
                // A stored state must be a CloudMediaState name, or Enum.Parse throws.
                var state = row[2] is string text ? (CloudMediaState)Enum.Parse(typeof(CloudMediaState), text) : CloudMediaState.Modified;
                yield return (Convert.ToInt64(row[0]), path, file.Exists && file.Length > 0, state);
            }
        }
    }
}
