using System;

namespace DriveSnap
{
    internal class SearchOptions
    {
    }
}
