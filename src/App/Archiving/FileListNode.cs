/*
 * Tree node that wraps a file list item and holds child nodes, an expanded flag and a position
 * starting at -1.
 */
namespace App.Archiving
{
    internal class FileListNode
    {
        internal FileListItem Data;
        internal System.Collections.Generic.List<FileListNode> Children = new System.Collections.Generic.List<FileListNode>();
        internal bool IsExpanded = true;
        internal int Position = -1;

        internal FileListNode(FileListItem item)
        {
            Data = item;
        }

        internal bool IsRoot()
        {
            return Data.Snapshot == null;
        }

        internal FileListNode GetRootChild()
        {
            // Find returns the first child whose item has no snapshot, or null when no child
            // matches.
            return Children.Find(child => child.IsRoot());
        }
    }
}
