// Replacement for the SimpleSQL asset (outside code that can't be had here): the members the
// game's scripts call, handing the work on to NuGet's Microsoft.Data.Sqlite.
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Data.Sqlite;

namespace SimpleSQL
{
    public class SimpleSQLManager
    {
        readonly SqliteConnection connection;

        /// <summary>Opens the database file, creating it when it is missing.</summary>
        public SimpleSQLManager(string databasePath)
        {
            connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = databasePath, Pooling = false }.ToString());
            connection.Open();
        }

        /// <summary>Runs a query (or any statement) and returns its rows; SQL NULL comes back as DBNull.Value.</summary>
        public SimpleDataTable QueryGeneric(string sql, params object[] args)
        {
            SimpleDataTable table = new SimpleDataTable();
            using (SqliteCommand command = Command(sql, args))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    SimpleDataRow row = new SimpleDataRow();
                    for (int i = 0; i < reader.FieldCount; i++) row.values[reader.GetName(i)] = reader.GetValue(i);
                    table.rows.Add(row);
                }
            }
            return table;
        }

        /// <summary>Runs one or more statements; returns the rows changed, or -1 when a statement fails.</summary>
        public int Execute(string sql, params object[] args)
        {
            try
            {
                using (SqliteCommand command = Command(sql, args)) return command.ExecuteNonQuery();
            }
            catch (SqliteException e)
            {
                UnityEngine.Debug.Log("SQL failed: " + e.Message);
                return -1;
            }
        }

        /// <summary>Each ? outside a quoted string becomes ?1, ?2, ... and binds the argument at that place.</summary>
        SqliteCommand Command(string sql, object[] args)
        {
            StringBuilder text = new StringBuilder();
            char quote = '\0';
            int index = 0;
            foreach (char c in sql)
            {
                text.Append(c);
                if (quote != '\0') { if (c == quote) quote = '\0'; }
                else if (c == '\'' || c == '"') quote = c;
                else if (c == '?') text.Append(++index);
            }
            SqliteCommand command = connection.CreateCommand();
            command.CommandText = text.ToString();
            for (int i = 0; i < args.Length; i++) command.Parameters.AddWithValue("?" + (i + 1), args[i] ?? DBNull.Value);
            return command;
        }
    }

    public class SimpleDataTable
    {
        public List<SimpleDataRow> rows = new List<SimpleDataRow>();
    }

    public class SimpleDataRow
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The column's value, or null when the row has no such column.</summary>
        public object this[string column] => values.TryGetValue(column, out object value) ? value : null;
    }
}
