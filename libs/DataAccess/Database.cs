using System;
using System.Collections.Generic;
using Npgsql;

namespace Braroro.Elvovia.TC.Libs.DataAccess
{
    /// <summary>
    /// Reads and writes PostgreSQL through Npgsql.
    /// </summary>
    public static class Database
    {
        public static T[] Query<T>(string connectionString, string sql, Func<NpgsqlDataReader, T> read)
        {
            using var connection = new NpgsqlConnection(connectionString);
            connection.Open();
            using var command = new NpgsqlCommand(sql, connection);
            using var reader = command.ExecuteReader();
            var result = new List<T>();
            while (reader.Read())
            {
                result.Add(read(reader));
            }
            return result.ToArray();
        }

        /// <summary>
        /// Runs sql with the parameters @p0, @p1, ... set from values in order.
        /// </summary>
        public static int Execute(string connectionString, string sql, params object[] values)
        {
            using var connection = new NpgsqlConnection(connectionString);
            connection.Open();
            using var command = new NpgsqlCommand(sql, connection);
            for (var i = 0; i < values.Length; i++)
            {
                command.Parameters.AddWithValue($"p{i}", values[i]);
            }
            return command.ExecuteNonQuery();
        }
    }
}
