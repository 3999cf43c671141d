using System;

namespace DriveSnap
{
    internal class LegendEntry
    {
    }
}
