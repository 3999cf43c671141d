/*
 * Wraps a list so callers can lock the wrapper while replacing Items.
 */
using System.Collections.Generic;

namespace App.Archiving
{
    internal class SyncList<T>
    {
        internal List<T> Items = new List<T>();
    }
}
