using System;

namespace App.Archiving
{
    internal static class Bootstrapper
    {
        /// <summary>
        /// Runs first in CacheManager.Initialize; nothing has to be prepared before it here.
        /// </summary>
        internal static void Initialize()
        {
        }
    }
}
