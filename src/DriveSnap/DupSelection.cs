using System;

namespace DriveSnap
{
    internal class DupSelection
    {
    }
}
