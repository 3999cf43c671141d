using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace App.Archiving
{
    /// <summary>
    /// A file entry found by enumerating a directory.
    /// </summary>
    internal class FileEntry
    {
        readonly FileInfo info;

        internal FileEntry(FileInfo info)
        {
            this.info = info;
        }

        /// <summary>
        /// Enumerates the files of the specified directory; an unreadable or vanished directory yields no entries.
        /// </summary>
        internal static IEnumerable<FileEntry> GetFiles(string dir, string pattern, SearchOption option)
        {
            try
            {
                return new DirectoryInfo(dir).GetFiles(pattern, option).Select(file => new FileEntry(file)).ToList();
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (IOException)
            {
            }
            return new List<FileEntry>();
        }

        internal string Name => info.Name;

        internal long Length => info.Length;

        internal FileAttributes Attributes => info.Attributes;

        internal DateTime LastWriteTime() => info.LastWriteTime;

        internal DateTime LastAccessTime() => info.LastAccessTime;

        internal DateTime CreationTime() => info.CreationTime;
    }
}
