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

        internal string SharePath;
        private readonly string user;
        private readonly string password;

        internal NetworkConnection(string path, string user, string password)
        {
            this.SharePath = path;
            this.user = user;
            this.password = password;
        }

        internal NetworkConnection(string text)
        {
            string[] fields = text.Split(FieldSeparator);
            SharePath = Core.PairParser.DecodeBase64(fields[0]);
            user = Core.PairParser.DecodeBase64(fields[1]);
            password = Core.PairParser.DecodeBase64(fields[2]);
        }

        internal string Serialize()
        {
            return Core.PairParser.EncodeBase64(SharePath) + FieldSeparator + Core.PairParser.EncodeBase64(user) + FieldSeparator + Core.PairParser.EncodeBase64(password);
        }

        /// <summary>
        /// Connects the share with the stored user and password; true when it is reachable.
        /// </summary>
        internal bool Connect(bool interactive)
        {
            return ShareConnector.Connect(SharePath, user, password, interactive);
        }
    }
}
