/*
 * Shows the matches of a FileSearch as rows in a virtual-mode grid. SetResults stores the search
 * and calls RefreshRows, which adds one empty row per match and maps each node to its row index;
 * the grid then asks for cell values, formatting and tooltips, and each is read from Matches by
 * row index. Nearly every member locks on the fileSearch object, so the match list is read, sorted
 * and replaced under one lock. A header click re-sorts the list, rebuilds the rows and selects the
 * same file again, and selection changes and double-clicks raise FileSelected and FileOpened.
 * ConfigureColumns must run first, since every column index starts at 0.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using App.Archiving;
using Core;
using a;


namespace DriveSnap
{
    public partial class SnapFilesSearchGridView : BetterGridView
    {
        /// <summary>
        /// Null until SetResults. It is also the lock object, so members that lock it without a
        /// null check need SetResults to have run.
        /// </summary>
        private FileSearch fileSearch;

        /// <summary>
        /// Maps each match to its row and is rebuilt by RefreshRows. Dictionary.Add throws on a
        /// duplicate key, so Matches must not hold the same node twice.
        /// </summary>
        private Dictionary<FileSystemNode, int> rowIndexes = new Dictionary<FileSystemNode, int>();

        /// <summary>
        /// These indexes are assigned through ref by the column helpers in ConfigureColumns. Before
        /// that, all of them are 0 and every comparison matches the first branch.
        /// </summary>
        private int COL_FILE_NAME = 0;
        private int COL_FILE_TYPE = 0;
        private int COL_FILE_SIZE = 0;
        private int COL_FILE_LAST_WRITE_TIME = 0;
        private int COL_FILE_CREATION_TIME = 0;
        private int COL_FILE_LAST_ACCESS_TIME = 0;
        private int COL_FILE_FULL_PATH = 0;
        /// <summary>
        /// Gates the creation and last-access columns together with the matching flags in
        /// isShownFileColumns; both must be set for a column to show.
        /// </summary>
        private bool showExtraDates = false;
        private FileColumns isShownFileColumns = FileColumns.All;

        /// <summary>
        /// Reads fileSearch.matches on every access, so it sees the new list after ThenSortList
        /// replaces it.
        /// </summary>
        private List<FileSystemNode> Matches => fileSearch.matches;

        private int NameColumnIndex => COL_FILE_NAME;

        /// <summary>
        /// Returns null when there is no current row or when its index lies outside Matches.
        /// </summary>
        internal FileSystemNode GetCurrentFile()
        {
            lock (fileSearch)
            {
                FileSystemNode currentFile = null;
                if (CurrentRow != null && CurrentRow.Index >= 0 && CurrentRow.Index < Matches.Count)
                {
                    currentFile = Matches[CurrentRow.Index];
                }
                return currentFile;
            }
        }

        /// <summary>
        /// Does nothing for null or for a file not in the current results.
        /// </summary>
        internal void SelectFile(FileSystemNode file)
        {
            lock (fileSearch)
            {
                if (file != null && rowIndexes.ContainsKey(file))
                {
                    SelectRow(rowIndexes[file], -1);
                }
            }
        }

        /// <summary>
        /// Returns an empty string when no row is current. The nested lock in GetCurrentFile is
        /// taken again by the same thread, which Monitor allows.
        /// </summary>
        internal string GetCurrentFilePath()
        {
            lock (fileSearch)
            {
                FileSystemNode currentFile = GetCurrentFile();
                return currentFile != null ? currentFile.GetFolderFullPath() : string.Empty;
            }
        }

        internal string GetCurrentFileName()
        {
            lock (fileSearch)
            {
                FileSystemNode currentFile = GetCurrentFile();
                return currentFile != null ? currentFile.RelativePath() : string.Empty;
            }
        }

        /// <summary>
        /// Gives an empty string unless WaitUntilAvailable reports the group's location as
        /// reachable. With no current file, the name is empty and Path.Combine returns the group's
        /// full path unchanged.
        /// </summary>
        internal string GetCurrentFileLocation()
        {
            lock (fileSearch)
            {
                string location = string.Empty;
                Snapshot snapshot = fileSearch.SearchDrive;
                LocationBase snapLocation = snapshot.SnapGroup.Location;
                SnapGroup snapGroup = snapshot.SnapGroup;
                if (snapLocation.WaitUntilAvailable(false, false))
                {
                    location = Path.Combine(snapGroup.FullPath(), GetCurrentFileName());
                }
                return location;
            }
        }

        /// <summary>
        /// Clears and rebuilds all columns so that a second call does not add duplicates. The add
        /// order sets the indexes: icon, name, size, the three dates and the full path. VirtualMode
        /// makes every cell value come from OnCellValueNeeded.
        /// </summary>
        internal void ConfigureColumns()
        {
            BackgroundColor = System.Drawing.SystemColors.Control;
            DefaultCellStyle.BackColor = BackgroundColor;
            HorizontalScrollBar.Visible = false;
            RowTemplate.Height = 20;
            DoubleBuffered = true;
            VirtualMode = true;
            Rows.Clear();
            Columns.Clear();
            GridColumnExtensions.AddIconColumn(this, ref COL_FILE_TYPE);
            GridColumnExtensions.AddSeventhDataColumn(this, ref COL_FILE_NAME);
            Columns[COL_FILE_NAME].MinimumWidth = 100;
            GridColumnExtensions.AddFirstDataColumn(this, ref COL_FILE_SIZE);
            GridColumnExtensions.AddSecondDataColumn(this, ref COL_FILE_LAST_WRITE_TIME);
            GridColumnExtensions.AddThirdDataColumn(this, ref COL_FILE_CREATION_TIME);
            GridColumnExtensions.AddFourthDataColumn(this, ref COL_FILE_LAST_ACCESS_TIME);
            GridColumnExtensions.AddSixthDataColumn(this, ref COL_FILE_FULL_PATH);
            // AutoFitColumnWidths never makes the full-path column narrower than this floor.
            Columns[COL_FILE_FULL_PATH].MinimumWidth = 100;
            EnableColumnSorting(COL_FILE_NAME);
            EnableColumnSorting(COL_FILE_FULL_PATH);  
            ShowSortGlyphs(true);
            AutoFitColumnWidths();
        }

        /// <summary>
        /// Ignores keys until results exist, and passes them to the base class under the lock, so
        /// navigation sees a list that is not being replaced.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (fileSearch == null) return;
            lock (fileSearch)
            {
                base.OnKeyPress(e);
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (fileSearch == null) return;
            lock (fileSearch)
            {
                base.OnKeyDown(e);
            }
        }

        /// <summary>
        /// Checks the grid bounds and the Matches bounds separately, because the row count and the
        /// list can differ while the rows are rebuilt.
        /// </summary>
        private bool IsValidIndex(int rowIndex, int columnIndex)
        {
            lock (fileSearch)
            {
                return rowIndex < Rows.Count && rowIndex >= 0 && columnIndex < Columns.Count && columnIndex >= 0 && Matches != null && rowIndex < Matches.Count;
            }
        }

        /// <summary>
        /// Supplies raw values: size as a long and dates as DateTime. OnCellFormatting turns them
        /// into text, and its casts depend on these types.
        /// </summary>
        protected override void OnCellValueNeeded(DataGridViewCellValueEventArgs e)
        {
            if (fileSearch == null) return;
            lock (fileSearch)
            {
                if (!IsValidIndex(e.RowIndex, e.ColumnIndex)) return;
                FileSystemNode fileLine = Matches[e.RowIndex];
                if (e.ColumnIndex == COL_FILE_FULL_PATH)
                {
                    e.Value = fileLine.GetFolderFullPath();
                }
                else if (e.ColumnIndex == COL_FILE_TYPE)
                {
                    e.Value = fileLine.GetIcon();
                }
                else if (e.ColumnIndex == COL_FILE_NAME)
                {
                    e.Value = fileLine.Name;
                }
                else if (e.ColumnIndex == COL_FILE_SIZE)
                {
                    e.Value = fileLine.Length;
                }
                else if (e.ColumnIndex == COL_FILE_LAST_WRITE_TIME)
                {
                    e.Value = fileLine.LastWriteTime;
                }
                else if (e.ColumnIndex == COL_FILE_CREATION_TIME)
                {
                    e.Value = fileLine.CreationTime;
                }
                else if (e.ColumnIndex == COL_FILE_LAST_ACCESS_TIME)
                {
                    e.Value = fileLine.LastAccessTime;
                }
            }
        }

        internal override void ExportRows(StreamWriter writer, int[] excludedColumns = null)
        {
            // The list names the columns left out of the export; the icon column, which has no
            // text, is always among them.
            if (excludedColumns == null)
            {
                excludedColumns = new int[] { COL_FILE_TYPE };
            }
            if (!excludedColumns.Contains(COL_FILE_TYPE))
            {
                // For example, passing only the size index gives { size, type }, so the export
                // leaves out both columns.
                excludedColumns = excludedColumns.Concat(new int[] { COL_FILE_TYPE }).ToArray();
            }
            // The header line comes first, then one line per match in the current sorted order,
            // with the same size and short-date text the cells show.
            ExportColumnHeaders(writer, excludedColumns);

            lock (fileSearch)
            {
                foreach (FileSystemNode fileLine in Matches)
                {
                    StringBuilder line = new StringBuilder(1024);
                    AppendColumnValue(line, COL_FILE_NAME, fileLine.Name, excludedColumns, true);
                    AppendColumnValue(line, COL_FILE_SIZE, FileUtil.FormatSize((double)fileLine.Length, 1), excludedColumns, true);
                    AppendColumnValue(line, COL_FILE_LAST_WRITE_TIME, DateFormatter.Format(fileLine.LastWriteTime), excludedColumns, true);
                    AppendColumnValue(line, COL_FILE_CREATION_TIME, DateFormatter.Format(fileLine.CreationTime), excludedColumns, true);
                    AppendColumnValue(line, COL_FILE_LAST_ACCESS_TIME, DateFormatter.Format(fileLine.LastAccessTime), excludedColumns, true);
                    AppendColumnValue(line, COL_FILE_FULL_PATH, fileLine.GetFolderFullPath(), excludedColumns, false);
                    writer.WriteLine(line.ToString());
                }
            }
        }

        /// <summary>
        /// Tooltips give the full detail that the cells shorten: the exact byte count, the full
        /// date and the type name.
        /// </summary>
        protected override void OnCellToolTipTextNeeded(DataGridViewCellToolTipTextNeededEventArgs e)
        {
            if (fileSearch == null) return;
            lock (fileSearch)
            {
                if (!IsValidIndex(e.RowIndex, e.ColumnIndex)) return;
                FileSystemNode fileLine = Matches[e.RowIndex];
                if (e.ColumnIndex == COL_FILE_FULL_PATH)
                {
                    // Builds a rooted path from the group's base path and the parent folder. Base
                    // "data" and folder "a" give "\data\a" on Windows; an empty base with folder
                    // "a" gives "\a"; both empty give "".
                    string tooltipPath = fileSearch.SearchDrive.SnapGroup.BasePath;
                    if (!string.IsNullOrEmpty(tooltipPath)) tooltipPath = Path.DirectorySeparatorChar + tooltipPath;

                    string folderPath = fileLine.Parent.GetFolderPath();
                    if (!string.IsNullOrEmpty(folderPath)) tooltipPath += Path.DirectorySeparatorChar;

                    e.ToolTipText = tooltipPath + folderPath;
                }
                else if (e.ColumnIndex == COL_FILE_TYPE)
                {
                    e.ToolTipText = fileLine.GetTypeName();
                }
                else if (e.ColumnIndex == COL_FILE_SIZE)
                {
                    e.ToolTipText = fileLine.Length.ToString(UiText.SizeFormat()) + UiText.BytesSuffix();
                }
                else if (e.ColumnIndex == COL_FILE_CREATION_TIME)
                {
                    e.ToolTipText = DateFormatter.FormatFull(fileLine.CreationTime);
                }
                else if (e.ColumnIndex == COL_FILE_LAST_ACCESS_TIME)
                {
                    e.ToolTipText = DateFormatter.FormatFull(fileLine.LastAccessTime);
                }
                else if (e.ColumnIndex == COL_FILE_LAST_WRITE_TIME)
                {
                    e.ToolTipText = DateFormatter.FormatFull(fileLine.LastWriteTime);
                }
            }
            base.OnCellToolTipTextNeeded(e);
        }

        /// <summary>
        /// The base handler runs first. The method then records the current file, sorts Matches for
        /// the clicked column, reverses it if the sort is descending, rebuilds the rows and selects
        /// the same file and column again.
        /// </summary>
        protected override void OnColumnHeaderMouseClick(DataGridViewCellMouseEventArgs e)
        {
            base.OnColumnHeaderMouseClick(e);
            if (fileSearch == null) return;
            lock (fileSearch)
            {
                ReverseColumnSortParams(e.ColumnIndex);
                bool handled = true;
                BusyScope busyScope = WaitCursor(true);
                FileSystemNode currentFile = null;
                int currentColumnIndex = -1;
                // Captures the file before sorting, because its row index changes once the list is
                // reordered.
                if (CurrentRow != null && CurrentRow.Index >= 0 && CurrentRow.Index < Matches.Count)
                {
                    currentFile = Matches[CurrentRow.Index];
                    currentColumnIndex = CurrentCell.ColumnIndex;
                }
                if (e.ColumnIndex == COL_FILE_FULL_PATH)
                {
                    // OrderBy is stable, so the last key sorted on becomes the primary key. Here
                    // the order is by folder path, then by name within a folder; the name column
                    // below does the reverse.
                    ThenSortList(f => f.Name);
                    ThenSortList(f => f.GetFolderFullPath());
                }
                else if (e.ColumnIndex == COL_FILE_TYPE)
                {
                    ThenSortList(f => f.GetExtension());
                }
                else if (e.ColumnIndex == COL_FILE_NAME)
                {
                    ThenSortList(f => f.GetFolderFullPath());
                    ThenSortList(f => f.Name);
                }
                else if (e.ColumnIndex == COL_FILE_SIZE)
                {
                    ThenSortList(f => f.Length);
                }
                else if (e.ColumnIndex == COL_FILE_LAST_WRITE_TIME)
                {
                    ThenSortList(f => f.LastWriteTime);
                }
                else if (e.ColumnIndex == COL_FILE_CREATION_TIME)
                {
                    ThenSortList(f => f.CreationTime);
                }
                else if (e.ColumnIndex == COL_FILE_LAST_ACCESS_TIME)
                {
                    ThenSortList(f => f.LastAccessTime);
                }
                else
                {
                    // Clicks on unknown columns leave the list and rows untouched, but still
                    // reverse the sort parameters above.
                    handled = false;
                }

                if (handled)
                {
                    // Descending order comes from reversing the ascending result in place, so ties
                    // also come out in reversed order.
                    if (!sortParams.IsAscendingSort)
                    {
                        Matches.Reverse();
                    }
                    // RefreshRows rebuilds rowIndexes from the new order, so the lookup below
                    // returns the file's new row index after sorting.
                    RefreshRows(false, false);
                    if (currentFile != null && rowIndexes.ContainsKey(currentFile))
                    {
                        int newCurrentRowIndex = rowIndexes[currentFile];
                        // Restores the column as well as the row, so the cursor stays in the
                        // column it was in.
                        SelectRow(newCurrentRowIndex, currentColumnIndex);
                    }
                }
                busyScope?.End();
            }
        }
        /// <summary>
        /// Replaces the match list with a new, stably sorted list. Each call keeps the order of the
        /// previous call among equal keys.
        /// </summary>
        private void ThenSortList<TKey>(Func<FileSystemNode, TKey> keySelector)
        {
            fileSearch.matches = fileSearch.matches.OrderBy(keySelector).ToList();
        }

        /// <summary>
        /// A date column shows only if both the extra-dates switch and its flag in
        /// isShownFileColumns are on.
        /// </summary>
        internal void ShowExtraDates(bool show)
        {
            showExtraDates = show;
            Columns[COL_FILE_CREATION_TIME].Visible = showExtraDates && isShownFileColumns.HasFlag(FileColumns.FileCreationTime);
            Columns[COL_FILE_LAST_ACCESS_TIME].Visible = showExtraDates && isShownFileColumns.HasFlag(FileColumns.FileLastAccessTime);
            AutoFitColumnWidths();
        }

        internal void Placeholder()
        {
        }

        /// <summary>
        /// Resets the sort to no column, ascending, before showing the new results, then selects
        /// the first row and fits the widths.
        /// </summary>
        internal void SetResults(FileSearch search)
        {
            SetColumnSortParams(-1, true);
            fileSearch = search;
            RefreshRows(true, true);
        }

        /// <summary>
        /// Clears the filter text and all rows, then adds Matches.Count empty virtual rows whose
        /// values are fetched on demand. rowIndexes is rebuilt in list order, so after a sort it
        /// gives each file's new row.
        /// </summary>
        internal void RefreshRows(bool selectFirstRow = true, bool fitColumns = true)
        {
            lock (fileSearch)
            {
                SetFilterText(string.Empty);
                Rows.Clear();
                rowIndexes.Clear();
                AddRows(Matches.Count);
                for (int i = 0; i < Matches.Count; i++)
                {
                    rowIndexes.Add(Matches[i], i);
                }
                if (fitColumns)
                {
                    AutoFitColumnWidths();
                }
                if (selectFirstRow && Rows.Count > 0)
                {
                    SelectRow(0, -1);
                }
            }
        }

        /// <summary>
        /// A columnIndex of -1 selects the name column.
        /// </summary>
        private void SelectRow(int rowIndex, int columnIndex = -1)
        {
            if (columnIndex == -1)
            {
                columnIndex = NameColumnIndex;
            }
            base.SelectCell(rowIndex, columnIndex, true);
        }

        /// <summary>
        /// Raises FileSelected before the base handler and only when the current row maps to a
        /// match.
        /// </summary>
        protected override void OnCurrentCellChanged(EventArgs e)
        {
            FileSystemNode currentFile = GetCurrentFile();
            if (currentFile != null)
            {
                NotifyFileSelected(currentFile);
            }
            base.OnCurrentCellChanged(e);
        }

        /// <summary>
        /// Only stores the mask; AutoFitColumnWidths applies it to column visibility.
        /// </summary>
        internal void SetVisibleColumns(FileColumns columns)
        {
            isShownFileColumns = columns;
            AutoFitColumnWidths();
        }
        /// <summary>
        /// Returns the width the column adds to the fixed total: the measured width when the column
        /// is visible, 0 when it is hidden.
        /// </summary>
        private int SetColumnVisibility(int columnIndex, int minimumWidth, FileColumns columnCategory)
        {
            int minWidth = 0;
            bool isVisible = (isShownFileColumns & columnCategory) != 0;
            if (isVisible)
            {
                minWidth = Columns[columnIndex].Width = minimumWidth;
            }
            Columns[columnIndex].Visible = isVisible;
            return minWidth;
        }

        /// <summary>
        /// Sets the size and date columns to the measured width of their widest text and gives the
        /// full-path column whatever width is left. For example, a grid 800 wide with icon 20, name
        /// 150, size 60, one date 120, no scrollbar and 7 columns gives 800 − 350 − 7 + 4 = 447. A
        /// grid 300 wide gives a negative result, so the 100 floor applies.
        /// </summary>
        private void AutoFitColumnWidths()
        {
            if (Columns.Count > 0)
            {
                int gridWidth = this.ClientRectangle.Width;
                // Skips fitting when the client area has no width yet.
                if (gridWidth > 0)
                {
                    int minTotalWidth = 0;
                    int sampleDecimal = 0;
                    int sampleDate = 0;

                    using (var g = this.CreateGraphics())
                    {
                        sampleDecimal = (int)g.MeasureString(UiText.MaximumSizeSample(), this.Font).Width;
                        // The latest DateTime value serves as a sample of the widest date text;
                        // spaces on both sides add padding.
                        System.DateTime sampleDateTimeValues = new System.DateTime(9999, 12, 31, 23, 59, 59);
                        sampleDate = (int)g.MeasureString(UiText.Space() + DateFormatter.Format(sampleDateTimeValues) + UiText.Space(), this.Font).Width;
                    }

                    minTotalWidth += Columns[COL_FILE_TYPE].Width;
                    minTotalWidth += Columns[COL_FILE_NAME].Width;

                    minTotalWidth += SetColumnVisibility(COL_FILE_SIZE, sampleDecimal, FileColumns.FileSize);
                    minTotalWidth += SetColumnVisibility(COL_FILE_LAST_WRITE_TIME, sampleDate, FileColumns.FileLastWriteTime);

                    // When extra dates are off, their columns are neither measured nor counted,
                    // and ShowExtraDates has already hidden them.
                    if (showExtraDates)
                    {
                        minTotalWidth += SetColumnVisibility(COL_FILE_CREATION_TIME, sampleDate, FileColumns.FileCreationTime);
                        minTotalWidth += SetColumnVisibility(COL_FILE_LAST_ACCESS_TIME, sampleDate, FileColumns.FileLastAccessTime);
                    }

                    var scrollBar = Controls.OfType<VScrollBar>().First();
                    bool isScrolling = scrollBar != null && scrollBar.Visible;
                    // Subtracting Columns.Count allows one pixel per column, hidden ones included.
                    int availableWidth = gridWidth - minTotalWidth - (isScrolling ? SystemInformation.VerticalScrollBarWidth : 0) - Columns.Count + 4;
                    Columns[COL_FILE_FULL_PATH].Width = Math.Max(availableWidth, Columns[COL_FILE_FULL_PATH].MinimumWidth);
                }
            }
        }

        /// <summary>
        /// Refits on every resize so the full-path column keeps filling the width.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            AutoFitColumnWidths();
        }

        /// <summary>
        /// Replaces the raw long size with FileUtil.FormatSize to one decimal, and each date with
        /// the short DateFormatter text. Setting FormattingApplied stops further formatting.
        /// </summary>
        protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
        {
            if (fileSearch == null) return;
            lock (fileSearch)
            {
                if (!IsValidIndex(e.RowIndex, e.ColumnIndex)) return;
                // A null value has nothing to convert and would fail the casts below.
                if (e.Value == null) return;
                if (e.ColumnIndex == COL_FILE_SIZE)
                {
                    e.Value = FileUtil.FormatSize((double)(long)e.Value, 1);
                    e.FormattingApplied = true;
                }
                else if (e.ColumnIndex == COL_FILE_LAST_WRITE_TIME || e.ColumnIndex == COL_FILE_CREATION_TIME || e.ColumnIndex == COL_FILE_LAST_ACCESS_TIME)
                {
                    DateTime dateTimeValue = (DateTime)e.Value;
                    e.Value = DateFormatter.Format(dateTimeValue);
                    e.FormattingApplied = true;
                }
            }
        }

        /// <summary>
        /// Validates the clicked cell, but opens the file of the current row rather than the one at
        /// e.RowIndex.
        /// </summary>
        protected override void OnCellDoubleClick(DataGridViewCellEventArgs e)
        {
            if (fileSearch == null) return;
            if (!IsValidIndex(e.RowIndex, e.ColumnIndex)) return;
            FileSystemNode fileLine = GetCurrentFile();
            if (fileLine != null)
            {
                NotifyFileOpened(fileLine);
            }
        }

        /// <summary>
        /// Private event; other code subscribes and unsubscribes only through the two methods
        /// below.
        /// </summary>
        private event EventHandler<FileEventArgs> FileSelected;

        internal void AddFileSelectedHandler(EventHandler<FileEventArgs> handler)
        {
            FileSelected += handler;
        }

        internal void RemoveFileSelectedHandler(EventHandler<FileEventArgs> handler)
        {
            FileSelected -= handler;
        }

        private void OnFileSelected(FileEventArgs e)
        {
            FileSelected?.Invoke(this, e);
        }

        private void NotifyFileSelected(FileSystemNode fileLine)
        {
            OnFileSelected(new FileEventArgs(fileLine));
        }

        private event EventHandler<FileEventArgs> FileOpened;

        internal void AddFileOpenedHandler(EventHandler<FileEventArgs> handler)
        {
            FileOpened += handler;
        }
        internal void RemoveFileOpenedHandler(EventHandler<FileEventArgs> handler)
        {
            FileOpened -= handler;
        }
        /// <summary>
        /// Internal, so the event can also be raised from outside a double-click.
        /// </summary>
        internal void InvokeFileOpened(FileEventArgs e)
        {
            FileOpened?.Invoke(this, e);
        }

        private void NotifyFileOpened(FileSystemNode fileLine)
        {
            InvokeFileOpened(new FileEventArgs(fileLine));
        }
    }
}
