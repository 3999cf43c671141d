using App.Archiving;
using DriveSnap;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using a;

namespace Core
{
    /// <summary>
    /// Background job that collects non-directory nodes under SearchRoot whose names match. Matches
    /// are added under lock(this), and readers should take the same lock.
    /// </summary>
    class FileSearch : Job
    {
        Snapshot root_;
        FileSystemNode root;
        bool wCase;
        SnapSearchType type;
        System.Text.RegularExpressions.Regex reo;
        string str = string.Empty;

        internal System.Collections.Generic.List<FileSystemNode> matches = new System.Collections.Generic.List<FileSystemNode>();
        internal FileSystemNode SearchRoot { get { return root; } private set { root = value; } }
        internal Snapshot SearchDrive { get { return root_; } private set { root_ = value; } }
        /// <summary>
        /// ResetSearch runs before validation, so an invalid pattern or empty text still clears the
        /// previous results. The regex is built once here and reused for every name.
        /// </summary>
        internal void StartSearch(Snapshot rs, FileSystemNode rm, string sr, bool wc, SnapSearchType ss)
        {
            ResetSearch();
            System.Text.RegularExpressions.Regex cm = null;
            if (ss == SnapSearchType.Regex)
            {
                // Case-sensitive (wc) means no regex options. Otherwise IgnoreCase is used, even
                // though Run also lowercases the name.
                try { cm = new System.Text.RegularExpressions.Regex(sr, (wc ? System.Text.RegularExpressions.RegexOptions.None : System.Text.RegularExpressions.RegexOptions.IgnoreCase)); } catch (System.Exception e)
                {
                    MethodError(UiText.fjt() + Environment.NewLine + UiText.fju() + e.Message);
                    return;
                }
            }
            if (string.IsNullOrEmpty(sr))
            {
                MethodError(UiText.fjs()); return;
            }
            SearchDrive = (rs);
            SearchRoot = (rm);
            str = sr;
            wCase = wc;
            type = ss;
            reo = cm;
            StartProcess();
        }

        internal void ResetSearch()
        {
            TerminateProcess();
            SearchDrive = null;
            SearchRoot = null;
            str = string.Empty;
            wCase = false;
            type = SnapSearchType.Normal;
            reo = null;
            // matches is replaced with a new list, not cleared, so a list a caller already holds
            // keeps the old results.
            lock (this) { matches = new System.Collections.Generic.List<FileSystemNode>(); }
            GC.Collect();
        }

        internal override void Execute()
        {
            if (SearchRoot == null) return;

            if (SearchRoot.Children != null)
            {
                foreach (var l in SearchRoot.Children)
                {
                    Run(l);
                }
            }
        }
        void Run(FileSystemNode dr)
        {
            // Checked on every node, so a cancelled search stops between nodes.
            if (MustStopProcess()) { return; }

            if (!dr.IsDirectory())
            {
                // The name and the search text are both lowercased unless the search is
                // case-sensitive. This covers plain and wildcard matching.
                string srn = wCase ? dr.Name : dr.Name.ToLower();
                string sr = wCase ? str : str.ToLower();
                bool isR = false;

                if (type == SnapSearchType.Normal)
                {
                    isR = (srn.Contains(sr));
                }
                else if (type == SnapSearchType.WildCards)
                {
                    isR = WildcardMatcher.IsMatch(sr, srn);
                }
                else if (type == SnapSearchType.Regex)
                {
                    isR = (reo.IsMatch(srn));
                }

                if (isR)
                {
                    lock (this) { matches.Add(dr); }
                }
            }

            // Directories are never matched themselves, but the search still descends into them.
            if (dr.Children != null)
            {
                foreach (var l in dr.Children)
                {
                    Run(l);
                }
            }
        }
    }
}
