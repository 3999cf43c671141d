/*
 * Returns the operating system's version string as Environment.OSVersion reports it.
 */
using System;

namespace App.Archiving
{
    internal static class SystemInfo
    {
        internal static string GetOSVersion()
        {
            return Environment.OSVersion.VersionString;
        }
    }
}
