/*
 * Lists snapshots in a virtual-mode grid so the user can choose which ones to include as input.
 * items holds the rows in display order, and every cell value, tooltip and format is looked up
 * from it by row index; includedItems is the chosen subset, compared by reference. RebuildRows
 * fills items from every source's snap groups under locks, keeps earlier includes and notes whose
 * snapshot is still listed, then sorts by drive name. Each change to includedItems made through
 * ToggleIncluded, SetAllIncluded, SetIncludedKeys or RebuildRows raises IncludedChanged, which the
 * owning control listens to.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using a;
using App.Archiving;
using App.Filtering;
using Core;
using DriveSnap.Providers;

namespace DriveSnap
{
    public class SnapDupInputGridView : BetterGridView
    {
        /// <summary>
        /// Row i shows items[i]; SortItems replaces this list whenever the order changes.
        /// </summary>
        private List<SnapItem> items = new List<SnapItem>();
        /// <summary>
        /// Subset of items. ToggleIncluded clears the Note of an item it removes directly, and
        /// SetAllIncluded clears it on every item it leaves out.
        /// </summary>
        private List<SnapItem> includedItems = new List<SnapItem>();
        private ImageList imageList;
        private IContainer components;
        /// <summary>
        /// Column positions returned by AddColumn in BuildColumns; the cell handlers compare
        /// e.ColumnIndex against them.
        /// </summary>
        private int includeColumn;
        private int iconColumn;
        private int driveColumn;
        private int volumeColumn;
        private int subfolderColumn;
        private int dateColumn;
        private int statsColumn;

        internal event EventHandler IncludedChanged;

        public SnapDupInputGridView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Adds seven 16 by 16 bitmaps and names them by key in slots 0 to 6, the same order as
        /// ImageListIndex, which OnCellValueNeeded uses to pick an icon.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(SnapDupInputGridView));
            imageList = new ImageList(components);
            ((ISupportInitialize)this).BeginInit();
            SuspendLayout();
            for (int i = 0; i < 7; i++) imageList.Images.Add(new Bitmap(16, 16));
            imageList.TransparentColor = Color.Transparent;
            imageList.Images.SetKeyName(0, UiText.hea());
            imageList.Images.SetKeyName(1, UiText.heb());
            imageList.Images.SetKeyName(2, UiText.hec());
            imageList.Images.SetKeyName(3, UiText.hed());
            imageList.Images.SetKeyName(4, UiText.hee());
            imageList.Images.SetKeyName(5, UiText.hef());
            imageList.Images.SetKeyName(6, UiText.heg());
            ((ISupportInitialize)this).EndInit();
            ResumeLayout(false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private int GetDefaultSortColumn()
        {
            return driveColumn;
        }

        /// <summary>
        /// Clears rows and columns and turns on virtual mode, so cell contents come from
        /// OnCellValueNeeded. The column index fields are assigned only here.
        /// </summary>
        internal void BuildColumns()
        {
            BackgroundColor = SystemColors.Control;
            DefaultCellStyle.BackColor = BackgroundColor;
            HorizontalScrollBar.Visible = false;
            RowTemplate.Height = 20;
            DoubleBuffered = true;
            VirtualMode = true;
            Rows.Clear();
            Columns.Clear();
            includeColumn = AddColumn(UiText.heh(), 30, UiText.hho(), true);
            iconColumn = AddColumn(string.Empty, 24, DataGridViewImageCellLayout.Zoom);
            AddToolTip(iconColumn, false);
            Columns[iconColumn].Resizable = DataGridViewTriState.False;
            driveColumn = AddColumn(UiText.gsb(), 200, UiText.hhp());
            volumeColumn = AddColumn(UiText.gse(), 200, UiText.hhq());
            subfolderColumn = AddColumn(UiText.hhr(), 200, string.Concat(UiText.hhs(), Environment.NewLine, UiText.hht()));
            dateColumn = AddColumn(UiText.gsh(), 100, UiText.hhu());
            GridColumnExtensions.AddFirstNarrowColumn(this, ref statsColumn);
            AutoSizeNameColumn();
        }

        /// <summary>
        /// Checks both the grid's row count and items.Count, so a row index is used against items
        /// only when items really holds that row.
        /// </summary>
        private bool IsValidCell(int rowIndex, int columnIndex)
        {
            if (rowIndex >= Rows.Count || rowIndex < 0 || columnIndex >= Columns.Count || columnIndex < 0 || items == null || rowIndex >= items.Count)
            {
                return false;
            }
            return true;
        }

        internal void RedrawGrid()
        {
            Invalidate();
        }

        protected override void OnCellContentClick(DataGridViewCellEventArgs e)
        {
            base.OnCellContentClick(e);
            int rowIndex = e.RowIndex;
            // Header clicks have row index -1 and are ignored; a click on the include column's
            // content toggles that row's item.
            if (rowIndex >= 0)
            {
                SnapItem item = items[rowIndex];
                if (e.ColumnIndex == includeColumn)
                {
                    ToggleIncluded(item);
                }
            }
        }

        protected override void OnCellContentDoubleClick(DataGridViewCellEventArgs e)
        {
            // When the current cell is in the include column and has an item, the double click
            // stops here and never reaches the base handler.
            if (GetCurrentItem() != null && CurrentCell != null && CurrentCell.ColumnIndex == includeColumn)
            {
                return;
            }
            base.OnCellContentDoubleClick(e);
        }

        protected override void OnCellDoubleClick(DataGridViewCellEventArgs e)
        {
            if (!IsValidCell(e.RowIndex, e.ColumnIndex))
            {
                return;
            }
            // Only included items can get a subfolder note; for any other item, a warning beep
            // plays and no dialog opens.
            if (e.ColumnIndex == subfolderColumn)
            {
                SnapItem item = GetCurrentItem();
                if (item == null || !includedItems.Contains(item))
                {
                    CacheManager.PlayWarningBeep(false);
                }
                else
                {
                    SnapSubfolderDialog snapSubfolderDialog = new SnapSubfolderDialog()
                    {
                        SubfolderCatalog = item.Record,
                        SelectedPath = item.Note
                    };
                    if (snapSubfolderDialog.ShowDialog(this) == DialogResult.OK)
                    {
                        // The chosen path becomes the item's Note, which the subfolder column
                        // shows and which forms part of its display key.
                        item.Note = snapSubfolderDialog.SelectedPath;
                        AutoSizeNameColumn();
                    }
                }
            }
            base.OnCellDoubleClick(e);
        }

        protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
        {
            if (e.Value != null)
            {
                if (!IsValidCell(e.RowIndex, e.ColumnIndex))
                {
                    return;
                }
                // Date cells get a friendly string in place of the raw DateTime that
                // OnCellValueNeeded supplies.
                if (e.ColumnIndex == dateColumn)
                {
                    if (e.Value is DateTime)
                    {
                        DateTime dateTime = (DateTime)e.Value;
                        e.Value = DateFormatter.ToFriendlyString(dateTime);
                        e.FormattingApplied = true;
                    }
                }
                else if (e.ColumnIndex == statsColumn && e.Value is int && (int)e.Value < 0)
                {
                    // Negative file counts show as an empty cell instead of a number.
                    e.Value = string.Empty;
                    e.FormattingApplied = true;
                }
            }
            base.OnCellFormatting(e);
        }

        protected override void OnCellToolTipTextNeeded(DataGridViewCellToolTipTextNeededEventArgs e)
        {
            if (!IsValidCell(e.RowIndex, e.ColumnIndex))
            {
                return;
            }
            SnapItem item = items[e.RowIndex];
            // The icon tooltip falls back to a fixed text when the node gives none, and gets a
            // suffix when the location is not available.
            if (e.ColumnIndex == iconColumn)
            {
                e.ToolTipText = new StorageNode(item.GetLocation()).GetToolTipText() ?? UiText.epi();
                if (!item.GetLocation().IsAvailable)
                {
                    e.ToolTipText = string.Concat(e.ToolTipText, UiText.heo());
                }
            }
            else if (e.ColumnIndex == dateColumn)
            {
                e.ToolTipText = DateFormatter.ToFriendlyString(item.Record.Timestamp);
            }
            else if (e.ColumnIndex == subfolderColumn)
            {
                e.ToolTipText = UiText.hhv();
            }
        }

        protected override void OnCellValueChanged(DataGridViewCellEventArgs e)
        {
            base.OnCellValueChanged(e);
        }

        protected override void OnCellValueNeeded(DataGridViewCellValueEventArgs e)
        {
            if (!IsValidCell(e.RowIndex, e.ColumnIndex))
            {
                return;
            }
            SnapItem item = items[e.RowIndex];
            LocationBase location = item.GetLocation();
            SnapGroup group = item.GetSnapGroup();
            Snapshot snapshot = item.Record;
            // The include column gets a bool for its check box cell, true when the item is in
            // includedItems.
            if (e.ColumnIndex == includeColumn)
            {
                e.Value = includedItems.Contains(item);
                return;
            }
            if (e.ColumnIndex == iconColumn)
            {
                RemovableVolume removable;
                // A RemovableVolume uses RemovableDrive or FixedDrive, depending on its Removable
                // flag; a FixedVolume uses RemovableDisk, and a FolderLocation uses NetworkDrive.
                // Any other location gets no value from this branch.
                if ((removable = (location as RemovableVolume)) != null)
                {
                    e.Value = imageList.Images[(removable.Removable ? (int)ImageListIndex.RemovableDrive : (int)ImageListIndex.FixedDrive)];
                    return;
                }
                else if (location is FixedVolume)
                {
                    e.Value = imageList.Images[(int)ImageListIndex.RemovableDisk];
                    return;
                }
                else if (location is FolderLocation)
                {
                    e.Value = imageList.Images[(int)ImageListIndex.NetworkDrive];
                    return;
                }
            }
            if (e.ColumnIndex == driveColumn)
            {
                e.Value = new StorageNode(location).GetName();
                return;
            }
            if (e.ColumnIndex == volumeColumn)
            {
                e.Value = new StorageNode(group).GetName();
                return;
            }
            if (e.ColumnIndex == subfolderColumn)
            {
                e.Value = item.Note;
                return;
            }
            if (e.ColumnIndex == dateColumn)
            {
                // The raw DateTime is set here and turned into text by OnCellFormatting.
                e.Value = snapshot.Timestamp;
                return;
            }
            if (e.ColumnIndex == statsColumn)
            {
                e.Value = snapshot.Stats.FileCount;
            }
        }

        internal List<SnapItem> GetIncludedItems()
        {
            // Returns a copy, so callers can't add to or remove from the grid's own list.
            return new List<SnapItem>(includedItems);
        }

        protected void RaiseIncludedChangedEvent()
        {
            // The handler is copied to a local first, so an unsubscribe between the check and the
            // call can't leave it null.
            var handler = IncludedChanged;
            if(handler != null)
                handler(this, new EventArgs());
        }

        /// <summary>
        /// Replaces the includes with the first item whose display key matches each key. Keys with
        /// no match are skipped, and an item named twice is added once; two snapshots sharing
        /// location, path, timestamp and note both resolve to the first of them.
        /// </summary>
        internal void SetIncludedKeys(List<string> keys)
        {
            includedItems = new List<SnapItem>();
            using (List<string>.Enumerator enumerator = keys.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    string current = enumerator.Current;
                    SnapItem found = items.Find((SnapItem item) => item.GetDisplayKey() == current);
                    if (found != null && !includedItems.Contains(found))
                    {
                        includedItems.Add(found);
                    }
                }
            }
            Invalidate();
            RaiseIncludedChangedEvent();
        }

        /// <summary>
        /// Rebuilds items from the sources. Any new item whose Record is the same object as one
        /// previously included is included again, and it takes over the old item's Note.
        /// </summary>
        internal void RebuildRows(bool latestOnly = true, bool selectFirst = true, bool autoSize = true)
        {
            Rows.Clear();
            List<SnapItem> previous = includedItems;
            includedItems = new List<SnapItem>();
            items = new List<SnapItem>();
            // Locks are taken from the outside in (the source list, the location, its group list,
            // then the group) while each group's snapshots are read.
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
                                    List<Snapshot> snapshots = GetSnapshotsNewestFirst(group);
                                    if (snapshots.Count <= 0)
                                    {
                                        continue;
                                    }
                                    // Snapshots come newest first, so snapshots[0] is the latest.
                                    // With latestOnly, a group of three snapshots gives one row;
                                    // otherwise it gives three.
                                    if (latestOnly)
                                    {
                                        items.Add(new SnapItem()
                                        {
                                            Record = snapshots[0]
                                        });
                                    }
                                    else
                                    {
                                        foreach (Snapshot snapshot in snapshots)
                                        {
                                            items.Add(new SnapItem()
                                            {
                                                Record = snapshot
                                            });
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Rows are added by count only, because their values come from items through
            // OnCellValueNeeded.
            AddRows(items.Count);
            using (List<SnapItem>.Enumerator enumerator = items.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    SnapItem current = enumerator.Current;
                    SnapItem match = previous.Find((SnapItem item) => item.Record == current.Record);
                    if (match != null)
                    {
                        includedItems.Add(current);
                        current.Note = match.Note;
                    }
                }
            }
            // The sort state is reset to the drive column before sorting by drive name, whatever
            // column was sorted before.
            SetColumnSortParams(driveColumn, true);
            SortItems((SnapItem item) => new StorageNode(item.GetLocation()).GetName());
            RaiseIncludedChangedEvent();
            // selectFirst selects row 0 in the default column.
            if (selectFirst && Rows.Count > 0)
            {
                SelectCell(0, -1);
            }
            if (autoSize)
            {
                AutoSizeNameColumn();
            }
        }

        private List<Snapshot> GetSnapshotsNewestFirst(SnapGroup group)
        {
            // Orders by Timestamp descending; snapshots with equal timestamps keep the order
            // GetSnapshots gave, since LINQ ordering is stable.
            return group.GetSnapshots().OrderByDescending((Snapshot snapshot) => snapshot.Timestamp).ToList();
        }

        protected override void OnColumnHeaderMouseClick(DataGridViewCellMouseEventArgs e)
        {
            base.OnColumnHeaderMouseClick(e);
            // Right clicks leave the sort alone; any other click reverses that column's sort
            // params and sorts by the column's key.
            if (e.Button == MouseButtons.Right)
            {
                return;
            }
            ReverseColumnSortParams(e.ColumnIndex);
            if (e.ColumnIndex == iconColumn)
            {
                SortItems((SnapItem item) =>
                {
                    StorageNode formatter = new StorageNode(item.GetLocation());
                    return string.Concat(formatter.GetPath(), UiText.fgo(), formatter.GetName());
                });
                return;
            }
            if (e.ColumnIndex == includeColumn)
            {
                // The key starts with "True" or "False", so an ascending sort puts excluded items
                // first, then orders them by drive name.
                SortItems((SnapItem item) => string.Concat(includedItems.Contains(item).ToString(), UiText.fgo(), (new StorageNode(item.GetLocation())).GetName()));
                return;
            }
            if (e.ColumnIndex == driveColumn)
            {
                SortItems((SnapItem item) => (new StorageNode(item.GetLocation())).GetName());
                return;
            }
            if (e.ColumnIndex == volumeColumn)
            {
                SortItems((SnapItem item) => string.Concat(item.GetSnapGroup().BasePath, UiText.fgo(), (new StorageNode(item.GetLocation())).GetPath()));
                return;
            }
            if (e.ColumnIndex == subfolderColumn)
            {
                SortItems<string>((SnapItem item) => item.Note);
                return;
            }
            if (e.ColumnIndex == dateColumn)
            {
                SortItems<DateTime>((SnapItem item) => item.Record.Timestamp);
                return;
            }
            if (e.ColumnIndex == statsColumn)
            {
                SortItems<int>((SnapItem item) => item.Record.Stats.FileCount);
            }
        }

        /// <summary>
        /// Remembers the current item and column, reorders items by the key in the direction
        /// sortParams gives, then selects the same item at its new row.
        /// </summary>
        private void SortItems<T>(Func<SnapItem, T> keySelector)
        {
            SnapItem current = null;
            int columnIndex = -1;
            if (CurrentRow != null && CurrentRow.Index >= 0)
            {
                current = items[CurrentRow.Index];
                columnIndex = CurrentCell.ColumnIndex;
            }
            // sortParams.IsAscendingSort chooses ascending (true) or descending order.
            items = (sortParams.IsAscendingSort ? items.OrderBy(keySelector).ToList<SnapItem>() : items.OrderByDescending(keySelector).ToList<SnapItem>());
            // The rows show items by index, so every painted row is painted again.
            Invalidate();
            // The item is found again by reference, since its row index moves with the sort.
            if (current != null && items.Contains(current))
            {
                int rowIndex = items.IndexOf(current);
                SelectCell(rowIndex, columnIndex);
            }
        }

        internal SnapItem GetCurrentItem()
        {
            SnapItem item = null;
            if (CurrentRow != null && CurrentRow.Index >= 0 && CurrentRow.Index < items.Count)
            {
                item = items[CurrentRow.Index];
            }
            return item;
        }

        /// <summary>
        /// Including all picks only items whose Record is the newest snapshot of their group, so
        /// with all snapshots listed, a group of three gives one include. Excluding all leaves the
        /// list empty.
        /// </summary>
        internal void SetAllIncluded(bool include)
        {
            includedItems = new List<SnapItem>();
            if (include)
            {
                foreach (SnapItem item in items)
                {
                    List<Snapshot> snapshots = GetSnapshotsNewestFirst(item.GetSnapGroup());
                    if (snapshots.Count <= 0 || item.Record != snapshots[0])
                    {
                        continue;
                    }
                    includedItems.Add(item);
                }
            }
            // Notes stay only on included items; every other item's Note is cleared.
            foreach (SnapItem item in items)
            {
                if (string.IsNullOrEmpty(item.Note) || includedItems.Contains(item))
                {
                    continue;
                }
                item.Note = string.Empty;
            }
            RaiseIncludedChangedEvent();
            InvalidateColumn(includeColumn);
            InvalidateColumn(subfolderColumn);
        }

        internal void ResetState()
        {
        }

        /// <summary>
        /// Counts the distinct snap groups among the rows; UpdateSummary compares this count with
        /// the number included.
        /// </summary>
        internal int GetVolumeCount()
        {
            HashSet<SnapGroup> groups = new HashSet<SnapGroup>();
            foreach (SnapItem item in items)
            {
                if (groups.Contains(item.GetSnapGroup()))
                {
                    continue;
                }
                groups.Add(item.GetSnapGroup());
            }
            return groups.Count;
        }

        /// <summary>
        /// A column index of -1 means the default column, which is the drive column.
        /// </summary>
        private void SelectCell(int rowIndex, int columnIndex = -1)
        {
            if (columnIndex == -1)
            {
                columnIndex = GetDefaultSortColumn();
            }
            base.SelectCell(rowIndex, columnIndex, true);
        }

        internal void AutoSizeNameColumn()
        {
            RecalculateColSize(driveColumn);
        }

        /// <summary>
        /// Removing clears the item's Note and repaints the whole grid, because the subfolder cell
        /// changes too. Adding first drops any included item from the same snap group, so clicking
        /// leaves one snapshot of that group included.
        /// </summary>
        private void ToggleIncluded(SnapItem item)
        {
            if (includedItems.Contains(item))
            {
                includedItems.Remove(item);
                item.Note = string.Empty;
                Invalidate();
            }
            else
            {
                foreach (SnapItem other in new List<SnapItem>(includedItems))
                {
                    if (other.GetSnapGroup() != item.GetSnapGroup())
                    {
                        continue;
                    }
                    includedItems.Remove(other);
                }
                includedItems.Add(item);
            }
            InvalidateColumn(includeColumn);
            RaiseIncludedChangedEvent();
        }

        internal int GetIncludedTotal()
        {
            return includedItems.Count;
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Refits the drive column to the new width.
            AutoSizeNameColumn();
        }

        /// <summary>
        /// Values 0 to 6 line up with the keys given to the image list in InitializeComponent.
        /// </summary>
        public enum ImageListIndex
        {
            NoImage,
            FixedDrive,
            RemovableDrive,
            NetworkDrive,
            RemovableDisk,
            Folder,
            Snapshot
        }
    }
}
