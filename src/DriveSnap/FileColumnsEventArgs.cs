/*
 * Event data carrying one FileColumns value, set at construction and read through Columns.
 */
using System;

namespace DriveSnap
{
    public class FileColumnsEventArgs : EventArgs
    {
        public FileColumnsEventArgs(FileColumns columns)
        {
            Columns = columns;
        }

        public FileColumns Columns { get; }
    }
}
