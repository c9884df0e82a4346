using System;
using System.Data.SQLite;

namespace FTM.Data.DF.Utils
{
    public static class SQLiteExtensions
    {
        /// <summary>Whether the database has a table of that name (any case), or a view when includeViews.</summary>
        public static bool IsTableExist(this SQLiteConnection connection, string table, bool includeViews)
        {
            using (var command = new SQLiteCommand(
                "SELECT count(*) FROM sqlite_master WHERE name = @name COLLATE NOCASE AND (type = 'table' OR (@views AND type = 'view'))", connection))
            {
                command.Parameters.AddWithValue("@name", table);
                command.Parameters.AddWithValue("@views", includeViews);
                return Convert.ToInt32(command.ExecuteScalar()) > 0;
            }
        }
    }
}
