using System;

namespace DriveSnap
{
    public class FileColumnsEventArgs : EventArgs
    {
    }
}
