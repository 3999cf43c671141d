/*
 * Event data carrying one StorageNode, set at construction and returned by GetNode.
 */
using System;
using App.Archiving;

namespace DriveSnap
{
    internal class NodeEventArgs : EventArgs
    {
        private readonly StorageNode node;

        internal NodeEventArgs(StorageNode node)
        {
            this.node = node;
        }

        internal StorageNode GetNode()
        {
            return node;
        }
    }
}
