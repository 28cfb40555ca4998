// Stand-in for the host's database storage (MilleDbStorage): raw SQL and user options on PostgreSQL through Npgsql.
using System;
using System.Collections.Generic;
using System.Data.Common;
using Host;
using Npgsql;
using Utility;

namespace MilleBridge
{
    /// <summary>One user option (utenti_opzioni row).</summary>
    public class OpzioneUtente
    {
        public string opzione;
        public string valore;
    }

    /// <summary>Each call opens its own pooled connection, so an instance may live as long as its owner.</summary>
    public class MilleDbStorage : IDisposable
    {
        private readonly DBConnectionParams connectionParams;

        public MilleDbStorage(DBConnectionParams connectionParams)
        {
            this.connectionParams = connectionParams;
        }

        public DbProviderFactory ProviderFactory
        {
            get { return NpgsqlFactory.Instance; }
        }

        /// <summary>The first column of the first row, or null when there is no row or the value is NULL.</summary>
        public object ScalarExecute(string sql)
        {
            using (var connection = HostDb.Open(connectionParams))
            using (var command = HostDb.Command(connection, sql))
            {
                object value = command.ExecuteScalar();
                return value is DBNull ? null : value;
            }
        }

        /// <summary>Runs a statement and returns the number of rows it touched.</summary>
        public int SqlExecute(string sql)
        {
            return HostDb.Execute(connectionParams, sql);
        }

        /// <summary>The user's options whose name starts with tag, by name.</summary>
        public List<OpzioneUtente> GetGenericUserOpzioni(string idUtente, string tag)
        {
            return HostDb.Query(connectionParams,
                r => new OpzioneUtente { opzione = HostDb.Text(r, "opzione"), valore = HostDb.Text(r, "valore") },
                "SELECT opzione, valore FROM utenti_opzioni WHERE id_utente = @p0 AND left(opzione, length(@p1)) = @p1 ORDER BY opzione",
                HostDb.Id(idUtente), tag ?? "");
        }

        /// <summary>Stores each option of the user, replacing the value it had.</summary>
        public void SetUserOpzioni(string idUtente, List<KeyValuePair<string, string>> opzioni)
        {
            using (var connection = HostDb.Open(connectionParams))
            using (var transaction = connection.BeginTransaction())
            {
                foreach (var opzione in opzioni)
                {
                    using (var command = HostDb.Command(connection,
                        "INSERT INTO utenti_opzioni (id_utente, opzione, valore) VALUES (@p0, @p1, @p2) " +
                        "ON CONFLICT (id_utente, opzione) DO UPDATE SET valore = EXCLUDED.valore",
                        HostDb.Id(idUtente), opzione.Key, opzione.Value))
                    {
                        command.Transaction = transaction;
                        command.ExecuteNonQuery();
                    }
                }
                transaction.Commit();
            }
        }

        public void Dispose()
        {
        }
    }
}
