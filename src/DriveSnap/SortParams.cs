using System;

namespace DriveSnap
{
    internal class SortParams
    {
    }
}
