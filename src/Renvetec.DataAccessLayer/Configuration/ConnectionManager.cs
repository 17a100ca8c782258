/*
 * Opens SQLite connections from a path and password with fixed settings (format version 3, UTF-16
 * text, binary GUIDs, UTC dates in invariant-culture format), and reads the engine version through
 * a throwaway in-memory database.
 */
using System.Data.Common;
using System.Data.SQLite;
using Renvetec.Models.Configuration;

namespace Renvetec.DataAccessLayer.Configuration
{
    public static class ConnectionManager
    {
        public static DbConnection GetSqliteConnection(string databasePath, string password)
        {
            var connectionString = new SQLiteConnectionStringBuilder
            {
                DataSource = databasePath,
                Version = 3,
                UseUTF16Encoding = true,
                BinaryGUID = true,
                Password = password,
                DateTimeKind = System.DateTimeKind.Utc,
                DateTimeFormat = SQLiteDateFormats.InvariantCulture
            }.ToString();
            var connection = new SQLiteConnectionFactory().CreateConnection(null);
            connection.ConnectionString = connectionString;
            // The connection is handed back already open, so the caller owns it and must dispose
            // it, as GetVersion does with its using blocks.
            connection.Open();
            return connection;
        }

        public static string GetVersion()
        {
            using (var connection = GetSqliteConnection(":memory:", null))
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "select sqlite_version();";
                // The as cast gives null instead of throwing when the scalar result is not a
                // string.
                return command.ExecuteScalar() as string;
            }
        }
    }
}
