// Stand-in: see README.
using System;

namespace Licensing
{
    internal class License
    {
        internal enum Validation { Revoked }
    }

    internal static class LicenseValidator
    {
    }
}
