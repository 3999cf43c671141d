/*
 * Caches one icon and one file type name per file extension, so FileUtil.GetFileIcon and
 * GetFileTypeName run once for each extension.
 */
namespace App.Archiving {
    using System;
    using System.Collections.Generic;
    using System.Drawing;

    internal class ImageEntry {
        internal Image Image = null;
        internal string TypeName = string.Empty;
    }

    internal class ImageCache {
        private Dictionary<string, ImageEntry> entries = new Dictionary<string, ImageEntry>();

        internal ImageEntry GetEntry(string extension) {
            ImageEntry entry = null;
            // Keys are lower-cased, so ".TXT" and ".txt" share one entry; an empty or whitespace
            // extension returns null and is not cached.
            string key = extension.ToLower();

            if(!string.IsNullOrWhiteSpace(key)) {
                if(entries.ContainsKey(key)) {
                    entry = entries[key];
                }
                else {
                    ImageEntry newEntry = new ImageEntry();
                    newEntry.Image = global::Core.FileUtil.GetFileIcon(key, false, true);
                    newEntry.TypeName = global::Core.FileUtil.GetFileTypeName(key);
                    entry = newEntry;
                    entries.Add(key, entry);
                }
            }

            return entry;
        }
    }
}
