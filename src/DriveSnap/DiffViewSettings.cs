using System;
using Core;

namespace DriveSnap
{
    /// <summary>
    /// The compare view's document: both snapshots, their subfolders, the filter, the equality,
    /// the file-name search and the shown columns. Saved like SearchOptions.
    /// </summary>
    internal class DiffViewSettings
    {
        /// <summary>First and second snapshot time.</summary>
        internal DateTime ekn = DateTime.MinValue;
        internal DateTime eko = DateTime.MinValue;

        /// <summary>First and second subfolder, used when ekr (compare subfolders) is set.</summary>
        internal string ekp = string.Empty;
        internal string ekq = string.Empty;
        internal bool ekr;

        internal SnapFileDiffFilter eks = SnapFileDiffFilter.FirstOnly | SnapFileDiffFilter.SecondOnly | SnapFileDiffFilter.Different;
        internal SnapFileEquality ekt = SnapFileEquality.LastWriteTime;

        /// <summary>File-name search shown (eku), its type (ekv) and match case (ekw).</summary>
        internal bool eku;
        internal SnapSearchType ekv;
        internal bool ekw;

        /// <summary>Shown file columns.</summary>
        internal FileColumns ekx = FileColumns.All;

        internal DiffViewSettings()
        {
        }

        internal DiffViewSettings(string text)
        {
            string[] f = SearchOptions.SplitFields(text);
            this.ekn = new DateTime(PairParser.ParseLong(f[0]));
            this.eko = new DateTime(PairParser.ParseLong(f[1]));
            this.ekp = f[2];
            this.ekq = f[3];
            this.ekr = bool.Parse(f[4]);
            this.eks = PairParser.ParseEnum<SnapFileDiffFilter>(f[5]);
            this.ekt = PairParser.ParseEnum<SnapFileEquality>(f[6]);
            this.eku = bool.Parse(f[7]);
            this.ekv = PairParser.ParseEnum<SnapSearchType>(f[8]);
            this.ekw = bool.Parse(f[9]);
            this.ekx = PairParser.ParseEnum<FileColumns>(f[10]);
        }

        public override string ToString()
        {
            return SearchOptions.JoinFields(PairParser.FormatLong(this.ekn.Ticks), PairParser.FormatLong(this.eko.Ticks), this.ekp, this.ekq, this.ekr, this.eks, this.ekt, this.eku, this.ekv, this.ekw, this.ekx);
        }
    }
}
