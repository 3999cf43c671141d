namespace App.Archiving {
    using System;
    using System.Collections.Generic;
    using System.Drawing;

    internal class ImageEntry {
        internal Image Image = null;
        internal string TypeName = string.Empty;
    }

    /// <summary>
    /// Caches images by lowercased path. The cache is never cleared and has no locks, so it is
    /// meant for one thread.
    /// </summary>
    internal class ImageCache {
        private Dictionary<string, ImageEntry> entries = new Dictionary<string, ImageEntry>();

        internal ImageEntry GetEntry(string e) {
            ImageEntry m = null;
            string s = e.ToLower();

            // Blank keys return null and are not cached. A failed load is cached all the same, so
            // it is not retried.
            if(!string.IsNullOrWhiteSpace(s)) {
                if(entries.ContainsKey(s)) {
                    m = entries[s];
                }
                else {
                    ImageEntry t = new ImageEntry();
                    t.Image = global::Core.FileUtil.GetFileIcon(s, false, true);
                    t.TypeName = global::Core.FileUtil.GetFileTypeName(s);
                    m = t;
                    entries.Add(s, m);
                }
            }

            return m;
        }
    }
}
