using System;

namespace DriveSnap
{
    internal class SessionState
    {
    }
}
