// Stand-in for the host's record identifiers (Beans.Interface.IIdentifier, IIdMw; Beans.IdMwPatient, IdMwUser).
using System;
using System.Text;

namespace Beans.Interface
{
    public interface IIdentifier
    {
        /// <summary>The record's id as the database holds it, e.g. "1001".</summary>
        string IdStr { get; }
    }

    public interface IIdMw : IIdentifier
    {
        /// <summary>The id in hexadecimal form, two digits per character: "1001" is "31303031".</summary>
        string IdEsa { get; }
    }
}

namespace Beans
{
    using Beans.Interface;

    /// <summary>Ids compare by IdStr and type, so two instances of the same record are equal.</summary>
    public abstract class IdMwBase : IIdMw
    {
        protected IdMwBase()
        {
            IdStr = "";
        }

        /// <summary>Takes the hexadecimal form (IdEsa), as the host hands ids to its plug-ins.</summary>
        protected IdMwBase(string idEsa)
        {
            IdStr = FromHex(idEsa ?? "");
        }

        public string IdStr { get; protected set; }

        public string IdEsa
        {
            get { return ToHex(IdStr); }
        }

        public static string ToHex(string text)
        {
            var hex = new StringBuilder();
            foreach (char c in text)
            {
                hex.Append(((int)c).ToString("X2"));
            }
            return hex.ToString();
        }

        public static string FromHex(string hex)
        {
            if (hex.Length % 2 != 0)
            {
                throw new FormatException("Not a hexadecimal id: " + hex);
            }
            var text = new StringBuilder();
            for (int i = 0; i < hex.Length; i += 2)
            {
                text.Append((char)Convert.ToUInt32(hex.Substring(i, 2), 16));
            }
            return text.ToString();
        }

        public override bool Equals(object obj)
        {
            var other = obj as IdMwBase;
            return other != null && other.GetType() == GetType() && other.IdStr == IdStr;
        }

        public override int GetHashCode()
        {
            return (IdStr ?? "").GetHashCode();
        }

        public override string ToString()
        {
            return IdStr;
        }
    }

    public class IdMwPatient : IdMwBase
    {
        public IdMwPatient()
        {
        }

        public IdMwPatient(string idEsa) : base(idEsa)
        {
        }

        public static IdMwPatient GetIdMw(string idEsa)
        {
            return new IdMwPatient(idEsa);
        }

        public static IdMwPatient FromIdStr(string idStr)
        {
            return idStr == null ? null : new IdMwPatient { IdStr = idStr };
        }
    }

    public class IdMwUser : IdMwBase
    {
        public IdMwUser()
        {
        }

        public IdMwUser(string idEsa) : base(idEsa)
        {
        }

        public static IdMwUser FromIdStr(string idStr)
        {
            return idStr == null ? null : new IdMwUser { IdStr = idStr };
        }
    }
}
