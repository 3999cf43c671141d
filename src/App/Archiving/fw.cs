using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace a
{
    /// <summary>
    /// A file entry found by enumerating a directory.
    /// </summary>
    internal class fw
    {
        readonly FileInfo info;

        internal fw(FileInfo info)
        {
            this.info = info;
        }

        /// <summary>
        /// Enumerates the files of the specified directory; an unreadable or vanished directory yields no entries.
        /// </summary>
        internal static IEnumerable<fw> cjq(string dir, string pattern, SearchOption option)
        {
            try
            {
                return new DirectoryInfo(dir).GetFiles(pattern, option).Select(file => new fw(file)).ToList();
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (IOException)
            {
            }
            return new List<fw>();
        }

        internal string cjm => info.Name;

        internal long cjl => info.Length;

        internal FileAttributes cjh => info.Attributes;

        internal DateTime cjr() => info.LastWriteTime;

        internal DateTime cjq() => info.LastAccessTime;

        internal DateTime cjp() => info.CreationTime;
    }
}
