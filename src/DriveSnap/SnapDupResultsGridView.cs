using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using App.Archiving;
using Core;

namespace DriveSnap
{
    /// <summary>
    /// Runs the DuplicateFinder over the chosen snapshots and shows its groups in a virtual grid:
    /// one group row (a FileListNode whose item has no snapshot) followed, unless folded, by a row per
    /// file of the group.
    /// </summary>
    internal class SnapDupResultsGridView : BetterGridView
    {
        private DuplicateFinder finder = new DuplicateFinder();

        /// <summary>
        /// One root node per duplicate group; its children hold the group's files.
        /// </summary>
        private List<FileListNode> groups = new List<FileListNode>();

        /// <summary>
        /// The nodes shown, in the grid's row order.
        /// </summary>
        private List<FileListNode> rows = new List<FileListNode>();

        private Predicate<string> nameFilter = SnapFilesDiffGridView.NameFilter(string.Empty, false, SnapSearchType.Normal);

        /// <summary>
        /// Set by ClearResults, so the end of the stopped run leaves the grid empty.
        /// </summary>
        private bool resultsCleared;

        private int colName;
        private int colSnapshot;
        private int[] colData = new int[5];
        private static readonly FileColumns[] DataColumns = { FileColumns.FileSize, FileColumns.FileLastWriteTime, FileColumns.FileCreationTime, FileColumns.FileLastAccessTime, FileColumns.FileAttributes };

        private event EventHandler<EventArgs> changed;
        private event EventHandler<StringValue> statusText;
        private event EventHandler<TextValue> message;
        private event EventHandler<FileListItemEventArgs> itemActivated;

        internal void Initialize()
        {
            VirtualMode = true;
            Rows.Clear();
            Columns.Clear();
            GridColumnExtensions.AddSeventhDataColumn(this, ref colName);
            colSnapshot = AddColumn(a.UiText.DupSnapshotColumnHeader(), 150, a.UiText.DupSnapshotColumnHeader());
            GridColumnExtensions.AddFirstDataColumn(this, ref colData[0]);
            GridColumnExtensions.AddSecondDataColumn(this, ref colData[1]);
            GridColumnExtensions.AddThirdDataColumn(this, ref colData[2]);
            GridColumnExtensions.AddFourthDataColumn(this, ref colData[3]);
            GridColumnExtensions.AddFifthDataColumn(this, ref colData[4]);
            finder.MessagePublished += OnFinderMessage;
            finder.ErrorPublished += OnFinderError;
            finder.ProcessFinished += OnFinderFinished;
        }

        /// <summary>
        /// Shows the data columns whose flag is set.
        /// </summary>
        internal void SetVisibleColumns(FileColumns columns)
        {
            for (int i = 0; i < DataColumns.Length; i++)
            {
                Columns[colData[i]].Visible = (columns & DataColumns[i]) != FileColumns.None;
            }
        }

        internal void AddChangedHandler(EventHandler<EventArgs> handler) { changed += handler; }
        internal void RemoveChangedHandler(EventHandler<EventArgs> handler) { changed -= handler; }
        internal void AddStatusTextHandler(EventHandler<StringValue> handler) { statusText += handler; }
        internal void RemoveStatusTextHandler(EventHandler<StringValue> handler) { statusText -= handler; }
        internal void AddMessageHandler(EventHandler<TextValue> handler) { message += handler; }
        internal void RemoveMessageHandler(EventHandler<TextValue> handler) { message -= handler; }
        internal void AddItemActivatedHandler(EventHandler<FileListItemEventArgs> handler) { itemActivated += handler; }
        internal void RemoveItemActivatedHandler(EventHandler<FileListItemEventArgs> handler) { itemActivated -= handler; }

        internal bool IsBusy()
        {
            return finder.IsRunning;
        }

        /// <summary>
        /// Starts a search for duplicates among the files of the items.
        /// </summary>
        internal void Start(List<SnapItem> items, SnapFileEquality equality)
        {
            resultsCleared = false;
            groups = new List<FileListNode>();
            LoadRows();
            finder.Scan(items, equality);
        }

        /// <summary>
        /// Stops a running search and empties the grid.
        /// </summary>
        internal void ClearResults()
        {
            resultsCleared = true;
            finder.TerminateProcess();
            groups = new List<FileListNode>();
            LoadRows();
        }

        /// <summary>
        /// Shows the groups the finder holds from its last run, or an empty grid.
        /// </summary>
        internal void LoadResults(bool showHistory)
        {
            groups = new List<FileListNode>();
            if (showHistory)
            {
                foreach (List<FileListItem> files in finder.candidatesByKey.Values.OrderBy(files => files[0].FileName))
                {
                    FileListNode root = new FileListNode(new FileListItem { FileName = files[0].FileName, Length = files[0].Length });
                    root.Children = files.Select(file => new FileListNode(file)).ToList();
                    groups.Add(root);
                }
            }
            LoadRows();
            changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Applies the file-name search to the groups.
        /// </summary>
        internal void ApplyNameSearch(string text, bool matchCase, SnapSearchType type)
        {
            nameFilter = SnapFilesDiffGridView.NameFilter(text, matchCase, type);
            LoadRows();
        }

        /// <summary>
        /// Folds (hides the files of) or unfolds every group.
        /// </summary>
        internal void SetAllFolded(bool hide)
        {
            groups.ForEach(root => root.IsExpanded = !hide);
            LoadRows();
        }

        /// <summary>
        /// Counts the groups that pass the file-name search and the files in them.
        /// </summary>
        internal void GetNumGroupsAndDupes(out int numGroups, out int numDupes)
        {
            List<FileListNode> shown = groups.Where(root => nameFilter(root.Data.FileName)).ToList();
            numGroups = shown.Count;
            numDupes = shown.Sum(root => root.Children.Count);
        }

        internal string GetHoveredCellText()
        {
            return SnapFilesDiffGridView.GetHoveredCellText(this);
        }

        internal FileListNode GetCurrentNode()
        {
            if (CurrentCell != null && CurrentCell.RowIndex >= 0 && CurrentCell.RowIndex < rows.Count)
            {
                return rows[CurrentCell.RowIndex];
            }
            return null;
        }

        /// <summary>
        /// Gives the name column the width the grid's new size leaves free.
        /// </summary>
        internal void AutoSizeNameColumn()
        {
            RecalculateColSize(colName);
        }

        /// <summary>
        /// Detaches from the finder and stops it, for a closing view.
        /// </summary>
        internal void UnlinkResources()
        {
            finder.MessagePublished -= OnFinderMessage;
            finder.ErrorPublished -= OnFinderError;
            finder.ProcessFinished -= OnFinderFinished;
            finder.TerminateProcess();
            groups = new List<FileListNode>();
            rows = new List<FileListNode>();
        }

        // The finder raises its events on its own thread.
        private void OnFinderMessage(object sender, LogEventArgs e)
        {
            BeginInvoke(new Action(() => statusText?.Invoke(this, new StringValue(e.GetText()))));
        }

        private void OnFinderError(object sender, LogEventArgs e)
        {
            BeginInvoke(new Action(() => message?.Invoke(this, new TextValue(e.GetText()))));
        }

        private void OnFinderFinished(object sender, EventArgs e)
        {
            BeginInvoke(new Action(() => LoadResults(!resultsCleared)));
        }

        private void LoadRows()
        {
            rows = new List<FileListNode>();
            foreach (FileListNode root in groups.Where(root => nameFilter(root.Data.FileName)))
            {
                rows.Add(root);
                if (root.IsExpanded)
                {
                    rows.AddRange(root.Children);
                }
            }
            Rows.Clear();
            AddRows(rows.Count);
        }

        protected override void OnCellValueNeeded(DataGridViewCellValueEventArgs e)
        {
            if (e.RowIndex < 0 || e.RowIndex >= rows.Count || e.ColumnIndex < 0)
            {
                return;
            }
            FileListNode node = rows[e.RowIndex];
            FileListItem item = node.Data;
            if (e.ColumnIndex == colName)
            {
                e.Value = node.IsRoot() ? item.FileName : item.GetFullPath();
            }
            else if (e.ColumnIndex == colSnapshot)
            {
                e.Value = item.GetSnapshotPath() + item.GetSnapshotRoot();
            }
            else if (e.ColumnIndex == colData[0])
            {
                e.Value = FileUtil.SizeString(item.Length, 1);
            }
            else if (!node.IsRoot() && e.ColumnIndex == colData[1])
            {
                e.Value = DateFormatter.FriendlyString(item.LastWriteTime);
            }
            else if (!node.IsRoot() && e.ColumnIndex == colData[2])
            {
                e.Value = DateFormatter.FriendlyString(item.CreationTime);
            }
            else if (!node.IsRoot() && e.ColumnIndex == colData[3])
            {
                e.Value = DateFormatter.FriendlyString(item.LastAccessTime);
            }
            else if (!node.IsRoot() && e.ColumnIndex == colData[4])
            {
                e.Value = FileUtil.AttributeString(item.Attributes);
            }
        }

        /// <summary>
        /// Group rows take the duplicate legend colour.
        /// </summary>
        protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
        {
            base.OnCellFormatting(e);
            if (e.RowIndex >= 0 && e.RowIndex < rows.Count && rows[e.RowIndex].IsRoot())
            {
                e.CellStyle.BackColor = CacheManager.Settings.DuplicateColor.color;
            }
        }

        protected override void OnCellDoubleClick(DataGridViewCellEventArgs e)
        {
            base.OnCellDoubleClick(e);
            if (e.RowIndex >= 0 && e.RowIndex < rows.Count)
            {
                itemActivated?.Invoke(this, new FileListItemEventArgs(rows[e.RowIndex].Data));
            }
        }
    }
}
