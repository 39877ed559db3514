// Stand-in for the maker's assembly Calrevel.Data, which can't be had here: only the calls that
// Calrevel.PelvoLor makes, run against a SQLite database through Microsoft.Data.Sqlite.
using System;
using System.Collections.Generic;
using Microsoft.Data.Sqlite;

namespace Calrevel.Data
{
    public class DCEngine
    {
        private readonly string _connectionString;

        public DCEngine(string connectionString)
        {
            _connectionString = connectionString;
        }

        /// <summary>
        /// The value as an SQL string literal: in single quotes, each single quote doubled.
        /// </summary>
        public static string SQLServerStr(string value)
        {
            return "'" + (value ?? string.Empty).Replace("'", "''") + "'";
        }

        /// <summary>
        /// Reads every row of the query into rows; a failed query is written to standard error and
        /// gives false.
        /// </summary>
        public bool GetList(string sql, ref DCList rows)
        {
            try
            {
                using (var connection = new SqliteConnection(_connectionString))
                {
                    connection.Open();
                    using (var command = new SqliteCommand(sql, connection))
                    using (var reader = command.ExecuteReader())
                    {
                        var list = new List<Dictionary<string, object>>();
                        while (reader.Read())
                        {
                            var row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                            for (var i = 0; i < reader.FieldCount; i++)
                                row[reader.GetName(i)] = reader.GetValue(i);
                            list.Add(row);
                        }
                        rows = new DCList(list);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("DCEngine: " + ex.Message);
                return false;
            }
        }
    }

    public class DCList : IDisposable
    {
        private readonly List<Dictionary<string, object>> _rows;

        public DCList(List<Dictionary<string, object>> rows)
        {
            _rows = rows;
        }

        public int RowCount
        {
            get { return _rows.Count; }
        }

        /// <summary>
        /// The first row's value of the field; a database null gives "".
        /// </summary>
        public object FieldValueNoNull(string fieldName)
        {
            var value = _rows[0][fieldName];
            return value == null || value is DBNull ? string.Empty : value;
        }

        public void Dispose()
        {
            _rows.Clear();
        }
    }
}
