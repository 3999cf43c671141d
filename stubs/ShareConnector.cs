// Stand-in for the Windows share connection (WNetAddConnection2 with a stored user and password): it only reports whether the share's folder is reachable.
using System;
using System.IO;

namespace App.Archiving
{
    internal static class ShareConnector
    {
        internal static bool Connect(string path, string user, string password, bool interactive)
        {
            return new DirectoryInfo(path).Exists;
        }
    }
}
