using System;
using App.Archiving;

namespace DriveSnap
{
    internal class NodeEventArgs : EventArgs
    {
        private readonly DriveTextFormatter node;

        internal NodeEventArgs(DriveTextFormatter node)
        {
            this.node = node;
        }

        internal DriveTextFormatter GetNode()
        {
            return node;
        }
    }
}
