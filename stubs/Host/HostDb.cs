// Stand-in for the host's data-access plumbing: opens PostgreSQL connections through Npgsql and runs parameterised SQL.
using System;
using System.Collections.Generic;
using System.Data.Common;
using Npgsql;
using Utility;

namespace Host
{
    internal static class HostDb
    {
        public static NpgsqlConnection Open(DBConnectionParams connectionParams)
        {
            var connection = new NpgsqlConnection((connectionParams ?? GenericUtils.GetParamsFromMillePs_dsn(GenericUtils.MilleDbCnnString())).ConnectionString());
            connection.Open();
            return connection;
        }

        /// <summary>A command whose parameters are @p0, @p1, ... in the order of values; null goes as SQL NULL.</summary>
        public static NpgsqlCommand Command(NpgsqlConnection connection, string sql, params object[] values)
        {
            var command = new NpgsqlCommand(sql, connection);
            for (int i = 0; i < values.Length; i++)
            {
                command.Parameters.AddWithValue("p" + i, values[i] ?? DBNull.Value);
            }
            return command;
        }

        public static int Execute(DBConnectionParams connectionParams, string sql, params object[] values)
        {
            using (var connection = Open(connectionParams))
            using (var command = Command(connection, sql, values))
            {
                return command.ExecuteNonQuery();
            }
        }

        public static List<T> Query<T>(DBConnectionParams connectionParams, Func<DbDataReader, T> map, string sql, params object[] values)
        {
            var rows = new List<T>();
            using (var connection = Open(connectionParams))
            using (var command = Command(connection, sql, values))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    rows.Add(map(reader));
                }
            }
            return rows;
        }

        /// <summary>An id as the integer the tables hold, or null when the text is not one.</summary>
        public static object Id(string id)
        {
            int value;
            return int.TryParse(id, out value) ? (object)value : null;
        }

        public static string Text(DbDataReader reader, string column)
        {
            object value = reader[column];
            return value is DBNull ? null : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static DateTime? Date(DbDataReader reader, string column)
        {
            object value = reader[column];
            return value is DBNull ? (DateTime?)null : Convert.ToDateTime(value);
        }

        public static bool? Bool(DbDataReader reader, string column)
        {
            object value = reader[column];
            return value is DBNull ? (bool?)null : Convert.ToBoolean(value);
        }

        /// <summary>Enum member named by the column, or the fallback when the column is empty or names none.</summary>
        public static TEnum Enum<TEnum>(DbDataReader reader, string column, TEnum fallback) where TEnum : struct
        {
            TEnum value;
            string text = Text(reader, column);
            return text != null && System.Enum.TryParse(text, true, out value) ? value : fallback;
        }
    }
}
