using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using FTM.Data.DF.Utils;
using FTM.Shared;
using InLib;

namespace FTM.Export
{
    /// <summary>
    /// Exports the tree as a tree file: a copy of the whole tree (FullBackupTo), then cut down to the people
    /// chosen and the options, turned into an older format by FileConverter when one is given. Packed
    /// (a .ftmb), it holds "&lt;name&gt;.ftm", "&lt;name&gt; Media\backup.ini" and, with IncludeMedia, the media files
    /// in "&lt;name&gt; Media\", as a backup does, so that it restores as one.
    /// </summary>
    public class FTMExportProvider : ExportProvider
    {
        protected override string EntryExtension => Settings.Default.ProjectExtension;

        protected override bool Write(string file, List<KeyValuePair<string, string>> extras)
        {
            OnSaveToFileStarted(100);
            var copy = Data.NextDB.FullBackupTo(file, percent =>
            {
                OnRecordsProcessed(percent);
                return !IsCancelling;
            });
            if (copy == null)
            {
                return false;
            }

            copy.Close();
            var people = PeopleToWrite();
            var living = LivingPeople(people);
            using (var connection = ConnectionGenerator.Open(file, false))
            using (var transaction = connection.BeginTransaction())
            {
                var sql = new Sql(connection);
                sql.Execute("CREATE TEMP TABLE Keep (ID INTEGER PRIMARY KEY); CREATE TEMP TABLE Living (ID INTEGER PRIMARY KEY)");
                foreach (var (table, ids) in new[] { ("Keep", people), ("Living", living) })
                {
                    foreach (var id in ids)
                    {
                        sql.Execute($"INSERT INTO {table} (ID) VALUES (@p0)", id);
                    }
                }

                sql.Execute(Prune);
                foreach (var row in sql.Rows("SELECT ID, Text FROM Fact WHERE LinkTableID = 1 AND FactTypeID = 1 AND LinkID IN (SELECT ID FROM Living)"))
                {
                    sql.Execute("UPDATE Fact SET Text = @p1 WHERE ID = @p0", row[0], PrivateName(row[1] as string));
                }

                sql.Execute(PrivatizeLiving);
                sql.Execute("UPDATE Setting SET StringValue = @p0 WHERE Name = 'ProjectId'", Guid.NewGuid().ToString());
                if (!IncludeTasks)
                {
                    sql.Execute("DELETE FROM Task; DELETE FROM TagLink WHERE TagID IN (SELECT ID FROM Tag WHERE TableID = 9); DELETE FROM Tag WHERE TableID = 9");
                }

                if (!IncludeStickyNotes && connection.IsTableExist("StickyNote", false))
                {
                    sql.Execute("DELETE FROM StickyNote");
                }

                if (IncludeOnlySelectedItems)
                {
                    sql.Execute(DropUnused);
                }

                // An export is a tree of its own: not linked to the online tree or the cloud backups of this one.
                foreach (var row in sql.Rows("SELECT name FROM sqlite_master WHERE type = 'table' AND name LIKE 'Sync$_%' ESCAPE '$'"))
                {
                    sql.Execute($"DROP TABLE [{row[0]}]");
                }

                sql.Execute("DELETE FROM Versions");
                if (connection.IsTableExist("ChangeLog", false))
                {
                    // Nor does it carry this tree's change log, whose entries name people it may leave out or privatize.
                    sql.Execute("DELETE FROM ChangeLog");
                }

                PlaceMedia(file, extras, sql);
                transaction.Commit();
                foreach (var (counter, table) in new[] { (Counter.Individuals, "Person"), (Counter.Families, "Relationship"), (Counter.Sources, "MasterSource") })
                {
                    for (var i = Convert.ToInt32(sql.Rows($"SELECT count(*) FROM {table}")[0][0]); i > 0; i--)
                    {
                        Count(counter);
                    }
                }
            }

            if (FileConverter != null)
            {
                OnFileDowngradeStarted();
                FileConverter.Convert(file);
            }

            OnPhaseCompleted();
            return !IsCancelling;
        }

        /// <summary>Takes out the people not kept, with what is theirs alone: their facts, child links, couples with no partner kept, tasks, notes, links.</summary>
        private const string Prune = @"
DELETE FROM Person WHERE ID NOT IN (SELECT ID FROM Keep);
DELETE FROM Fact WHERE LinkTableID = 1 AND LinkID NOT IN (SELECT ID FROM Person);
DELETE FROM ChildRelationship WHERE PersonID NOT IN (SELECT ID FROM Person);
UPDATE Relationship SET Person1ID = NULL WHERE Person1ID NOT IN (SELECT ID FROM Person);
UPDATE Relationship SET Person2ID = NULL WHERE Person2ID NOT IN (SELECT ID FROM Person);
DELETE FROM Relationship WHERE Person1ID IS NULL AND Person2ID IS NULL;
DELETE FROM ChildRelationship WHERE RelationshipID NOT IN (SELECT ID FROM Relationship);
DELETE FROM Fact WHERE LinkTableID = 3 AND LinkID NOT IN (SELECT ID FROM Relationship);
UPDATE Person SET PreferredRelationshipID = NULL WHERE PreferredRelationshipID NOT IN (SELECT ID FROM Relationship);
UPDATE Person SET PreferredChildRelationshipID = NULL WHERE PreferredChildRelationshipID NOT IN (SELECT ID FROM ChildRelationship);
DELETE FROM Task WHERE LinkTableID = 1 AND LinkID NOT IN (SELECT ID FROM Person);
DELETE FROM FilterGroupPerson WHERE PersonID NOT IN (SELECT ID FROM Person);
" + DropLinks + @"
UPDATE Setting SET StringValue = CASE Name WHEN 'HomePerson' THEN '0' WHEN 'HomePersonSex' THEN 'Unknown' ELSE '' END
    WHERE Name IN ('HomePerson', 'HomePersonName', 'HomePersonSex', 'HomePersonPicture')
    AND (SELECT StringValue FROM Setting WHERE Name = 'HomePerson') NOT IN (SELECT CAST(ID AS TEXT) FROM Person);";

        /// <summary>
        /// Living people keep their name (given names: "Living") and sex, and lose everything else; their couples
        /// lose their facts, notes, citations and media links, as in the GEDCOM export.
        /// </summary>
        private const string PrivatizeLiving = @"
CREATE TEMP TABLE LivingCouple AS SELECT ID FROM Relationship WHERE Person1ID IN (SELECT ID FROM Living) OR Person2ID IN (SELECT ID FROM Living);
DELETE FROM Fact WHERE LinkTableID = 3 AND LinkID IN (SELECT ID FROM LivingCouple);
DELETE FROM Note WHERE LinkTableID = 3 AND LinkID IN (SELECT ID FROM LivingCouple);
DELETE FROM MediaLink WHERE LinkTableID = 3 AND LinkID IN (SELECT ID FROM LivingCouple);
DELETE FROM CitationLink WHERE LinkTableID = 3 AND LinkID IN (SELECT ID FROM LivingCouple);
DELETE FROM Fact WHERE LinkTableID = 1 AND LinkID IN (SELECT ID FROM Living) AND FactTypeID NOT IN (1, 2);
UPDATE Person SET Name = (SELECT Text FROM Fact WHERE ID = Person.NameFactID), PreferredMediaFileID = NULL, PreferredMediaFileCrop = NULL WHERE ID IN (SELECT ID FROM Living);
UPDATE Person SET FullName = trim(replace(replace(Name, '/', ' '), '  ', ' ')) WHERE ID IN (SELECT ID FROM Living);
DELETE FROM Note WHERE LinkTableID = 1 AND LinkID IN (SELECT ID FROM Living);
DELETE FROM MediaLink WHERE LinkTableID = 1 AND LinkID IN (SELECT ID FROM Living);
DELETE FROM CitationLink WHERE LinkTableID = 1 AND LinkID IN (SELECT ID FROM Living);
DELETE FROM Task WHERE LinkTableID = 1 AND LinkID IN (SELECT ID FROM Living);
" + DropLinks;

        /// <summary>The notes and links of facts and couples that are gone.</summary>
        private const string DropLinks = @"
DELETE FROM Note WHERE (LinkTableID = 1 AND LinkID NOT IN (SELECT ID FROM Person)) OR (LinkTableID = 2 AND LinkID NOT IN (SELECT ID FROM Fact))
    OR (LinkTableID = 3 AND LinkID NOT IN (SELECT ID FROM Relationship));
DELETE FROM MediaLink WHERE (LinkTableID = 1 AND LinkID NOT IN (SELECT ID FROM Person)) OR (LinkTableID = 2 AND LinkID NOT IN (SELECT ID FROM Fact))
    OR (LinkTableID = 3 AND LinkID NOT IN (SELECT ID FROM Relationship));
DELETE FROM CitationLink WHERE (LinkTableID = 1 AND LinkID NOT IN (SELECT ID FROM Person)) OR (LinkTableID = 2 AND LinkID NOT IN (SELECT ID FROM Fact))
    OR (LinkTableID = 3 AND LinkID NOT IN (SELECT ID FROM Relationship));";

        /// <summary>The sources, repositories, places and media that nothing written uses.</summary>
        private const string DropUnused = @"
DELETE FROM Citation WHERE ID NOT IN (SELECT CitationID FROM CitationLink);
DELETE FROM MasterSource WHERE ID NOT IN (SELECT MasterSourceID FROM Citation);
DELETE FROM Repository WHERE ID NOT IN (SELECT RepositoryID FROM MasterSource WHERE RepositoryID IS NOT NULL);
DELETE FROM Place WHERE ID NOT IN (SELECT PlaceID FROM Fact WHERE PlaceID IS NOT NULL);
DELETE FROM MediaFile WHERE ID NOT IN (SELECT MediaFileID FROM MediaLink) AND ID NOT IN (SELECT PreferredMediaFileID FROM Person WHERE PreferredMediaFileID IS NOT NULL);";

        /// <summary>
        /// Packed with media, the files go to "&lt;name&gt; Media\" (by their path in the tree's media folder, else
        /// by their name) and the copy names them there; otherwise the copy names the tree's files by full path.
        /// The package's backup.ini names no media folder: the media are named as they are to be restored.
        /// </summary>
        private void PlaceMedia(string file, List<KeyValuePair<string, string>> extras, Sql sql)
        {
            var source = Path.GetFullPath(Data.MediaDirectory);
            var folder = Path.GetFileNameWithoutExtension(file) + " Media";
            var ini = new BackupIniProperties();
            ini.ProcessMainSection(file, null);
            if (CreateZip && IncludeMedia)
            {
                ini.ProcessMediaOption();
            }

            ini.Save(Path.ChangeExtension(file, ".ini"));
            extras.Add(new KeyValuePair<string, string>(Path.ChangeExtension(file, ".ini"), Path.Combine(folder, "backup.ini")));
            var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var row in sql.Rows("SELECT ID, FileName FROM MediaFile WHERE FileName IS NOT NULL AND FileName <> ''"))
            {
                var path = Path.GetFullPath(Path.Combine(source, (string)row[1]));
                if (!(CreateZip && IncludeMedia))
                {
                    sql.Execute("UPDATE MediaFile SET FileName = @p1 WHERE ID = @p0", row[0], path);
                }
                else if (File.Exists(path))
                {
                    var name = path.StartsWith(source + Path.DirectorySeparatorChar) ? path.Substring(source.Length + 1) : Path.GetFileName(path);
                    for (var n = 1; !names.Add(name); n++)
                    {
                        name = Path.GetFileNameWithoutExtension(path) + " (" + n + ")" + Path.GetExtension(path);
                    }

                    sql.Execute("UPDATE MediaFile SET FileName = @p1 WHERE ID = @p0", row[0], name);
                    extras.Add(new KeyValuePair<string, string>(path, Path.Combine(folder, name)));
                    Count(Counter.Media);
                }
            }
        }

        /// <summary>Statements on the exported copy, with parameters @p0, @p1 ...</summary>
        private sealed class Sql
        {
            private readonly SQLiteConnection _connection;

            public Sql(SQLiteConnection connection)
            {
                _connection = connection;
            }

            public void Execute(string sql, params object[] args)
            {
                using (var command = Command(sql, args))
                {
                    command.ExecuteNonQuery();
                }
            }

            public List<object[]> Rows(string sql, params object[] args)
            {
                using (var command = Command(sql, args))
                using (var reader = command.ExecuteReader())
                {
                    var rows = new List<object[]>();
                    while (reader.Read())
                    {
                        var row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(row);
                    }

                    return rows;
                }
            }

            private SQLiteCommand Command(string sql, object[] args)
            {
                var command = new SQLiteCommand(sql, _connection);
                for (var i = 0; i < args.Length; i++)
                {
                    command.Parameters.AddWithValue("@p" + i, args[i]);
                }

                return command;
            }
        }
    }
}
