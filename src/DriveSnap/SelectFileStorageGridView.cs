/*
 * Shows locations, their snapshot groups and snapshots as a flattened tree in a virtual-mode grid,
 * with a checkbox column and an expander column. itemDataList holds the rows in display order.
 * idDict maps each row's wrapped node to a RowState holding its row index, expanded flag and
 * checked flag; every cell value and tooltip is pulled on demand from these two. ConfigureGrid
 * sets up the columns, and SetVolumes then loads data and resets all row state. Sorting rebuilds
 * itemDataList from the stored locations but keeps idDict, only renumbering row indices. UpdateUI
 * hides every row that has a collapsed ancestor. Checking a row also checks its ancestors and
 * descendants, while unchecking clears only descendants.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using a;
using App.Archiving;
using App.Filtering;
using Core;
using DriveSnap.Providers;

namespace DriveSnap
{
    public partial class SelectFileStorageGridView : BetterGridView
    {
        /// <summary>
        /// The values 0 to 6 match the order of the seven images added in InitializeComponent and
        /// are cast to int to index imgList.Images. Which node type gets which image is decided in
        /// OnCellValueNeeded.
        /// </summary>
        public enum ImageListIndex
        {
            NoImage = 0,
            FixedDrive,
            RemovableDrive,
            NetworkDrive,
            RemovableDisk,
            Folder,
            Snapshot
        }

        ////////////////////////////////////////////////////////////////////////////////
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectFileStorageGridView"/> class.
        /// </summary>
        public SelectFileStorageGridView()
        {
            InitializeComponent();
        }

        #endregion

        ////////////////////////////////////////////////////////////////////////////////
        #region Methods

        private int FilenameColumnIndex
        {
            get { return columnIndexFilename; }
        }

        /// <summary>
        /// Must run before data is loaded, because every column index is -1 until assigned here. In
        /// virtual mode the cells store nothing, and all values come from OnCellValueNeeded.
        /// </summary>
        internal void ConfigureGrid()
        {
            this.BackgroundColor = SystemColors.Control;
            this.DefaultCellStyle.BackColor = this.BackgroundColor;
            this.HorizontalScrollBar.Visible = false;
            RowTemplate.Height = 20;
            this.DoubleBuffered = true;

            this.VirtualMode = true;

            // Clear, just in case
            Rows.Clear();

            this.Columns.Clear();
            columnIndexToggle = AddColumn(
                UiText.heh(),
                30,
                UiText.hei(),
                true);

            columnIndexExpander = AddColumn(UiText.epi());

            // Image column
            columnIndexImage = AddColumn(
                String.Empty,
                24,
                DataGridViewImageCellLayout.Zoom);

            AddToolTip(columnIndexImage, false);
            this.Columns[columnIndexImage].Resizable = DataGridViewTriState.False; // Prevent users from resizing the column

            // Filename column
            columnIndexFilename = AddColumn(
                UiText.hej(),
                200,
                UiText.hek());

            // These helpers add the count and size columns and write their indices back through
            // ref.
            GridColumnExtensions.AddFirstNarrowColumn(this, ref columnIndexNumFiles);
            GridColumnExtensions.AddSecondNarrowColumn(this, ref columnIndexNumFolders);
            GridColumnExtensions.AddThirdNarrowColumn(this, ref columnIndexTotalSize);

            AutoSizeNameColumn();
        }

        /// <summary>
        /// Returns null when there is no current row or its index lies outside itemDataList.
        /// </summary>
        internal StorageNode GetCurrentEntry()
        {
            StorageNode id = null;

            if (this.CurrentRow != null &&
                this.CurrentRow.Index >= 0 &&
                this.CurrentRow.Index < itemDataList.Count)
                id = itemDataList[this.CurrentRow.Index];

            return id;
        }

        /// <summary>
        /// Rows are added by count in FillGridView and then indexed straight into itemDataList, so
        /// this checks both the grid bounds and the list bounds.
        /// </summary>
        private bool IsValidItemDataAtIndex(int rowIndex, int columnIndex)
        {
            return (rowIndex < this.Rows.Count) &&
                (rowIndex >= 0) &&
                (columnIndex < this.Columns.Count) &&
                (columnIndex >= 0) &&
                (this.itemDataList != null) &&
                (rowIndex < this.itemDataList.Count);
        }

        internal void RedrawGrid()
        {
            this.Invalidate();
        }

        #region Events/Handlers

        protected override void OnCellValueNeeded(DataGridViewCellValueEventArgs e)
        {
            if (!IsValidItemDataAtIndex(e.RowIndex, e.ColumnIndex))
                return;

            DataGridViewCell cell = this.Rows[e.RowIndex].Cells[e.ColumnIndex];
            StorageNode id = itemDataList[e.RowIndex];

            // Indentation level
            int indentLevel = id.GetIndent();
            string indentString = string.Empty;
            while (indentLevel-- > 0)
                indentString += UiText.fju();

            if (id.GetIndent() > 0)
            {
                if (id.GetNode() is Snapshot)       // If this is a snapshot...
                    indentString += UiText.hel();
                else                            // Else...
                    indentString += UiText.hem();
            }

            // The checkbox state lives in RowState.Selected, not in the cell.
            if (e.ColumnIndex == columnIndexToggle)
                e.Value = IsItemSelected(id);
            else if (e.ColumnIndex == columnIndexExpander)
            {
                // Rows without children show a blank expander. Otherwise one of two strings is
                // shown, chosen by the row's Expanded flag.
                if (id.GetChildrenCount() <= 0)
                    e.Value = String.Empty;
                else
                {
                    bool collapsed = !IsItemExpanded(id);
                    e.Value = collapsed ? UiText.fbh() : UiText.epk();
                }
            }
            else if (e.ColumnIndex == columnIndexImage)
            {
                RemovableVolume volume;
                // For RemovableVolume, the Removable flag picks between two images; the other
                // location types each map to one fixed image below.
                if ((volume = id.GetNode() as RemovableVolume) != null)
                {
                    int iconImageIndex = volume.Removable ?
                        (int)ImageListIndex.RemovableDrive :
                        (int)ImageListIndex.FixedDrive;
                    e.Value = imgList.Images[iconImageIndex];
                }
                else if (id.GetNode() is FixedVolume)
                {
                    e.Value = imgList.Images[(int)ImageListIndex.RemovableDisk];
                }
                else if (id.GetNode() is FolderLocation)
                {
                    e.Value = imgList.Images[(int)ImageListIndex.NetworkDrive];
                }
                else if (id.GetNode() is SnapGroup)
                {
                    e.Value = imgList.Images[(int)ImageListIndex.Folder];
                }
                else if (id.GetNode() is Snapshot)
                {
                    e.Value = imgList.Images[(int)ImageListIndex.Snapshot];
                }
                else
                    e.Value = imgList.Images[(int)ImageListIndex.NoImage];

            }
            else if (e.ColumnIndex == columnIndexFilename)
                e.Value = indentString + id.GetName();
            else if (e.ColumnIndex == columnIndexNumFiles)
                e.Value = id.GetFileCount();
            else if (e.ColumnIndex == columnIndexNumFolders)
                e.Value = id.GetFolderCount();
            else if (e.ColumnIndex == columnIndexTotalSize)
                e.Value = id.GetSize();
        }

        protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
        {
            // Rows with a null value skip all custom formatting. Out-of-range indices return
            // before base.OnCellFormatting is called.
            if (e.Value != null)
            {
                if (!IsValidItemDataAtIndex(e.RowIndex, e.ColumnIndex))
                    return;

                StorageNode id = itemDataList[e.RowIndex];
                DataGridViewCell cell = this.Rows[e.RowIndex].Cells[e.ColumnIndex];

                // Change the color of the cell text but only if cell isn't the expander
                if (e.ColumnIndex != columnIndexExpander)
                    cell.Style.ForeColor = textColor;

                // Convert negative values to empty string
                if (e.ColumnIndex == columnIndexNumFiles ||
                    e.ColumnIndex == columnIndexNumFolders)
                {
                    // Counts are ints; a negative count such as -1 shows blank, while 0 still
                    // shows as 0.
                    if (e.Value is int)
                    {
                        int val = (int)e.Value;
                        if (val < 0)
                        {
                            e.Value = String.Empty;
                            e.FormattingApplied = true;
                        }
                    }
                }
                else if (e.ColumnIndex == columnIndexTotalSize)
                {
                    // Sizes go through FileUtil.FormatByteSize with one decimal place. A negative size, or a
                    // value that is not a long, shows as blank.
                    if (e.Value is long && (long)e.Value >= 0)
                        e.Value = FileUtil.FormatByteSize((double)(long)e.Value, 1);
                    else
                        e.Value = String.Empty;
                    e.FormattingApplied = true;
                }
            }

            base.OnCellFormatting(e);
        }

        /// <summary>
        /// Returns the checked rows in current display order, taking each row's state from idDict.
        /// </summary>
        internal List<StorageNode> GetCheckedItemData()
        {
            List<StorageNode> checkedItems = new List<StorageNode>();

            foreach (StorageNode id in itemDataList)
            {
                if (idDict[id.GetNode()].Selected)
                    checkedItems.Add(id);
            }
            return checkedItems;
        }

        protected override void OnCellToolTipTextNeeded(DataGridViewCellToolTipTextNeededEventArgs e)
        {
            if (!IsValidItemDataAtIndex(e.RowIndex, e.ColumnIndex))
                return;

            StorageNode id = itemDataList[e.RowIndex];
            DataGridViewCell cell = this.Rows[e.RowIndex].Cells[e.ColumnIndex];

            // The tooltip states the child count, using one noun for locations and another for
            // groups; other node types with children get no text assigned.
            if (e.ColumnIndex == columnIndexExpander)
            {
                int childrenCount = id.GetChildrenCount();
                if (childrenCount > 0)
                {
                    if (id.GetNode() is LocationBase)
                        e.ToolTipText = UiText.hen() + TextFormatter.FormatCount(UiText.fuu(), childrenCount) + UiText.ezp();
                    else if (id.GetNode() is SnapGroup)
                        e.ToolTipText = UiText.hen() + TextFormatter.FormatCount(UiText.fzy(), childrenCount) + UiText.ezp();
                }
                else
                    e.ToolTipText = String.Empty;
            }
            else if (e.ColumnIndex == columnIndexImage)
            {
                // Uses the fallback string when the node has no tooltip. A location reporting
                // IsAvailable false gets a suffix appended.
                e.ToolTipText = id.GetToolTipText() ?? UiText.epi();

                LocationBase location = id.GetNode() as LocationBase;
                if (location != null && !location.IsAvailable)
                    e.ToolTipText += UiText.heo();
            }
            else if (e.ColumnIndex == columnIndexFilename)
            {
                Snapshot snapshot;
                if ((snapshot = id.GetNode() as Snapshot) != null)
                {
                    e.ToolTipText = DateFormatter.ToFriendlyString(snapshot.Timestamp);
                }
            }
        }

        /// <summary>
        /// Space on the expander column expands or collapses the row and all its descendants,
        /// unlike a click, which toggles only the row itself. The UI is refreshed even when the row
        /// has no children.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            if (e.KeyCode == Keys.Space &&
                this.CurrentCell != null &&
                IsValidItemDataAtIndex(this.CurrentCell.RowIndex, this.CurrentCell.ColumnIndex))
            {
                StorageNode id = this.GetCurrentEntry();

                if (id != null && this.CurrentCell.ColumnIndex == columnIndexExpander)
                {
                    if (id.GetChildrenCount() > 0)
                        SetExpandedRecursive(id, !IsItemExpanded(id));
                    UpdateUI(true);
                }
            }
        }

        protected override void OnCellContentClick(DataGridViewCellEventArgs e)
        {
            base.OnCellContentClick(e);

            int rowIndex = e.RowIndex;

            // A row index of -1 is the header row, which has no item.
            if (rowIndex >= 0)
            {
                StorageNode id = itemDataList[rowIndex];

                if (e.ColumnIndex == columnIndexExpander)
                    ToggleExpanded(id);
                else if (e.ColumnIndex == columnIndexToggle)
                    ToggleSelected(id);
            }
        }

        protected override void OnCellContentDoubleClick(DataGridViewCellEventArgs e)
        {
            // On the checkbox column the base handler is skipped, so CellContentDoubleClick is not
            // raised there while a current entry exists.
            if ((this.GetCurrentEntry() != null) &&
                (this.CurrentCell != null) &&
                this.CurrentCell.ColumnIndex == columnIndexToggle)
            {
                return;
            }

            base.OnCellContentDoubleClick(e);
        }

        protected override void OnCellValueChanged(DataGridViewCellEventArgs e)
        {
            base.OnCellValueChanged(e);

            if (!IsValidItemDataAtIndex(e.RowIndex, e.ColumnIndex))
                return;
        }

        protected override void OnColumnHeaderMouseClick(DataGridViewCellMouseEventArgs e)
        {
            base.OnColumnHeaderMouseClick(e);

            // The current row's node and column are remembered before sorting, so the same node
            // can be reselected at its new position afterwards.
            StorageNode selectedItemData = null;
            int currentColumnIndex = -1;
            if (this.CurrentRow != null &&
                this.CurrentRow.Index >= 0 &&
                this.CurrentRow.Index < itemDataList.Count)
            {
                selectedItemData = itemDataList[this.CurrentRow.Index];
                currentColumnIndex = this.CurrentCell.ColumnIndex;
            }

            // Get the new sort direction
            bool desc = !ReverseColumnSortParams(e.ColumnIndex);

            // Call specific sort function
            if (e.ColumnIndex == columnIndexToggle) // Selection state
                SortItemDataList(pi => IsItemSelected(pi), desc);
            else if (e.ColumnIndex == columnIndexImage) // Location, then name
                SortItemDataList(pi => pi.GetPath() + UiText.fgo() + pi.GetName(), desc);
            else if (e.ColumnIndex == columnIndexFilename)
                SortItemDataList(pi => pi.GetName(), desc);
            else if (e.ColumnIndex == columnIndexNumFiles)
                SortItemDataList(pi => pi.GetFileCount(), desc);
            else if (e.ColumnIndex == columnIndexNumFolders)
                SortItemDataList(pi => pi.GetFolderCount(), desc);
            else if (e.ColumnIndex == columnIndexTotalSize)
                SortItemDataList(pi => pi.GetSize(), desc);
            else
                return;

            // resetState is false here, so expanded and checked flags survive the sort and only
            // row indices are renumbered.
            FillGridView(itemDataList, false, false, false);

            // Find the selected row again
            if (selectedItemData != null && idDict.ContainsKey(selectedItemData.GetNode()))
            {
                int rowToSelect = idDict[selectedItemData.GetNode()].RowIndex;
                doingManualSetValue = true;
                this.SetSelectedRow(rowToSelect,
                    currentColumnIndex);
                doingManualSetValue = false;
            }

            this.UpdateUI(true);
        }

        private void SortItemDataList<T>(Func<StorageNode, T> keySelector, bool desc)
        {
            // Sorting always starts from locations, the location list passed to SetVolumes,
            // and not from the list currently on screen.
            this.itemDataList = StorageNode.SortWithSubdirectories<T>(this.locations, keySelector, desc);
        }

        #endregion

        #region Stuff called by the owning form

        internal void BeginRebuild()
        {
            doingManualSetValue = true;
        }

        ////////////////////////////////////////////////////////////////////////////////
        internal void SetVolumes(List<LocationBase> locationList, bool selectFirstRow = true)
        {
            // The locations are kept so later sorts can rebuild from them. The initial order is
            // path joined to name, ascending, and the full reset makes every row expanded and
            // checked again.
            this.locations = locationList;
            this.SuspendDrawing();

            // The scroll position is read before FillGridView clears the rows. It is restored only
            // when the first row is not being selected; an exception from the restore is ignored
            // and leaves the default position.
            int firstDisplayedScrollingRowIndex = this.FirstDisplayedScrollingRowIndex;

            FillGridView(
                StorageNode.SortWithSubdirectories<string>(locations, pi => pi.GetPath() + UiText.fgo() + pi.GetName(), false),
                selectFirstRow,
                true,
                true);

            if (!selectFirstRow)
            {
                if (firstDisplayedScrollingRowIndex >= 0 && firstDisplayedScrollingRowIndex < this.RowCount)
                {
                    try
                    {
                        this.FirstDisplayedScrollingRowIndex = firstDisplayedScrollingRowIndex;
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            this.ResumeDrawing(true);
        }

        /// <summary>
        /// Steps run in this order: clear rows, optionally replace the list and reset the sort
        /// state, rebuild or renumber idDict, add rows by count, then size and select. Without a
        /// reset, UpdateUI is left to the caller, as the header click does.
        /// </summary>
        private void FillGridView(List<StorageNode> entryList, bool selectFirstRow = true, bool autoSizeNameColumn = true, bool resetState = false)
        {
            this.SuspendDrawing();

            doingManualSetValue = true;
            this.Rows.Clear();

            // Only a full reset replaces itemDataList; a sort has already assigned it in
            // SortItemDataList before this call.
            if (resetState)
            {
                // Even though the list has become sorted, the column
                // sort state needs to be reset to unsorted
                this.itemDataList = entryList;
                this.SetColumnSortParams(-1, true);
            }

            // UpdateRowIndices requires every node in itemDataList to already have an entry in
            // idDict, because the Dictionary indexer throws for a missing key.
            if (resetState)
                RebuildRowStates();
            else
                UpdateRowIndices();

            this.AddRows(itemDataList.Count);

            if (autoSizeNameColumn)
                AutoSizeNameColumn();

            doingManualSetValue = false;

            if (selectFirstRow && this.Rows.Count > 0)
            {
                this.SetSelectedRow(0, -1);
            }
            if (resetState)
                UpdateUI(false);
            this.ResumeDrawing(false);
        }

        private void UpdateRowIndices()
        {
            for (int i = 0; i < this.itemDataList.Count; i++)
            {
                idDict[this.itemDataList[i].GetNode()].RowIndex = i;
            }
        }

        private void RebuildRowStates()
        {
            // Dictionary.Add throws on a duplicate key, so each node may appear only once in
            // itemDataList.
            idDict.Clear();
            for (int i = 0; i < this.itemDataList.Count; i++)
            {
                idDict.Add(this.itemDataList[i].GetNode(), new RowState() { RowIndex = i });
            }
        }

        /// <summary>
        /// A column of -1 means the filename column.
        /// </summary>
        private void SetSelectedRow(int rowIndex, int columnIndex = -1)
        {
            if (columnIndex == -1)
                columnIndex = FilenameColumnIndex;
            base.SelectCell(rowIndex, columnIndex, true);
        }

        /// <summary>
        /// A snapshot yields its group, and a group yields itself. A location yields its only group
        /// when it has exactly one; with zero or two or more groups the result is null.
        /// </summary>
        internal SnapGroup GetCurrentFolder()
        {
            SnapGroup group = null;

            StorageNode id = this.GetCurrentEntry();
            if (id != null)
            {
                Snapshot snapshot;
                if ((snapshot = id.GetNode() as Snapshot) != null)
                    group = snapshot.SnapGroup;
                else
                {
                    SnapGroup tempGroup;
                    if ((tempGroup = id.GetNode() as SnapGroup) != null)
                        group = tempGroup;
                    else
                    {
                        LocationBase location = id.GetNode() as LocationBase;
                        if (location != null && location.SnapGroups.Count == 1)
                            group = location.SnapGroups[0];
                    }
                }
            }

            return group;
        }

        /// <summary>
        /// Returns -1 when the node has no row. A hidden row gets all its ancestors expanded, but
        /// not itself, and visibility is recomputed before the row is selected.
        /// </summary>
        internal int ShowEntry(StorageNode id)
        {
            int rowIndex = IndexOfEntry(id);
            if (rowIndex >= 0)
            {
                if (!this.Rows[rowIndex].Visible)
                {
                    // Expand all parents of the item such that it's visible
                    SetExpandedAncestors(id, true);
                    UpdateUI(true);
                }
                // Select the row
                SetSelectedRow(rowIndex, -1);
            }

            return rowIndex;
        }

        /// <summary>
        /// A new wrapper works here because row lookup is keyed by the wrapped node.
        /// </summary>
        internal int ShowVolume(LocationBase location)
        {
            return this.ShowEntry(new StorageNode(location));
        }

        internal int ShowFolder(SnapGroup folder)
        {
            return this.ShowEntry(new StorageNode(folder));
        }

        internal int ShowSnapshot(Snapshot snapshot)
        {
            return this.ShowEntry(new StorageNode(snapshot));
        }

        private int IndexOfEntry(StorageNode id)
        {
            if (id != null && idDict.ContainsKey(id.GetNode()))
                return idDict[id.GetNode()].RowIndex;
            return -1;
        }

        internal void AutoSizeNameColumn()
        {
            RecalculateColSize(columnIndexFilename);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            AutoSizeNameColumn();
        }

        /// <summary>
        /// Every row in itemDataList is handled recursively, so a node can be set more than once;
        /// the final state is the same. After expanding, the current row is scrolled to the top,
        /// and any exception from that is ignored.
        /// </summary>
        internal void SetAllExpanded(bool bExpanded)
        {
            foreach (StorageNode id in itemDataList)
            {
                SetExpandedRecursive(id, bExpanded);
            }
            UpdateUI(true);

            if (bExpanded && this.CurrentRow != null)
            {
                try
                {
                    this.FirstDisplayedScrollingRowIndex = this.CurrentRow.Index;
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// The node must have an entry in idDict, or the indexer throws.
        /// </summary>
        private bool IsItemExpanded(StorageNode id)
        {
            return this.idDict[id.GetNode()].Expanded;
        }

        private void SetExpanded(StorageNode id, bool bExpanded)
        {
            this.idDict[id.GetNode()].Expanded = bExpanded;
            // The expander cell is repainted so its glyph follows the new flag.
            this.InvalidateCell(columnIndexExpander, this.idDict[id.GetNode()].RowIndex);
        }

        private void SetExpandedRecursive(StorageNode id, bool bExpanded)
        {
            SetExpanded(id, bExpanded);
            foreach (StorageNode child in id.GetChildren())
            {
                SetExpandedRecursive(child, bExpanded);
            }
        }

        private void SetExpandedAncestors(StorageNode topId, bool bExpanded)
        {
            // Toggle all up the ladder
            for (StorageNode id = topId.GetParent(); id != null; id = id.GetParent())
            {
                SetExpanded(id, bExpanded);
            }
        }

        private void ToggleExpanded(StorageNode id)
        {
            SetExpanded(id, !IsItemExpanded(id));
            UpdateUI(true);
        }

        /// <summary>
        /// Each row's parent chain is walked, and the row is hidden if any ancestor is collapsed.
        /// Example: collapsing a group hides its snapshots, but the group row itself stays visible.
        /// The cost is rows times tree depth.
        /// </summary>
        private void UpdateUI(bool bInvalidate = true)
        {
            int selectedRow = (this.CurrentCell != null) ? this.CurrentCell.RowIndex : -1;
            int selectedCol = (this.CurrentCell != null) ? this.CurrentCell.ColumnIndex : -1;

            // Show or hide
            foreach (DataGridViewRow row in this.Rows)
            {
                StorageNode id = itemDataList[row.Index];

                // Item visibility
                bool bShowItem = true;
                StorageNode parentID = id.GetParent();
                while (parentID != null)
                {
                    if (!this.IsItemExpanded(parentID))
                    {
                        bShowItem = false;
                        break;
                    }
                    parentID = parentID.GetParent();
                }

                this.Rows[row.Index].Visible = bShowItem;
            } // end foreach

            // If the current cell ends up hidden, the code walks up to the nearest visible
            // ancestor and selects it, keeping the same column.
            if (selectedRow >= 0 && !this.Rows[selectedRow].Visible)
            {
                StorageNode id = itemDataList[selectedRow];
                int newSelectedRow = -1;
                while (true)
                {
                    newSelectedRow = IndexOfEntry(id);
                    if (this.Rows[newSelectedRow].Visible)
                        break;

                    id = id.GetParent();
                }

                if (newSelectedRow >= 0 && newSelectedRow != selectedRow)
                    SetSelectedRow(newSelectedRow, selectedCol);
            }

            if (bInvalidate)
                ApplySortParams();

            AutoSizeNameColumn();
        }

        private bool IsItemSelected(StorageNode id)
        {
            return this.idDict[id.GetNode()].Selected;
        }

        private void SetSelected(StorageNode id, bool bSelected)
        {
            this.idDict[id.GetNode()].Selected = bSelected;
            this.InvalidateCell(columnIndexToggle, this.idDict[id.GetNode()].RowIndex);
        }

        private void SetSelectedRecursive(StorageNode id, bool bSelected)
        {
            SetSelected(id, bSelected);
            foreach (StorageNode child in id.GetChildren())
            {
                SetSelectedRecursive(child, bSelected);
            }
        }

        private void SetSelectedAncestors(StorageNode id, bool bSelected)
        {
            for (StorageNode ancestor = id.GetParent(); ancestor != null; ancestor = ancestor.GetParent())
            {
                SetSelected(ancestor, bSelected);
            }
        }

        /// <summary>
        /// Example: checking a snapshot also checks its group, its location and any descendants.
        /// Unchecking a group clears it and its snapshots but leaves its location checked. This is
        /// the only place StateChanged is raised.
        /// </summary>
        private void ToggleSelected(StorageNode id)
        {
            bool bSelected = !IsItemSelected(id);
            if (bSelected) // If the item becomes selected...
            {
                SetSelected(id, bSelected);

                // ...select all it's ascendants
                SetSelectedAncestors(id, true);

                // ...and all it's descendants
                SetSelectedRecursive(id, true);
            }
            else // ...else deselect it and all it's descendants
                SetSelectedRecursive(id, false);
            this.InvalidateColumn(columnIndexToggle);

            RaiseStateChanged();
        }

        /// <summary>
        /// Sets the flags directly and repaints the checkbox column once. StateChanged is not
        /// raised.
        /// </summary>
        internal void SetAllSelected(bool bSelected)
        {
            foreach (StorageNode id in itemDataList)
            {
                this.idDict[id.GetNode()].Selected = bSelected;
            }
            this.InvalidateColumn(columnIndexToggle);
        }

        /// <summary>
        /// Counts the rows in itemDataList whose RowState is checked.
        /// </summary>
        internal int CountSelected()
        {
            return itemDataList.FindAll(id => idDict[id.GetNode()].Selected).Count;
        }

        internal event EventHandler StateChanged;

        private void RaiseStateChanged()
        {
            // Copying the handler to a local before the null check keeps a handler removed in
            // between from being invoked through a null field.
            EventHandler handler = StateChanged;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }
        #endregion

        #endregion

        ////////////////////////////////////////////////////////////////////////////////
        #region Members

        private List<LocationBase> locations = new List<LocationBase>();
        /// <summary>
        /// Row i of the grid shows itemDataList[i].
        /// </summary>
        private List<StorageNode> itemDataList = new List<StorageNode>();
        /// <summary>
        /// Keyed by the wrapped node object, so different StorageNode wrappers around the same node
        /// share one state. The entries survive sorts and are cleared only on a full reset.
        /// </summary>
        private Dictionary<object, RowState> idDict = new Dictionary<object, RowState>();
        private bool doingManualSetValue = false;
        #region Column indices
        private int columnIndexToggle = -1;         // Selection checkbox
        private int columnIndexExpander = -1;   // Used to expand or collapse this row
        private int columnIndexImage = -1;      // Storage type
        private int columnIndexFilename = -1;   // filename
        private int columnIndexNumFiles = -1;   // num of files
        private int columnIndexNumFolders = -1;  // num of folders
        private int columnIndexTotalSize = -1;  // total file size
        #endregion

        /// <summary>
        /// Expanded and Selected default to true, so after a reset every row starts expanded and
        /// checked.
        /// </summary>
        private class RowState
        {
            internal int RowIndex;
            internal bool Expanded = true;
            internal bool Selected = true;
        }

        #endregion
    }
}
