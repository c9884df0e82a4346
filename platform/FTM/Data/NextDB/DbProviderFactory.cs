using System;
using System.Data.SQLite;
using System.IO;
using FTM.Data.DB;
using FTM.Data.DB.SQLite;
using FTM.Data.DF.Utils;
using FTM.Data.NextDB.SQLite;

namespace FTM.Data.NextDB
{
    /// <summary>Makes the storages and data providers of tree files, and tells tree files and their formats.</summary>
    public sealed class DbProviderFactory
    {
        private DbProviderFactory()
        {
        }

        public static DbProviderFactory Default { get; } = new DbProviderFactory();

        public string Name => "SQLite";

        /// <summary>The format this program writes.</summary>
        public FileDescriptor FileDescriptor { get; } = new FileDescriptor(20201028, 0);

        /// <summary>The factory for a tree file; throws when the file is missing or is not a tree.</summary>
        public static DbProviderFactory GetFactoryForFile(string fileName)
        {
            Default.GetFileDescriptor(fileName);
            return Default;
        }

        /// <summary>A converter from this program's format to an older one that has the same tables; null when there is none.</summary>
        public static FileConverter GetConverter(FileDescriptor from, FileDescriptor to)
        {
            return from == Default.FileDescriptor && to.FileVersion >= FileConverter.OldestVersion && to.FileVersion < from.FileVersion
                ? new FileConverter(to) : null;
        }

        /// <summary>Throws when the file is missing or is not a tree.</summary>
        public FileDescriptor GetFileDescriptor(string fileName)
        {
            using (var connection = OpenTree(fileName, out var descriptor))
            {
                return descriptor;
            }
        }

        public TreeFileInfo GetFileInfo(string fileName)
        {
            using (var connection = OpenTree(fileName, out _))
            using (var command = new SQLiteCommand(
                "SELECT (SELECT count(*) FROM Person), (SELECT count(*) FROM MediaFile), (SELECT StringValue FROM Setting WHERE Name = 'HomePersonName')", connection))
            using (var reader = command.ExecuteReader())
            {
                reader.Read();
                return new TreeFileInfo(reader.GetInt32(0), reader.GetInt32(1), reader.IsDBNull(2) ? string.Empty : reader.GetString(2));
            }
        }

        public IFtmFileDatabase CreateStorageProvider(string fileName)
        {
            return new SQLiteStorageProviderNext(fileName);
        }

        /// <summary>An open, read-only storage; immutable when nothing changes the file while it is read (no locks are taken).</summary>
        public IFtmFileDatabase CreateReadonlyFastStorageProvider(string fileName, bool immutable)
        {
            var storage = new SQLiteStorageProviderNext(fileName);
            storage.OpenReadOnly(immutable);
            return storage;
        }

        /// <summary>The data provider over a storage that is created or open; ownsStorage closes the storage with the provider.</summary>
        public IFtmDatabaseNext CreateDataProvider(IFtmFileDatabase storage, bool ownsStorage = false)
        {
            return new SQLiteDatabaseNext((SQLiteStorageProviderNext)storage, ownsStorage);
        }

        private static SQLiteConnection OpenTree(string fileName, out FileDescriptor descriptor)
        {
            var connection = ConnectionGenerator.Generate(fileName) ?? throw new FileNotFoundException("No such tree file.", fileName);
            try
            {
                descriptor = FileDescriptor.Read(connection) ?? throw new InvalidDataException(fileName + " is not a tree file.");
                return connection;
            }
            catch
            {
                connection.Dispose();
                throw;
            }
        }
    }

    /// <summary>The format of a tree file: the date of the format (yyyymmdd) and a revision. A tree keeps it in its FileDescriptor setting.</summary>
    public struct FileDescriptor : IEquatable<FileDescriptor>
    {
        private const string SettingName = "FileDescriptor";

        public FileDescriptor(int fileVersion, int revision)
        {
            FileVersion = fileVersion;
            Revision = revision;
        }

        public int FileVersion { get; }

        public int Revision { get; }

        public static bool operator ==(FileDescriptor a, FileDescriptor b) => a.Equals(b);

        public static bool operator !=(FileDescriptor a, FileDescriptor b) => !a.Equals(b);

        public bool Equals(FileDescriptor other) => FileVersion == other.FileVersion && Revision == other.Revision;

        public override bool Equals(object obj) => obj is FileDescriptor other && Equals(other);

        public override int GetHashCode() => FileVersion * 31 + Revision;

        public override string ToString() => FileVersion + "." + Revision;

        /// <summary>The descriptor a database holds; null when it is not a tree.</summary>
        internal static FileDescriptor? Read(SQLiteConnection connection)
        {
            if (!connection.IsTableExist("Setting", false))
            {
                return null;
            }

            using (var command = new SQLiteCommand("SELECT StringValue FROM Setting WHERE Name = @name", connection))
            {
                command.Parameters.AddWithValue("@name", SettingName);
                var parts = (command.ExecuteScalar() as string)?.Split('.');
                return parts?.Length == 2 && int.TryParse(parts[0], out var version) && int.TryParse(parts[1], out var revision)
                    ? new FileDescriptor(version, revision) : (FileDescriptor?)null;
            }
        }

        internal void Write(SQLiteConnection connection)
        {
            using (var command = new SQLiteCommand(
                "INSERT INTO Setting (Name, StringValue) VALUES (@name, @value) ON CONFLICT (Name) DO UPDATE SET StringValue = excluded.StringValue", connection))
            {
                command.Parameters.AddWithValue("@name", SettingName);
                command.Parameters.AddWithValue("@value", ToString());
                command.ExecuteNonQuery();
            }
        }
    }

    /// <summary>Turns a tree file of this program into an older format that has the same tables (FTM 2014 and later).</summary>
    public sealed class FileConverter
    {
        internal const int OldestVersion = 20140204;

        /// <summary>The first format with tree-backup identifiers and the home person's summary settings.</summary>
        private const int Version2019 = 20180213;

        private readonly FileDescriptor _to;

        internal FileConverter(FileDescriptor to)
        {
            _to = to;
        }

        /// <summary>Converts the file in place (export a copy first).</summary>
        public void Convert(string fileName)
        {
            using (var connection = ConnectionGenerator.Open(fileName, false))
            using (var transaction = connection.BeginTransaction())
            {
                if (_to.FileVersion < Version2019)
                {
                    using (var command = new SQLiteCommand(
                        "DROP TABLE IF EXISTS Versions; DELETE FROM Setting WHERE Name IN ('HomePersonName', 'HomePersonSex', 'HomePersonPicture')", connection))
                    {
                        command.ExecuteNonQuery();
                    }
                }

                _to.Write(connection);
                transaction.Commit();
            }
        }
    }

    /// <summary>The counts and home person of a tree file.</summary>
    public sealed class TreeFileInfo
    {
        internal TreeFileInfo(int peopleCount, int mediaCount, string homePersonName)
        {
            PeopleCount = peopleCount;
            MediaCount = mediaCount;
            HomePersonName = homePersonName;
        }

        public int PeopleCount { get; }

        public int MediaCount { get; }

        public string HomePersonName { get; }
    }
}
