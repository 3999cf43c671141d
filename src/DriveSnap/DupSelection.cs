using System;
using System.Collections.Generic;
using Core;

namespace DriveSnap
{
    /// <summary>
    /// The duplicates view's document: the input snapshots, "latest only", the equality, the
    /// file-name search and the shown columns. Saved like SearchOptions.
    /// </summary>
    internal class DupSelection
    {
        /// <summary>Only the latest snapshot of each group is listed as input.</summary>
        internal bool LatestOnly;

        /// <summary>Keys of the included input snapshots.</summary>
        internal List<string> InputDrives = new List<string>();

        internal SnapFileEquality PrefsCurrentEquality;
        internal SnapSearchType FileNameSearchType;
        internal bool FileNameSearchMatchCase;
        internal bool PrefsShowFileNameSearch;
        internal FileColumns PrefsShownGridColumns = FileColumns.All;

        internal List<string> InputDriveKeys
        {
            get { return this.InputDrives; }
            set { this.InputDrives = value; }
        }

        internal DupSelection()
        {
        }

        internal DupSelection(string text)
        {
            string[] f = SearchOptions.SplitFields(text);
            this.LatestOnly = bool.Parse(f[0]);
            this.InputDrives = PairParser.SplitList(f[1], true);
            this.PrefsCurrentEquality = PairParser.ParseEnum<SnapFileEquality>(f[2]);
            this.FileNameSearchType = PairParser.ParseEnum<SnapSearchType>(f[3]);
            this.FileNameSearchMatchCase = bool.Parse(f[4]);
            this.PrefsShowFileNameSearch = bool.Parse(f[5]);
            this.PrefsShownGridColumns = PairParser.ParseEnum<FileColumns>(f[6]);
        }

        public override string ToString()
        {
            return SearchOptions.JoinFields(this.LatestOnly, PairParser.JoinList(this.InputDrives, true), this.PrefsCurrentEquality, this.FileNameSearchType, this.FileNameSearchMatchCase, this.PrefsShowFileNameSearch, this.PrefsShownGridColumns);
        }
    }
}
