/*
 * Wraps a single FileSystemNode as event data; the node is stored at construction and returned
 * unchanged by GetFile.
 */
using System;
using App.Archiving;

namespace Core
{
    internal class FileEventArgs : EventArgs
    {
        private readonly FileSystemNode file;

        internal FileEventArgs( FileSystemNode file )
        {
            this.file = file;
        }

        internal FileSystemNode GetFile()
        {
            return file;
        }
    }
}
