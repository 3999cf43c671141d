// Stand-in for the Windows share connection (WNetAddConnection2 with a stored user and password): it only reports whether the share's folder is reachable.
// Also for the root of a network path: on Windows, walking up DirectoryInfo parents stops at \\server\share; under Mono it goes on to /.
using System;
using System.IO;

namespace App.Archiving
{
    internal static class ShareConnector
    {
        /// <summary>
        /// False for a path it cannot connect, an empty or illegal one too: WNetAddConnection2 reports an error and throws nothing.
        /// </summary>
        internal static bool Connect(string path, string user, string password, bool interactive)
        {
            return Directory.Exists(path);
        }

        /// <summary>
        /// \\server\share of a network path, or an empty string for a path that is not one.
        /// </summary>
        internal static string Root(string path)
        {
            string[] parts = path.StartsWith(a.UiText.UncPrefix()) ? path.Substring(2).Split('\\') : new string[0];
            return parts.Length >= 2 && parts[0].Length > 0 && parts[1].Length > 0 ? a.UiText.UncPrefix() + parts[0] + '\\' + parts[1] : string.Empty;
        }
    }
}
