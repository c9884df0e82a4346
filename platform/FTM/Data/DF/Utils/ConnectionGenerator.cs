using System;
using System.Data.SQLite;
using System.IO;

namespace FTM.Data.DF.Utils
{
    /// <summary>Opens SQLite connections on tree files.</summary>
    public static class ConnectionGenerator
    {
        /// <summary>An open read-only connection on the file, or null when there is no such file.</summary>
        public static SQLiteConnection Generate(string fileName)
        {
            return File.Exists(fileName) ? Open(fileName, true) : null;
        }

        /// <summary>Opens the file (":memory:" for a new in-memory database); a file that is not read-only is created when missing.</summary>
        internal static SQLiteConnection Open(string fileName, bool readOnly)
        {
            var builder = new SQLiteConnectionStringBuilder
            {
                DataSource = NativePath(fileName),
                ReadOnly = readOnly,
                FailIfMissing = readOnly
            };
            return new SQLiteConnection(builder.ConnectionString).OpenAndReturn();
        }

        /// <summary>A read-only connection for a file nobody changes while it is read: SQLite then takes no locks.</summary>
        internal static SQLiteConnection OpenImmutable(string fileName)
        {
            var uri = new Uri(Path.GetFullPath(NativePath(fileName))).AbsoluteUri + "?mode=ro&immutable=1";
            return new SQLiteConnection(new SQLiteConnectionStringBuilder { FullUri = uri }.ConnectionString).OpenAndReturn();
        }

        /// <summary>The callers join paths with '\' as on Windows; SQLite opens files itself, past Mono's path mapping.</summary>
        private static string NativePath(string fileName)
        {
            return fileName == ":memory:" || Path.DirectorySeparatorChar == '\\' ? fileName : fileName.Replace('\\', '/');
        }
    }
}
