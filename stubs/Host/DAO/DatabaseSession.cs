// Stand-in for the host's database session (the IMillewin contract and its class): signs a user in against utenti.
using Beans;
using MilleBridge.Adapter;
using Millennium.Millewin.Contract;
using Utility;

namespace Millennium.Millewin.Contract
{
    public interface IMillewin
    {
        /// <summary>The signed-in user; null before Connetti succeeds and after Disconnetti.</summary>
        IPdsUser User { get; }

        bool Connetti(string dsn, string database, string username, string password, object owner);

        void Disconnetti();
    }
}

namespace DAO.Millewin
{
    public class Millewin : IMillewin
    {
        public IPdsUser User { get; private set; }

        /// <summary>
        /// Signs in with user name (any case) and password. dsn is a connection string (empty: the host's own, see
        /// GenericUtils.MilleDbCnnString); a non-empty database replaces its database. owner is not used. False when no user matches.
        /// </summary>
        public bool Connetti(string dsn, string database, string username, string password, object owner)
        {
            DBConnectionParams connectionParams = GenericUtils.GetParamsFromMillePs_dsn(string.IsNullOrEmpty(dsn) ? GenericUtils.MilleDbCnnString() : dsn);
            if (!string.IsNullOrEmpty(database))
            {
                connectionParams.Database = database;
            }
            User = new UserAdapter(connectionParams).GetUserFromCredentials(username, password);
            if (User != null)
            {
                System.Threading.Interlocked.Increment(ref openSessions);
            }
            return User != null;
        }

        public void Disconnetti()
        {
            if (User != null)
            {
                System.Threading.Interlocked.Decrement(ref openSessions);
            }
            User = null;
        }

        private static int openSessions;

        /// <summary>Sessions of this process signed in and not yet closed.</summary>
        public static int OpenSessions
        {
            get { return openSessions; }
        }
    }
}
