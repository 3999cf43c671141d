using System;

namespace DriveSnap
{
    internal class AppEvents
    {
    }
}
