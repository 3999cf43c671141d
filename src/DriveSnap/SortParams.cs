using System;

namespace DriveSnap
{
    internal class SortParams
    {
        /// <summary>
        /// The sorted column, or -1 while the grid is unsorted.
        /// </summary>
        internal int IdxOfColumnSorted = -1;

        internal bool IsAscendingSort = true;

        internal SortParams()
        {
        }

        internal SortParams(SortParams other)
        {
            IdxOfColumnSorted = other.IdxOfColumnSorted;
            IsAscendingSort = other.IsAscendingSort;
        }
    }
}
