using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace ZaltaVel.Setup
{
    /// <summary>
    /// SQL Server calls of the database steps. Each call opens its own connection.
    /// </summary>
    public static class SqlHelper
    {
        /// <summary>
        /// Name of the database-level extended property that holds the schema version as
        /// "Build.Revision", the database half of CftVersion.
        /// </summary>
        public const string DB_VERSION_PROPERTY = "DatabaseVersion";

        /// <summary>
        /// Returns null when a connection opens, otherwise the exception. Never throws.
        /// </summary>
        public static Exception TestConnection(string connectionString)
        {
            try
            {
                using (var connection = new SqlConnection(connectionString))
                {
                    connection.Open();
                }
                return null;
            }
            catch (Exception ex)
            {
                return ex;
            }
        }

        /// <summary>
        /// Names of the databases this login can open. userDatabasesOnly leaves out master, tempdb,
        /// model and msdb.
        /// </summary>
        public static List<string> GetDatabaseNames(string connectionString, bool userDatabasesOnly)
        {
            return ReadStrings(connectionString,
                "SELECT name FROM sys.databases WHERE HAS_DBACCESS(name) = 1 AND (@userOnly = 0 OR database_id > 4) ORDER BY name",
                new SqlParameter("@userOnly", userDatabasesOnly));
        }

        /// <summary>
        /// Names of the base tables in the connection's database.
        /// </summary>
        public static List<string> GetTableNames(string connectionString)
        {
            return ReadStrings(connectionString,
                "SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_TYPE = 'BASE TABLE' ORDER BY TABLE_NAME");
        }

        /// <summary>
        /// The schema version stored in the database's DB_VERSION_PROPERTY; 0.0 when the property
        /// is absent.
        /// </summary>
        public static CftVersion GetDbVersion(string connectionString)
        {
            var values = ReadStrings(connectionString,
                "SELECT CONVERT(nvarchar(100), value) FROM sys.extended_properties WHERE class = 0 AND name = @name",
                new SqlParameter("@name", DB_VERSION_PROPERTY));
            return CftVersion.ParseVersion("", values.Count > 0 ? values[0] : "");
        }

        /// <summary>
        /// Runs one batch (a script part between GO separators). Errors are thrown.
        /// </summary>
        public static bool RunBatch(string connectionString, string batch)
        {
            using (var connection = new SqlConnection(connectionString))
            using (var command = new SqlCommand(batch, connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
            return true;
        }

        private static List<string> ReadStrings(string connectionString, string sql, params SqlParameter[] parameters)
        {
            var result = new List<string>();
            using (var connection = new SqlConnection(connectionString))
            using (var command = new SqlCommand(sql, connection))
            {
                command.Parameters.AddRange(parameters);
                connection.Open();
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        result.Add(reader.GetString(0));
                    }
                }
            }
            return result;
        }
    }
}
