using System;

namespace App.Archiving
{
    /// <summary>
    /// A stored credential for a share path. Its settings text holds path, user and password,
    /// each Base64-encoded, split by FieldSeparator.
    /// </summary>
    internal class NetworkConnection
    {
        private const char FieldSeparator = '^';

        internal string bso;
        private readonly string user;
        private readonly string password;

        internal NetworkConnection(string path, string user, string password)
        {
            this.bso = path;
            this.user = user;
            this.password = password;
        }

        internal NetworkConnection(string text)
        {
            string[] fields = text.Split(FieldSeparator);
            bso = Core.PairParser.DecodeBase64(fields[0]);
            user = Core.PairParser.DecodeBase64(fields[1]);
            password = Core.PairParser.DecodeBase64(fields[2]);
        }

        internal string bsu()
        {
            return Core.PairParser.EncodeBase64(bso) + FieldSeparator + Core.PairParser.EncodeBase64(user) + FieldSeparator + Core.PairParser.EncodeBase64(password);
        }

        /// <summary>
        /// Connects the share with the stored user and password; true when it is reachable.
        /// </summary>
        internal bool bsv(bool interactive)
        {
            return ShareConnector.Connect(bso, user, password, interactive);
        }
    }
}
