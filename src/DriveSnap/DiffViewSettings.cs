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
        internal DateTime FirstSnapshotTime = DateTime.MinValue;
        internal DateTime SecondSnapshotTime = DateTime.MinValue;

        /// <summary>First and second subfolder, used when CompareFolders (compare subfolders) is set.</summary>
        internal string FirstFolder = string.Empty;
        internal string SecondFolder = string.Empty;
        internal bool CompareFolders;

        internal SnapFileDiffFilter DiffFilter = SnapFileDiffFilter.FirstOnly | SnapFileDiffFilter.SecondOnly | SnapFileDiffFilter.Different;
        internal SnapFileEquality FileEquality = SnapFileEquality.LastWriteTime;

        /// <summary>File-name search shown (ShowFileNameSearch), its type (FileNameSearchType) and match case (FileNameSearchMatchCase).</summary>
        internal bool ShowFileNameSearch;
        internal SnapSearchType FileNameSearchType;
        internal bool FileNameSearchMatchCase;

        /// <summary>Shown file columns.</summary>
        internal FileColumns ShownColumns = FileColumns.All;

        internal DiffViewSettings()
        {
        }

        internal DiffViewSettings(string text)
        {
            string[] f = SearchOptions.SplitFields(text);
            this.FirstSnapshotTime = new DateTime(PairParser.ParseLong(f[0]));
            this.SecondSnapshotTime = new DateTime(PairParser.ParseLong(f[1]));
            this.FirstFolder = f[2];
            this.SecondFolder = f[3];
            this.CompareFolders = bool.Parse(f[4]);
            this.DiffFilter = PairParser.ParseEnum<SnapFileDiffFilter>(f[5]);
            this.FileEquality = PairParser.ParseEnum<SnapFileEquality>(f[6]);
            this.ShowFileNameSearch = bool.Parse(f[7]);
            this.FileNameSearchType = PairParser.ParseEnum<SnapSearchType>(f[8]);
            this.FileNameSearchMatchCase = bool.Parse(f[9]);
            this.ShownColumns = PairParser.ParseEnum<FileColumns>(f[10]);
        }

        public override string ToString()
        {
            return SearchOptions.JoinFields(PairParser.FormatLong(this.FirstSnapshotTime.Ticks), PairParser.FormatLong(this.SecondSnapshotTime.Ticks), this.FirstFolder, this.SecondFolder, this.CompareFolders, this.DiffFilter, this.FileEquality, this.ShowFileNameSearch, this.FileNameSearchType, this.FileNameSearchMatchCase, this.ShownColumns);
        }
    }
}
