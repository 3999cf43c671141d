/*
 * Runs a background search over a snapshot's file tree and collects the files whose names match.
 * StartSearch checks the input, stores the search settings in fields and starts the job. Execute
 * then walks the tree through Run, and matches fills up under lock(this). ResetSearch stops any
 * running pass and clears every setting, so each new search starts from an empty result list.
 */
using App.Archiving;
using DriveSnap;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using a;

namespace Core
{
    class FileSearch : Job
    {
        Snapshot searchDrive;
        FileSystemNode searchRoot;
        bool matchCase;
        SnapSearchType searchType;
        System.Text.RegularExpressions.Regex regex;
        string searchText = string.Empty;

        /// <summary>
        /// Results of the current pass; adds in Run and the swap in ResetSearch both lock on this
        /// instance.
        /// </summary>
        internal System.Collections.Generic.List<FileSystemNode> matches = new System.Collections.Generic.List<FileSystemNode>();
        internal FileSystemNode SearchRoot { get { return searchRoot; } private set { searchRoot = value; } }
        internal Snapshot SearchDrive { get { return searchDrive; } private set { searchDrive = value; } }
        /// <summary>
        /// Resets first, so a start that fails validation also leaves no old results or settings
        /// behind.
        /// </summary>
        internal void StartSearch(Snapshot drive, FileSystemNode root, string text, bool caseSensitive, SnapSearchType type)
        {
            ResetSearch();
            System.Text.RegularExpressions.Regex pattern = null;
            if (type == SnapSearchType.Regex)
            {
                // Case-sensitive (caseSensitive) means no regex options. Otherwise IgnoreCase is used, even
                // though Run also lowercases the name.
                try { pattern = new System.Text.RegularExpressions.Regex(text, (caseSensitive ? System.Text.RegularExpressions.RegexOptions.None : System.Text.RegularExpressions.RegexOptions.IgnoreCase)); } catch (System.Exception e)
                {
                    MethodError(UiText.fjt() + Environment.NewLine + UiText.fju() + e.Message);
                    return;
                }
            }
            // This check comes after the regex is compiled, so in Regex mode an invalid pattern is
            // reported before empty text.
            if (string.IsNullOrEmpty(text))
            {
                MethodError(UiText.fjs()); return;
            }
            SearchDrive = (drive);
            SearchRoot = (root);
            searchText = text;
            matchCase = caseSensitive;
            searchType = type;
            regex = pattern;
            StartProcess();
        }

        internal void ResetSearch()
        {
            TerminateProcess();
            SearchDrive = null;
            SearchRoot = null;
            searchText = string.Empty;
            matchCase = false;
            searchType = SnapSearchType.Normal;
            regex = null;
            lock (this) { matches = new System.Collections.Generic.List<FileSystemNode>(); }
            GC.Collect();
        }

        /// <summary>
        /// The root itself is never tested; matching starts with each of its direct children.
        /// </summary>
        internal override void Execute()
        {
            if (SearchRoot == null) return;

            if (SearchRoot.Children != null)
            {
                foreach (var child in SearchRoot.Children)
                {
                    Run(child);
                }
            }
        }
        /// <summary>
        /// Depth-first walk: directories are never matched, but their children are still visited.
        /// The stop flag is checked at every node, so termination takes effect in the middle of a
        /// walk.
        /// </summary>
        void Run(FileSystemNode node)
        {
            if (MustStopProcess()) { return; }

            if (!node.IsDirectory())
            {
                // Without matchCase both sides are lowercased. For example, text "Log" and name
                // "Error.LOG" become "log" and "error.log", which a Normal search matches as a
                // substring.
                string name = matchCase ? node.Name : node.Name.ToLower();
                string text = matchCase ? searchText : searchText.ToLower();
                bool isMatch = false;

                if (searchType == SnapSearchType.Normal)
                {
                    isMatch = (name.Contains(text));
                }
                else if (searchType == SnapSearchType.WildCards)
                {
                    // Pattern goes first, file name second.
                    isMatch = WildcardMatcher.IsMatch(text, name);
                }
                else if (searchType == SnapSearchType.Regex)
                {
                    isMatch = (regex.IsMatch(name));
                }

                if (isMatch)
                {
                    lock (this) { matches.Add(node); }
                }
            }

            if (node.Children != null)
            {
                foreach (var child in node.Children)
                {
                    Run(child);
                }
            }
        }
    }
}
