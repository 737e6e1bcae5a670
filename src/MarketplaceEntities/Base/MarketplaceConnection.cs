/*
 * Runs SQL against the marketplace PostgreSQL database. Read and Execute each open a new
 * connection through Command and dispose it when they finish. Command binds the values in order as
 * the positional parameters $1, $2 and so on. ReadPage builds paging on top of Read.
 */
using System;
using Fenlalio.CommonLibrary.Entities.Common;
using Npgsql;

namespace AlneDex.Entities.Marketplace.Base
{
    public static class MarketplaceConnection
    {
        /// <summary>
        /// This is evaluated on every access, so changing the environment variable redirects the
        /// next connection. When the variable is unset, a local socket default is used.
        /// </summary>
        public static string ConnectionString =>
            Environment.GetEnvironmentVariable("MARKETPLACE_CONNECTION_STRING") ?? "Host=/var/run/postgresql;Database=marketplace";

        public static EntityList<T> Read<T>(string sql, Func<NpgsqlDataReader, T> read, params object[] values)
        {
            var result = new EntityList<T>();
            using (var connection = new NpgsqlConnection(ConnectionString))
            using (var command = Command(connection, sql, values))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                    result.Add(read(reader));
            }
            return result;
        }

        // Rows startIndex to endIndex - 1, 1-based, of a query ordered on a unique key; one row more tells if others follow.
        public static EntityList<T> ReadPage<T>(string sql, long startIndex, long endIndex, Func<NpgsqlDataReader, T> read)
        {
            var pageSize = endIndex - startIndex;
            // The appended OFFSET and LIMIT take $1 and $2, so the given SQL must have no
            // parameters of its own. Example: startIndex 1 and endIndex 501 give pageSize 500,
            // OFFSET 0 and LIMIT 501. If 501 rows come back, the extra row is dropped and
            // HasMoreEntities is set.
            var result = Read(sql + " OFFSET $1 LIMIT $2", read, startIndex - 1, pageSize + 1);
            result.HasMoreEntities = result.Count > pageSize;
            if (result.HasMoreEntities)
                result.RemoveAt(result.Count - 1);
            return result;
        }

        public static void Execute(string sql, params object[] values)
        {
            using (var connection = new NpgsqlConnection(ConnectionString))
            using (var command = Command(connection, sql, values))
            {
                command.ExecuteNonQuery();
            }
        }

        private static NpgsqlCommand Command(NpgsqlConnection connection, string sql, object[] values)
        {
            connection.Open();
            var command = new NpgsqlCommand(sql, connection);
            foreach (var value in values)
                command.Parameters.Add(new NpgsqlParameter { Value = value });
            return command;
        }
    }
}
