using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Web.Configuration;
using Mono.Data.Sqlite;

namespace egTracker.Data
{
    /// <summary>
    /// Opens the SQLite database that the "obriLix" connection string names, e.g. "Data
    /// Source=|DataDirectory|obriLix.db". The first open in a process creates the tables from the
    /// embedded schema.sql. Values go in as parameters named @p0, @p1 and so on, in the order given.
    /// </summary>
    public static class Database
    {
        private static readonly object _schemaLock = new object();
        private static bool _schemaCreated;

        public static SqliteConnection Open()
        {
            var connection = new SqliteConnection(WebConfigurationManager.ConnectionStrings["obriLix"].ConnectionString);
            connection.Open();
            lock (_schemaLock)
            {
                if (!_schemaCreated)
                {
                    using (var schema = new StreamReader(typeof(Database).Assembly.GetManifestResourceStream("obriLix.Data.schema.sql")))
                    using (var command = new SqliteCommand(schema.ReadToEnd(), connection))
                    {
                        command.ExecuteNonQuery();
                    }
                    _schemaCreated = true;
                }
            }
            return connection;
        }

        public static int Execute(string sql, params object[] values)
        {
            using (var connection = Open())
            using (var command = Command(connection, sql, values))
            {
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The first column of the first row, or null when there is none.
        /// </summary>
        public static object Scalar(string sql, params object[] values)
        {
            using (var connection = Open())
            using (var command = Command(connection, sql, values))
            {
                return command.ExecuteScalar();
            }
        }

        /// <summary>
        /// Runs an INSERT and returns the new row's id.
        /// </summary>
        public static int Insert(string sql, params object[] values)
        {
            return Convert.ToInt32(Scalar(sql + "; SELECT last_insert_rowid();", values));
        }

        public static List<T> Query<T>(string sql, Func<IDataRecord, T> map, params object[] values)
        {
            var list = new List<T>();
            using (var connection = Open())
            using (var command = Command(connection, sql, values))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    list.Add(map(reader));
                }
            }
            return list;
        }

        /// <summary>
        /// Appends the ids to values and returns their parameter names for an IN list, e.g.
        /// "@p2,@p3". No ids give "", and SQLite takes "IN ()" as matching nothing.
        /// </summary>
        public static string InList(IEnumerable<int> ids, List<object> values)
        {
            var names = new List<string>();
            foreach (var id in ids)
            {
                names.Add("@p" + values.Count);
                values.Add(id);
            }
            return string.Join(",", names);
        }

        private static SqliteCommand Command(SqliteConnection connection, string sql, object[] values)
        {
            var command = new SqliteCommand(sql, connection);
            for (int i = 0; i < values.Length; i++)
            {
                command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
            }
            return command;
        }
    }
}
