// Stand-in for the maker's licence check (licence server and key validation): it always refuses; no valid licence exists.
using System;

namespace Licensing
{
    /// <summary>
    /// Each check refuses: the constructor ignores its text, the state stays Revoked, and every
    /// boolean query returns false.
    /// </summary>
    internal class License
    {
        internal enum Validation { Revoked }

        internal string mv = string.Empty;
        internal string mz = string.Empty;
        internal string na = string.Empty;
        internal Validation nd = Validation.Revoked;

        internal License(string text)
        {
        }

        internal DateTime nh()
        {
            return DateTime.MinValue;
        }

        internal int ni()
        {
            return 0;
        }

        internal bool nf()
        {
            return false;
        }
    }

    internal static class LicenseValidator
    {
        internal static bool pr()
        {
            return false;
        }

        internal static string pp()
        {
            return string.Empty;
        }

        internal static bool pm(string text)
        {
            return false;
        }
    }
}
