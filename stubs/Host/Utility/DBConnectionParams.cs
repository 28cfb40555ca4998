// Stand-in for the host's database connection parameters (Utility.DBConnectionParams).
using Npgsql;

namespace Utility
{
    public class DBConnectionParams
    {
        public string Server { get; set; }
        public int Port { get; set; }
        public string Database { get; set; }
        public string User { get; set; }
        public string Password { get; set; }

        /// <summary>Seconds allowed for connecting and for each command.</summary>
        public int TimeOut { get; set; }

        public string ConnectionString()
        {
            var builder = new NpgsqlConnectionStringBuilder
            {
                Host = Server,
                Port = Port,
                Database = Database,
                Username = User,
                Password = Password
            };
            if (TimeOut > 0)
            {
                builder.Timeout = TimeOut;
                builder.CommandTimeout = TimeOut;
            }
            return builder.ConnectionString;
        }
    }
}
