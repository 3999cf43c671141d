using System;

namespace App.Archiving
{
    internal static class SystemInfo
    {
        internal static string dbd()
        {
            return Environment.OSVersion.VersionString;
        }
    }
}
