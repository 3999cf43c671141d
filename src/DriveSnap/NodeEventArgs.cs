using System;

namespace DriveSnap
{
    internal class NodeEventArgs : EventArgs
    {
    }
}
