/*
 * Background search job that finds files matching a rule across the snapshots of every source in
 * CacheManager.Sources. Start validates and stores the rule text, gives matches a fresh list and
 * calls StartProcess. Execute parses the text with RuleParser, checks variable names with
 * VariableChecker, then calls Search. Search gathers snapshots under the cache locks, skips those
 * whose tri-state pre-check is False, and walks each remaining tree through ScanNode. ScanNode
 * adds matching files to matches until MaxSearchResults is reached. Items of the match list are
 * read and changed only under a lock on it.
 */
using App.Archiving;
using App.Filtering;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core
{
    internal class ScanJob : Job
    {
        /// <summary>
        /// Counts files evaluated so far, not matches; directories are not counted.
        /// </summary>
        private int progress;
        private DateTime startTime;
        private bool ignoreCase;
        private bool latestOnly;
        private string searchText = string.Empty;
        private Condition condition;
        /// <summary>
        /// Its lock guards Items, which Start replaces and ScanNode appends to.
        /// </summary>
        internal SyncList<FileListItem> matches = new SyncList<FileListItem>();
        /// <summary>
        /// Names the folder currently being scanned and is rewritten for each directory ScanNode
        /// enters.
        /// </summary>
        internal string log = string.Empty;
        internal int Progress
        {
            get
            {
                return progress;
            }
            private set
            {
                progress = value;
            }
        }
        internal TimeSpan Elapsed
        {
            get
            {
                // Wall-clock time since Start; it keeps growing after Search ends.
                return DateTime.Now - startTime;
            }
        }
        internal void Start(string text, bool ignore, bool latest)
        {
            // Reset runs first so the previous condition is dropped even when the text is rejected
            // below.
            Reset();
            if (string.IsNullOrEmpty(text))
            {
                MethodError(a.UiText.fjs());
                return;
            }
            searchText = text;
            ignoreCase = ignore;
            startTime = DateTime.Now;
            latestOnly = latest;
            Progress = 0;
            // Replaced under the same lock that guards every other use of Items.
            lock (matches)
            {
                matches.Items = new List<FileListItem>();
            }
            StartProcess();
        }
        internal override void Reset()
        {
            base.Reset();
            condition = null;
        }
        internal override void Execute()
        {
            try
            {
                // The case-sensitive flag is the inverse of the ignore flag passed to Start.
                condition = RuleParser.Parse(searchText, !ignoreCase);
                if (condition != null)
                {
                    VariableChecker checker = new VariableChecker();
                    // Walks the whole tree before any file is read, so an unknown variable name
                    // fails with a SyntaxException up front instead of part-way through the scan.
                    condition.Accept(checker);
                }
                else
                {
                    // Parse returns null for whitespace-only text, which Start lets through
                    // because it only rejects null or empty text.
                    throw new SyntaxException(a.UiText.fjs());
                }
                Search();
            }
            catch (SyntaxException ex)
            {
                // A SyntaxException carries its user text in Detail; other exceptions use Message.
                MethodError(a.UiText.hev() + ex.Detail);
            }
            catch (Exception ex)
            {
                MethodError(a.UiText.hev() + ex.Message);
            }
            // Cleanup runs after both success and failure, since both catches fall through to
            // here.
            CacheManager.TrimMemoryCache();
            GC.Collect();
        }
        internal override void Finish()
        {
            base.MethodEnd();
            matches = null;
            GC.Collect();
        }
        /// <summary>
        /// True once a stop is requested or the match count has reached MaxSearchResults; with a
        /// limit of 500 and 500 matches it stops. The lock is taken only when no stop is pending.
        /// </summary>
        private bool IsStopRequested { get { bool stop = MustStopProcess(); if (!stop) { lock (matches) { stop = stop || !(matches.Items.Count < CacheManager.Settings.MaxSearchResults); } }return stop; } }
        private void Search()
        {
            CacheManager.LogMessage(a.UiText.hew() + searchText + a.UiText.hex() + ignoreCase.ToString() + a.UiText.hey() + latestOnly.ToString() + a.UiText.ezp(), false);
            // Snapshots are collected first, taking locks in the order Sources, location,
            // SnapGroups, group. They are scanned only after every lock is released, so the long
            // tree walk does not hold the cache locks.
            List<Snapshot> snapshots = new List<Snapshot>();
            lock (CacheManager.Sources)
            {
                foreach (LocationBase location in CacheManager.Sources)
                {
                    lock (location)
                    {
                        lock (location.SnapGroups)
                        {
                            foreach (SnapGroup group in location.SnapGroups)
                            {
                                lock (group)
                                {
                                    if (latestOnly)
                                    {
                                        List<Snapshot> groupSnapshots = group.GetSnapshots();
                                        if (groupSnapshots.Count > 0)
                                        {
                                            // Ordering by Timestamp ascending and taking Last
                                            // gives the newest snapshot; among equal timestamps
                                            // the stable sort keeps list order, so the later one
                                            // wins.
                                            Snapshot latest = (from q in groupSnapshots orderby q.Timestamp select q).
                    Last<Snapshot>();
                                            snapshots.Add(latest);
                                        }
                                    }
                                    else
                                    {
                                        snapshots.AddRange(group.GetSnapshots());
                                    }
                                }
                            }
                        }
                    }
                }
            }
            foreach (var snapshot in snapshots)
            {
                if (IsStopRequested)
                {
                    break;
                }
                SnapshotVariables variables = new SnapshotVariables(snapshot);
                // Only a definite False skips the snapshot; True and Unknown both lead to a full
                // file scan, where each file is tested with Evaluate.
                if (condition.EvaluateTri(variables).Value != TriState.TriStateValue.False)
                {
                    lock (snapshot)
                    {
                        // The snapshot stays locked for its whole tree walk.
                        ScanNode(snapshot, snapshot.Tree());
                    }
                    // Cache trimming runs after each scanned snapshot, not only at the end.
                    CacheManager.TrimMemoryCache();
                }
            }
            int count = 0;
            lock (matches)
            {
                count = matches.Items.Count;
            }
            // The limit message is logged only when the cap, rather than a stop request through
            // MustStopProcess, ended the search.
            if (count >= CacheManager.Settings.MaxSearchResults && !MustStopProcess())
            {
                CacheManager.LogMessage(a.UiText.hez(), false);
            }
            CacheManager.LogMessage(a.UiText.hfa() + (IsStopRequested ? a.UiText.hfc() : a.UiText.hfb()) + a.UiText.ftp() + TextFormatter.FormatCount(a.UiText.hfd(), Progress) + a.UiText.hfe() + TextFormatter.FormatCount(a.UiText.hfd(), count) + a.UiText.hff() + DateTimeFormatter.FormatShortDuration(Elapsed, false), false);
        }
        private void ScanNode(Snapshot snapshot, FileSystemNode node)
        {
            // A snapshot with CanLoadTree false, or a null node, ends this branch silently.
            if (!snapshot.CanLoadTree || node == null)
            {
                return;
            }
            if (node.IsDirectory())
            {
                // log is replaced, not appended, so it shows only the current folder.
                lock (log)
                {
                    log = snapshot.SnapGroup.Location.DisplayName() + a.UiText.fal() + snapshot.SnapGroup.BasePath + a.UiText.hfg() + DateTimeFormatter.FormatDate(snapshot.Timestamp) + a.UiText.hfh() + node.GetFolderPath();
                }
                if (node.Children != null)
                {
                    foreach (FileSystemNode child in node.Children)
                    {
                        // Checked before each child, so a stop or a full result list ends the walk
                        // within one entry at every level.
                        if (IsStopRequested)
                        {
                            return;
                        }
                        ScanNode(snapshot, child);
                    }
                }
                return;
            }
            FileVariables variables = new FileVariables(snapshot, node);
            // Every file reached counts, whether or not it matches.
            Progress = Progress + 1;
            if (condition.Evaluate(variables))
            {
                lock (matches)
                {
                    // The cap is checked again under the lock at the point of adding, so Items
                    // never grows past MaxSearchResults here.
                    if (matches.Items.Count < CacheManager.Settings.MaxSearchResults)
                    {
                        matches.Items.Add(new FileListItem(snapshot, node));
                    }
                }
            }
        }
    }
}
