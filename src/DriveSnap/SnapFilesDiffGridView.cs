using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using App.Archiving;
using App.Filtering;
using Core;
using DriveSnap.Providers;

namespace DriveSnap
{
    /// <summary>
    /// Compares two snapshot folders on a worker thread and lists every file and folder of both in
    /// one virtual grid, marked first only, second only, different or identical. Rows are shown
    /// under the view's filter (SnapFileDiffFilter) and file-name search.
    /// </summary>
    internal class SnapFilesDiffGridView : BetterGridView
    {
        private DiffViewSettings settings;

        /// <summary>
        /// Every compared entry in tree order: ComparisonEntry for names found on both sides,
        /// Left/Right file and directory entries for names found on one side only.
        /// </summary>
        private List<EntryBase> entries = new List<EntryBase>();

        /// <summary>
        /// The entries shown, in the grid's row order.
        /// </summary>
        private List<EntryBase> rows = new List<EntryBase>();

        /// <summary>
        /// One-side files whose name and equal fields also occur on the other side only (moved).
        /// </summary>
        private HashSet<EntryBase> movedEntries = new HashSet<EntryBase>();

        private SnapFileDiffFilter filter = SnapFileDiffFilter.All;
        private SnapFileEquality equality = SnapFileEquality.None;
        private Predicate<string> nameFilter = NameFilter(string.Empty, false, SnapSearchType.Normal);
        private Thread worker;
        private volatile bool cancelRequested;

        private int colState;
        private int colPath;
        private int[] colFirst = new int[5];
        private int[] colSecond = new int[5];
        private static readonly FileColumns[] DataColumns = { FileColumns.FileSize, FileColumns.FileLastWriteTime, FileColumns.FileCreationTime, FileColumns.FileLastAccessTime, FileColumns.FileAttributes };

        private event EventHandler rowsChanged;
        private event EventHandler filterChanged;
        private event EventHandler<EntryEventArgs> entryOpened;
        private event EventHandler<EventArgs> comparisonCompleted;

        public SnapFilesDiffGridView()
        {
            VirtualMode = true;
            colState = AddColumn(a.UiText.DiffStateColumnHeader(), 90, a.UiText.DiffStateColumnHeader());
            GridColumnExtensions.AddSeventhDataColumn(this, ref colPath);
            AddDataColumns(colFirst);
            AddDataColumns(colSecond);
        }

        private void AddDataColumns(int[] columns)
        {
            GridColumnExtensions.AddFirstDataColumn(this, ref columns[0]);
            GridColumnExtensions.AddSecondDataColumn(this, ref columns[1]);
            GridColumnExtensions.AddThirdDataColumn(this, ref columns[2]);
            GridColumnExtensions.AddFourthDataColumn(this, ref columns[3]);
            GridColumnExtensions.AddFifthDataColumn(this, ref columns[4]);
        }

        /// <summary>
        /// Builds the name test of the file-name search: contains, wildcards or a regular
        /// expression, ignoring case unless matchCase. Empty text matches every name.
        /// </summary>
        internal static Predicate<string> NameFilter(string text, bool matchCase, SnapSearchType type)
        {
            if (string.IsNullOrEmpty(text))
            {
                return name => true;
            }
            if (type == SnapSearchType.Regex)
            {
                Regex regex = new Regex(text, matchCase ? RegexOptions.None : RegexOptions.IgnoreCase);
                return name => regex.IsMatch(name);
            }
            string pattern = matchCase ? text : text.ToLower();
            if (type == SnapSearchType.WildCards)
            {
                return name => WildcardMatcher.IsMatch(pattern, matchCase ? name : name.ToLower());
            }
            return name => (matchCase ? name : name.ToLower()).Contains(pattern);
        }

        /// <summary>
        /// Returns the text of the grid cell under the mouse, the text the cell hover event shows,
        /// or an empty string when the mouse is over no cell.
        /// </summary>
        internal static string GetHoveredCellText(DataGridView grid)
        {
            System.Drawing.Point point = grid.PointToClient(Control.MousePosition);
            HitTestInfo hit = grid.HitTest(point.X, point.Y);
            return hit.RowIndex >= 0 && hit.ColumnIndex >= 0 ? Convert.ToString(grid.Rows[hit.RowIndex].Cells[hit.ColumnIndex].FormattedValue) : string.Empty;
        }

        internal string GetHoveredCellText()
        {
            return GetHoveredCellText(this);
        }

        internal void SetSettings(DiffViewSettings diffSettings)
        {
            settings = diffSettings;
        }

        internal void SetVisibleColumns(FileColumns columns)
        {
            for (int i = 0; i < DataColumns.Length; i++)
            {
                Columns[colFirst[i]].Visible = Columns[colSecond[i]].Visible = (columns & DataColumns[i]) != FileColumns.None;
            }
        }

        internal void AddRowsChangedHandler(EventHandler handler) { rowsChanged += handler; }
        internal void RemoveRowsChangedHandler(EventHandler handler) { rowsChanged -= handler; }
        internal void AddFilterChangedHandler(EventHandler handler) { filterChanged += handler; }
        internal void RemoveFilterChangedHandler(EventHandler handler) { filterChanged -= handler; }
        internal void AddEntryOpenedHandler(EventHandler<EntryEventArgs> handler) { entryOpened += handler; }
        internal void RemoveEntryOpenedHandler(EventHandler<EntryEventArgs> handler) { entryOpened -= handler; }
        internal void AddComparisonCompletedHandler(EventHandler<EventArgs> handler) { comparisonCompleted += handler; }
        internal void RemoveComparisonCompletedHandler(EventHandler<EventArgs> handler) { comparisonCompleted -= handler; }

        /// <summary>
        /// Applies the file-name search to the rows.
        /// </summary>
        internal void ApplyNameSearch(string text, bool matchCase, SnapSearchType type)
        {
            nameFilter = NameFilter(text, matchCase, type);
            LoadRows();
            filterChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns true while a comparison runs.
        /// </summary>
        internal bool IsComparing()
        {
            return worker != null;
        }

        /// <summary>
        /// Stops any comparison and lets go of the results, for a closing view.
        /// </summary>
        internal void StopAndClear()
        {
            CancelComparison();
            ClearResults();
        }

        /// <summary>
        /// Drops the results, so the compared trees are no longer referenced.
        /// </summary>
        internal void ClearResults()
        {
            entries = new List<EntryBase>();
            movedEntries = new HashSet<EntryBase>();
            LoadRows();
        }

        /// <summary>
        /// Clears the file-name search.
        /// </summary>
        internal void ClearNameSearch()
        {
            nameFilter = NameFilter(string.Empty, false, SnapSearchType.Normal);
        }

        /// <summary>
        /// Starts comparing the two folders with the filter and equality fields of the settings.
        /// </summary>
        internal void StartComparison(FileSystemNode first, FileSystemNode second)
        {
            filter = settings.DiffFilter;
            equality = settings.FileEquality;
            cancelRequested = false;
            worker = new Thread(() => Compare(first, second));
            worker.IsBackground = true;
            worker.Start();
        }

        /// <summary>
        /// Asks the running comparison to stop.
        /// </summary>
        internal void CancelComparison()
        {
            cancelRequested = true;
        }

        private void Compare(FileSystemNode first, FileSystemNode second)
        {
            List<EntryBase> result = new List<EntryBase>();
            CompareChildren(first, second, result);
            HashSet<EntryBase> moved = FindMoved(result);
            // A view closed meanwhile has no handle left to report to.
            if (!IsHandleCreated)
            {
                return;
            }
            BeginInvoke(new Action(() =>
            {
                worker = null;
                if (!cancelRequested)
                {
                    entries = result;
                    movedEntries = moved;
                }
                LoadRows();
                comparisonCompleted?.Invoke(this, EventArgs.Empty);
            }));
        }

        private void CompareChildren(FileSystemNode first, FileSystemNode second, List<EntryBase> result)
        {
            List<FileSystemNode> secondChildren = second.GetSortedChildren();
            // Names match without regard to case, as in FileSystemNode.FindChild; the first of
            // names equal but for case wins.
            Dictionary<string, FileSystemNode> secondByName = new Dictionary<string, FileSystemNode>(StringComparer.OrdinalIgnoreCase);
            foreach (FileSystemNode node in secondChildren)
            {
                if (!secondByName.ContainsKey(node.Name))
                {
                    secondByName[node.Name] = node;
                }
            }
            HashSet<FileSystemNode> matched = new HashSet<FileSystemNode>();
            foreach (FileSystemNode left in first.GetSortedChildren())
            {
                if (cancelRequested)
                {
                    return;
                }
                FileSystemNode right;
                if (!secondByName.TryGetValue(left.Name, out right) || right.IsDirectory() != left.IsDirectory() || !matched.Add(right))
                {
                    AddSide(left, true, result);
                    continue;
                }
                result.Add(new ComparisonEntry { Left = new LeftEntry { Tree = left }, Right = new RightEntry { Tree = right } });
                if (left.IsDirectory())
                {
                    CompareChildren(left, right, result);
                }
            }
            foreach (FileSystemNode right in secondChildren.Where(node => !matched.Contains(node)))
            {
                AddSide(right, false, result);
            }
        }

        /// <summary>
        /// Adds a node found on one side only, with everything below it.
        /// </summary>
        private TreeEntry AddSide(FileSystemNode node, bool isFirst, List<EntryBase> result)
        {
            if (!node.IsDirectory())
            {
                TreeEntry file = isFirst ? (TreeEntry)new LeftFileEntry { Tree = node } : new RightFileEntry { Tree = node };
                result.Add(file);
                return file;
            }
            DirectoryEntry directory = isFirst ? (DirectoryEntry)new LeftDirectoryEntry { Tree = node } : new RightDirectoryEntry { Tree = node };
            result.Add(directory);
            foreach (FileSystemNode child in node.GetSortedChildren())
            {
                directory.Children.Add(AddSide(child, isFirst, result));
            }
            return directory;
        }

        /// <summary>
        /// A one-side file is moved when a file of the same name and equal fields is found on the
        /// other side only.
        /// </summary>
        private HashSet<EntryBase> FindMoved(List<EntryBase> result)
        {
            HashSet<EntryBase> moved = new HashSet<EntryBase>();
            ILookup<string, EntryBase> rightFiles = result.Where(entry => entry is RightFileEntry).ToLookup(entry => entry.GetTree().Name.ToLower());
            foreach (EntryBase left in result.Where(entry => entry is LeftFileEntry))
            {
                foreach (EntryBase right in rightFiles[left.GetTree().Name.ToLower()])
                {
                    if (FileSystemNode.IsEquivalentTo(left.GetTree(), right.GetTree(), equality))
                    {
                        moved.Add(left);
                        moved.Add(right);
                    }
                }
            }
            return moved;
        }

        private SnapFileDiffFilter GetState(EntryBase entry)
        {
            if (entry.IsComparison())
            {
                return ((ComparisonEntry)entry).IsEqualTo(equality) ? SnapFileDiffFilter.Identical : SnapFileDiffFilter.Different;
            }
            return entry.IsLeftSide() ? SnapFileDiffFilter.FirstOnly : SnapFileDiffFilter.SecondOnly;
        }

        private bool IsShown(EntryBase entry)
        {
            if ((filter & SnapFileDiffFilter.MovedOnly) != SnapFileDiffFilter.None && !movedEntries.Contains(entry))
            {
                return false;
            }
            return (filter & GetState(entry)) != SnapFileDiffFilter.None && nameFilter(entry.GetTree().Name);
        }

        private void LoadRows()
        {
            rows = entries.Where(IsShown).ToList();
            Rows.Clear();
            AddRows(rows.Count);
            rowsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Counts the entries that pass the file-name search, by state; moved one-side entries are
        /// counted apart from the other one-side entries.
        /// </summary>
        internal void CountByState(out int firstOnly, out int secondOnly, out int firstMoved, out int secondMoved, out int different, out int identical)
        {
            firstOnly = secondOnly = firstMoved = secondMoved = different = identical = 0;
            foreach (EntryBase entry in entries.Where(entry => nameFilter(entry.GetTree().Name)))
            {
                switch (GetState(entry))
                {
                    case SnapFileDiffFilter.FirstOnly:
                        if (movedEntries.Contains(entry)) firstMoved++; else firstOnly++;
                        break;
                    case SnapFileDiffFilter.SecondOnly:
                        if (movedEntries.Contains(entry)) secondMoved++; else secondOnly++;
                        break;
                    case SnapFileDiffFilter.Different:
                        different++;
                        break;
                    default:
                        identical++;
                        break;
                }
            }
        }

        private string GetStateText(EntryBase entry)
        {
            switch (GetState(entry))
            {
                case SnapFileDiffFilter.FirstOnly: return a.UiText.DiffStateFirstOnly();
                case SnapFileDiffFilter.SecondOnly: return a.UiText.DiffStateSecondOnly();
                case SnapFileDiffFilter.Different: return a.UiText.DiffStateDifferent();
                default: return a.UiText.DiffStateIdentical();
            }
        }

        private static FileSystemNode GetFirst(EntryBase entry)
        {
            return entry.IsComparison() ? ((ComparisonEntry)entry).Left.Tree : (entry.IsLeftSide() ? entry.GetTree() : null);
        }

        private static FileSystemNode GetSecond(EntryBase entry)
        {
            return entry.IsComparison() ? ((ComparisonEntry)entry).Right.Tree : (entry.IsRightSide() ? entry.GetTree() : null);
        }

        private static string GetValue(FileSystemNode node, int field)
        {
            if (node == null)
            {
                return string.Empty;
            }
            switch (field)
            {
                case 0: return FileUtil.SizeString(node.Length, 1);
                case 1: return DateFormatter.FriendlyString(node.LastWriteTime);
                case 2: return DateFormatter.FriendlyString(node.CreationTime);
                case 3: return DateFormatter.FriendlyString(node.LastAccessTime);
                default: return FileUtil.AttributeString(node.Attributes);
            }
        }

        private string GetCellValue(EntryBase entry, int column)
        {
            if (column == colState)
            {
                return GetStateText(entry);
            }
            if (column == colPath)
            {
                return entry.GetTree().RelativePath();
            }
            int field = Array.IndexOf(colFirst, column);
            if (field >= 0)
            {
                return GetValue(GetFirst(entry), field);
            }
            return GetValue(GetSecond(entry), Array.IndexOf(colSecond, column));
        }

        protected override void OnCellValueNeeded(DataGridViewCellValueEventArgs e)
        {
            if (e.RowIndex >= 0 && e.RowIndex < rows.Count && e.ColumnIndex >= 0)
            {
                e.Value = GetCellValue(rows[e.RowIndex], e.ColumnIndex);
            }
        }

        /// <summary>
        /// Rows found on one side only take that side's legend colour.
        /// </summary>
        protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
        {
            base.OnCellFormatting(e);
            if (e.RowIndex >= 0 && e.RowIndex < rows.Count && !rows[e.RowIndex].IsComparison())
            {
                e.CellStyle.BackColor = rows[e.RowIndex].IsLeftSide() ? CacheManager.Settings.FirstColor.color : CacheManager.Settings.SecondColor.color;
            }
        }

        /// <summary>
        /// Opens the entry of the double-clicked row; for a name found on both sides, the side of
        /// the clicked column.
        /// </summary>
        protected override void OnCellDoubleClick(DataGridViewCellEventArgs e)
        {
            base.OnCellDoubleClick(e);
            if (e.RowIndex >= 0 && e.RowIndex < rows.Count)
            {
                EntryBase entry = rows[e.RowIndex];
                if (entry.IsComparison())
                {
                    entry = colSecond.Contains(e.ColumnIndex) ? (EntryBase)((ComparisonEntry)entry).Right : ((ComparisonEntry)entry).Left;
                }
                entryOpened?.Invoke(this, new EntryEventArgs(entry));
            }
        }
    }
}
