using System;

namespace DriveSnap
{
    internal static class Messages
    {
    }
}
