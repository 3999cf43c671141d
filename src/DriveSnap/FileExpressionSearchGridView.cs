/*
 * Virtual-mode grid listing FileListItem results, each tied to a snapshot, with snapshot,
 * location, size, date and attribute columns. The items live in a SyncList bound through
 * BindEntries or ResetEntries, and the grid itself holds only a row count. It fetches each cell's
 * raw value on demand in OnCellValueNeeded and turns it into text in OnCellFormatting. Every
 * access to the list locks it, and rowIndexes maps each item back to its row after syncing or
 * sorting. Header clicks reorder the list itself and restore the selection, while selecting or
 * double-clicking a row raises EntrySelected or EntryOpened.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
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
	public class FileExpressionSearchGridView : BetterGridView
	{
		private IContainer components;

		/// <summary>
		/// Hold the indexes ConfigureGrid receives as it adds each column; the cell, tooltip, sort
		/// and export handlers compare against these rather than fixed numbers, so ConfigureGrid
		/// must run first.
		/// </summary>
		private int snapshotPathColumn;

		private int snapshotRootColumn;

		private int snapshotDateColumn;

		private int directoryColumn;

		private int iconColumn;

		private int fileNameColumn;

		private int lengthColumn;

		private int lastWriteTimeColumn;

		private int creationTimeColumn;

		private int lastAccessTimeColumn;

		private int attributesColumn;

		/// <summary>
		/// Maps each listed item to its row. It is rebuilt after rows are added or the list is
		/// sorted, and used to find an item's row again. Being keyed by item, lookups depend on
		/// FileListItem's equality.
		/// </summary>
		private Dictionary<FileListItem, int> rowIndexes = new Dictionary<FileListItem, int>();

		/// <summary>
		/// Shared with whoever bound it and locked around every read. It is null until BindEntries
		/// or ResetEntries, and the input handlers return early while it is.
		/// </summary>
		private SyncList<FileListItem> entries;

		/// <summary>
		/// Flags for the optional columns; ApplyColumnWidth hides any column whose flag is clear.
		/// </summary>
		private FileColumns visibleColumns = FileColumns.All;

		internal event EventHandler<FileListItemEventArgs> EntrySelected;

		internal event EventHandler<FileListItemEventArgs> EntryOpened;

		public FileExpressionSearchGridView()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			((ISupportInitialize)this).BeginInit();
			base.SuspendLayout();
			((ISupportInitialize)this).EndInit();
			base.ResumeLayout(false);
		}

		/// <summary>
		/// In virtual mode the row index is the list index. Returns null when there is no current
		/// row or the row lies beyond the list.
		/// </summary>
		internal FileListItem GetCurrentEntry()
		{
			lock (entries)
			{
				if (base.CurrentRow != null && base.CurrentRow.Index >= 0 && base.CurrentRow.Index < entries.Items.Count)
				{
					return entries.Items[base.CurrentRow.Index];
				}
			}
			return null;
		}

		/// <summary>
		/// Items absent from rowIndexes, such as ones added after the last SyncRowCount, are
		/// ignored.
		/// </summary>
		internal void SelectEntry(FileListItem entry)
		{
			if (entry != null && rowIndexes.ContainsKey(entry))
			{
				SelectRow(rowIndexes[entry]);
			}
		}

		/// <summary>
		/// Column used when SelectRow gets no column and when SyncRowCount moves to the last row.
		/// </summary>
		private int GetDefaultColumnIndex()
		{
			return snapshotPathColumn;
		}

		/// <summary>
		/// Clears existing rows and columns first, so a second call rebuilds the layout from
		/// scratch. Switching on VirtualMode makes cell contents come from OnCellValueNeeded.
		/// </summary>
		internal void ConfigureGrid()
		{
			base.BackgroundColor = SystemColors.Control;
			base.CellBorderStyle = DataGridViewCellBorderStyle.None;
			base.DefaultCellStyle.BackColor = base.BackgroundColor;
			base.HorizontalScrollBar.Visible = false;
			base.RowTemplate.Height = 20;
			base.SelectionMode = DataGridViewSelectionMode.CellSelect;
			base.StandardTab = true;
			DoubleBuffered = true;
			base.VirtualMode = true;
			base.Rows.Clear();
			base.Columns.Clear();
			snapshotPathColumn = AddColumn(UiText.gsb(), 100, UiText.hiy());
			// The 60-pixel minimums are the floors AdjustColumnWidths applies with Math.Max.
			base.Columns[snapshotPathColumn].MinimumWidth = 60;
			snapshotRootColumn = AddColumn(UiText.hiz(), 100, UiText.hja());
			base.Columns[snapshotRootColumn].MinimumWidth = 60;
			snapshotDateColumn = AddColumn(UiText.hjb(), 100, UiText.hjc());
			// These GridColumnExtensions helpers store each new column's index through the ref
			// argument.
			GridColumnExtensions.AddSixthDataColumn(this, ref directoryColumn);
			base.Columns[directoryColumn].MinimumWidth = 60;
			GridColumnExtensions.AddIconColumn(this, ref iconColumn);
			GridColumnExtensions.AddSeventhDataColumn(this, ref fileNameColumn);
			base.Columns[fileNameColumn].MinimumWidth = 60;
			GridColumnExtensions.AddFirstDataColumn(this, ref lengthColumn);
			GridColumnExtensions.AddSecondDataColumn(this, ref lastWriteTimeColumn);
			GridColumnExtensions.AddThirdDataColumn(this, ref creationTimeColumn);
			GridColumnExtensions.AddFourthDataColumn(this, ref lastAccessTimeColumn);
			GridColumnExtensions.AddFifthDataColumn(this, ref attributesColumn);
			EnableColumnSorting(snapshotPathColumn);
			EnableColumnSorting(snapshotRootColumn);
			EnableColumnSorting(directoryColumn);
			EnableColumnSorting(fileNameColumn);
			ShowSortGlyphs(true);
			AdjustColumnWidths();
		}

		/// <summary>
		/// Runs the base key handling under the list lock. A current-cell change it triggers then
		/// reads the list through GetCurrentEntry, which re-enters the same lock on this thread.
		/// </summary>
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			if (entries == null)
			{
				return;
			}
			lock (entries)
			{
				base.OnKeyPress(e);
			}
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (entries == null)
			{
				return;
			}
			lock (entries)
			{
				base.OnKeyDown(e);
			}
		}

		/// <summary>
		/// Checks against both the grid's rows and the list, because the two counts can differ
		/// until SyncRowCount runs. With 5 rows and a list shrunk to 3 items, row 4 is rejected.
		/// </summary>
		private bool IsValidCell(int rowIndex, int columnIndex)
		{
			if (entries == null)
			{
				return false;
			}
			lock (entries)
			{
				return rowIndex < base.Rows.Count && rowIndex >= 0 && columnIndex < base.Columns.Count && columnIndex >= 0 && rowIndex < entries.Items.Count;
			}
		}

		/// <summary>
		/// Supplies raw values: a long for the length, DateTime for the dates and FileAttributes
		/// for the attributes. OnCellFormatting turns these into display text.
		/// </summary>
		protected override void OnCellValueNeeded(DataGridViewCellValueEventArgs e)
		{
			if (IsValidCell(e.RowIndex, e.ColumnIndex))
			{
				lock (entries)
				{
					FileListItem item = entries.Items[e.RowIndex];
					if (e.ColumnIndex == snapshotPathColumn)
					{
						e.Value = item.GetSnapshotPath();
					}
					else if (e.ColumnIndex == snapshotRootColumn)
					{
						e.Value = item.GetSnapshotRoot();
					}
					else if (e.ColumnIndex == snapshotDateColumn)
					{
						e.Value = item.Snapshot.Timestamp;
					}
					else if (e.ColumnIndex == directoryColumn)
					{
						e.Value = item.Directory;
					}
					else if (e.ColumnIndex == iconColumn)
					{
						e.Value = item.GetIcon();
					}
					else if (e.ColumnIndex == fileNameColumn)
					{
						e.Value = item.FileName;
					}
					else if (e.ColumnIndex == lengthColumn)
					{
						e.Value = item.Length;
					}
					else if (e.ColumnIndex == lastWriteTimeColumn)
					{
						e.Value = item.LastWriteTime;
					}
					else if (e.ColumnIndex == creationTimeColumn)
					{
						e.Value = item.CreationTime;
					}
					else if (e.ColumnIndex == lastAccessTimeColumn)
					{
						e.Value = item.LastAccessTime;
					}
					else if (e.ColumnIndex == attributesColumn)
					{
						e.Value = item.Attributes;
					}
				}
			}
		}

		/// <summary>
		/// Empties the grid rows and the row map and resets the sort parameters with column -1. The
		/// bound list itself is left untouched.
		/// </summary>
		internal void ClearEntries()
		{
			SetColumnSortParams(-1, true);
			base.Rows.Clear();
			rowIndexes.Clear();
		}

		protected override void OnCellToolTipTextNeeded(DataGridViewCellToolTipTextNeededEventArgs e)
		{
			if (!IsValidCell(e.RowIndex, e.ColumnIndex))
			{
				return;
			}
			lock (entries)
			{
				FileListItem item = entries.Items[e.RowIndex];
				if (e.ColumnIndex == snapshotDateColumn)
				{
					e.ToolTipText = DateFormatter.ToFriendlyString(item.Snapshot.Timestamp);
				}
				else if (e.ColumnIndex == iconColumn)
				{
					e.ToolTipText = item.GetTypeName();
				}
				else if (e.ColumnIndex == lengthColumn)
				{
					// The tooltip shows the exact byte count, while the cell shows the shortened
					// FormatByteSize form.
					e.ToolTipText = item.Length.ToString(UiText.ftd()) + UiText.hil();
				}
				else if (e.ColumnIndex == creationTimeColumn)
				{
					e.ToolTipText = DateFormatter.ToFriendlyString(item.CreationTime);
				}
				else if (e.ColumnIndex == lastAccessTimeColumn)
				{
					e.ToolTipText = DateFormatter.ToFriendlyString(item.LastAccessTime);
				}
				else if (e.ColumnIndex == lastWriteTimeColumn)
				{
					e.ToolTipText = DateFormatter.ToFriendlyString(item.LastWriteTime);
				}
				else if (e.ColumnIndex == attributesColumn)
				{
					e.ToolTipText = FileUtil.AttributeStringExpanded(item.Attributes);
				}
			}
			base.OnCellToolTipTextNeeded(e);
		}

		/// <summary>
		/// Sorting reorders entries.Items itself, so row i keeps showing item i. The selected item
		/// and column are remembered first so the same item can be reselected at its new row.
		/// </summary>
		protected override void OnColumnHeaderMouseClick(DataGridViewCellMouseEventArgs e)
		{
			base.OnColumnHeaderMouseClick(e);
			// Until a list is bound there is nothing to sort, as in the other input handlers.
			if (entries == null)
			{
				return;
			}
			FileListItem selectedItem = null;
			int selectedColumn = -1;
			if (base.CurrentRow != null && base.CurrentRow.Index >= 0 && base.CurrentRow.Index < entries.Items.Count)
			{
				lock (entries)
				{
					selectedItem = entries.Items[base.CurrentRow.Index];
				}
				selectedColumn = base.CurrentCell.ColumnIndex;
			}
			// Flips or sets the sort direction for the clicked column before the list is sorted;
			// sortParams.IsAscendingSort is read afterwards.
			ReverseColumnSortParams(e.ColumnIndex);
			lock (entries)
			{
				if (e.ColumnIndex == snapshotPathColumn)
				{
					SortBy((FileListItem item) => item.GetSnapshotPath());
				}
				else if (e.ColumnIndex == snapshotRootColumn)
				{
					SortBy((FileListItem item) => item.GetSnapshotRoot());
				}
				else if (e.ColumnIndex == snapshotDateColumn)
				{
					SortBy((FileListItem item) => item.Snapshot.Timestamp);
				}
				else if (e.ColumnIndex == directoryColumn)
				{
					SortBy((FileListItem item) => item.Directory);
				}
				else if (e.ColumnIndex == iconColumn)
				{
					// The icon column sorts by file extension.
					SortBy((FileListItem item) => item.GetExtension());
				}
				else if (e.ColumnIndex == fileNameColumn)
				{
					SortBy((FileListItem item) => item.FileName);
				}
				else if (e.ColumnIndex == lengthColumn)
				{
					SortBy((FileListItem item) => item.Length);
				}
				else if (e.ColumnIndex == lastWriteTimeColumn)
				{
					SortBy((FileListItem item) => item.LastWriteTime);
				}
				else if (e.ColumnIndex == creationTimeColumn)
				{
					SortBy((FileListItem item) => item.CreationTime);
				}
				else if (e.ColumnIndex == lastAccessTimeColumn)
				{
					SortBy((FileListItem item) => item.LastAccessTime);
				}
				else if (e.ColumnIndex == attributesColumn)
				{
					// Attributes sort by their string form, so the order follows the text rather
					// than the flag values.
					SortBy((FileListItem item) => FileUtil.AttributeString(item.Attributes));
				}
				else
				{
					return;
				}
			}
			// OrderBy is stable and always ascending, so descending order comes from reversing the
			// result; items with equal keys then appear in the reverse of their ascending order.
			if (!sortParams.IsAscendingSort)
			{
				lock (entries)
				{
					entries.Items.Reverse();
				}
			}
			RebuildRowIndexes();
			if (selectedItem != null && rowIndexes.ContainsKey(selectedItem))
			{
				int rowIndex = rowIndexes[selectedItem];
				SelectRow(rowIndex, selectedColumn);
			}
		}

		/// <summary>
		/// Replaces entries.Items with a new sorted list; it runs inside the caller's lock. Code
		/// still holding the previous Items list keeps seeing the old order.
		/// </summary>
		private void SortBy<TKey>(Func<FileListItem, TKey> keySelector)
		{
			entries.Items = entries.Items.OrderBy(keySelector).ToList();
		}

		/// <summary>
		/// Starts an empty list of this grid's own, unconnected to any list bound earlier.
		/// </summary>
		internal void ResetEntries()
		{
			ClearEntries();
			entries = new SyncList<FileListItem>();
		}

		/// <summary>
		/// entries has to be assigned before SyncRowCount, which locks it and sizes the rows from
		/// its count.
		/// </summary>
		internal void BindEntries(SyncList<FileListItem> list)
		{
			entries = list;
			ClearEntries();
			SyncRowCount();
			AdjustColumnWidths();
		}

		/// <summary>
		/// Pairs each grid row i with entries.Items[i], so the list must hold at least as many
		/// items as there are rows. An item listed twice makes Dictionary.Add throw.
		/// </summary>
		private void RebuildRowIndexes()
		{
			lock (entries)
			{
				rowIndexes.Clear();
				for (int i = 0; i < base.Rows.Count; i++)
				{
					rowIndexes.Add(entries.Items[i], i);
				}
			}
		}

		/// <summary>
		/// Grows the virtual row count to match the list, then rebuilds the row map and reapplies
		/// the sort settings.
		/// </summary>
		internal void SyncRowCount()
		{
			// Follow the end only when the user was on the last row. With 10 rows and row 9
			// current, keepCurrent is false, so after 5 more items the current cell moves to row
			// 14. With row 3 current it stays put.
			bool keepCurrent = base.CurrentRow != null && base.CurrentRow.Index < base.RowCount - 1;
			DataGridViewCell currentCell = CurrentCell;
			lock (entries)
			{
				int rowCount = base.Rows.Count;
				int itemCount = entries.Items.Count;
				AddRows(itemCount - rowCount);
				RebuildRowIndexes();
			}
			if (base.RowCount > 0)
			{
				CurrentCell = ((!keepCurrent || currentCell == null) ? base.Rows[base.RowCount - 1].Cells[GetDefaultColumnIndex()] : currentCell);
			}
			ApplySortParams();
		}

		/// <summary>
		/// Column -1 means the default snapshot-path column.
		/// </summary>
		internal void SelectRow(int rowIndex, int columnIndex = -1)
		{
			if (columnIndex == -1)
			{
				columnIndex = GetDefaultColumnIndex();
			}
			SelectCell(rowIndex, columnIndex, true);
		}

		/// <summary>
		/// Raises EntrySelected before the base handler, and only when the new current row maps to
		/// an item.
		/// </summary>
		protected override void OnCurrentCellChanged(EventArgs e)
		{
			FileListItem item = GetCurrentEntry();
			if (item != null)
			{
				RaiseEntrySelected(item);
			}
			base.OnCurrentCellChanged(e);
		}

		internal void SetVisibleColumns(FileColumns columns)
		{
			visibleColumns = columns;
			AdjustColumnWidths();
		}

		/// <summary>
		/// Returns the width a column adds to the fixed total: its width when visible, or 0 when
		/// hidden, so hidden columns take no space.
		/// </summary>
		private int ApplyColumnWidth(int columnIndex, int width, FileColumns column)
		{
			int result = 0;
			bool visible = (visibleColumns & column) != 0;
			if (visible)
			{
				result = (base.Columns[columnIndex].Width = width);
			}
			base.Columns[columnIndex].Visible = visible;
			return result;
		}

		/// <summary>
		/// Sizes the measured columns first and then shares what remains among the text columns.
		/// The snapshot date and icon columns are always counted.
		/// </summary>
		private void AdjustColumnWidths()
		{
			if (base.Columns.Count <= 0)
			{
				return;
			}
			// Returns early before ConfigureGrid has added columns or while the control has no
			// client width.
			int width = base.ClientRectangle.Width;
			if (width <= 0)
			{
				return;
			}
			int fixedWidth = 0;
			int sizeWidth = 0;
			int dateWidth = 0;
			int attributesWidth = 0;
			using (Graphics graphics = CreateGraphics())
			{
				sizeWidth = (int)graphics.MeasureString(UiText.hio(), Font).Width;
				// A fixed sample date is formatted, padded with UiText.gog() on both sides and
				// measured to give every date column one width.
				DateTime value = new DateTime(9999, 12, 31, 23, 59, 59);
				dateWidth = (int)graphics.MeasureString(UiText.gog() + DateFormatter.ToFriendlyString(value) + UiText.gog(), Font).Width;
				attributesWidth = (int)graphics.MeasureString(UiText.hip(), Font).Width;
			}
			fixedWidth += (base.Columns[snapshotDateColumn].Width = dateWidth);
			fixedWidth += base.Columns[iconColumn].Width;
			fixedWidth += ApplyColumnWidth(lengthColumn, sizeWidth, FileColumns.FileSize);
			fixedWidth += ApplyColumnWidth(lastWriteTimeColumn, dateWidth, FileColumns.FileLastWriteTime);
			fixedWidth += ApplyColumnWidth(creationTimeColumn, dateWidth, FileColumns.FileCreationTime);
			fixedWidth += ApplyColumnWidth(lastAccessTimeColumn, dateWidth, FileColumns.FileLastAccessTime);
			fixedWidth += ApplyColumnWidth(attributesColumn, attributesWidth, FileColumns.FileAttributes);
			VScrollBar vScrollBar = Controls.OfType<VScrollBar>().First();
			bool scrollBarVisible = vScrollBar != null && vScrollBar.Visible;
			// Subtracts the scroll bar when visible and one pixel per column, then adds 8 back.
			int remaining = width - fixedWidth - (scrollBarVisible ? SystemInformation.VerticalScrollBarWidth : 0) - base.Columns.Count + 8;
			int used = 0;
			// Split: path gets 1/5, root 1/10, name 1/5 and directory the rest, each at least its
			// minimum. With remaining 1000 this gives 200, 100, 200 and 500. With remaining 200
			// every column falls back to 60, so the total can exceed the client width.
			used += (base.Columns[snapshotPathColumn].Width = Math.Max(remaining / 5, base.Columns[snapshotPathColumn].MinimumWidth));
			used += (base.Columns[snapshotRootColumn].Width = Math.Max(remaining / 10, base.Columns[snapshotRootColumn].MinimumWidth));
			used += (base.Columns[fileNameColumn].Width = Math.Max(remaining / 5, base.Columns[fileNameColumn].MinimumWidth));
			base.Columns[directoryColumn].Width = Math.Max(remaining - used, base.Columns[directoryColumn].MinimumWidth);
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			AdjustColumnWidths();
		}

		/// <summary>
		/// Converts the raw values from OnCellValueNeeded, and the casts depend on those types. The
		/// length is unboxed as long before being widened to double, since unboxing straight to
		/// double would throw. Null values are left alone.
		/// </summary>
		protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
		{
			if (IsValidCell(e.RowIndex, e.ColumnIndex) && e.Value != null)
			{
				if (e.ColumnIndex == lengthColumn)
				{
					// FormatByteSize is called with 1 as its second argument, the same as in
					// ExportRows.
					e.Value = FileUtil.FormatByteSize((double)(long)e.Value, 1);
					e.FormattingApplied = true;
				}
				else if (e.ColumnIndex == snapshotDateColumn || e.ColumnIndex == lastWriteTimeColumn || e.ColumnIndex == creationTimeColumn || e.ColumnIndex == lastAccessTimeColumn)
				{
					DateTime dateTime = (DateTime)e.Value;
					e.Value = DateFormatter.ToFriendlyString(dateTime);
					e.FormattingApplied = true;
				}
				else if (e.ColumnIndex == attributesColumn)
				{
					e.Value = FileUtil.AttributeString((FileAttributes)e.Value);
					e.FormattingApplied = true;
				}
			}
		}

		/// <summary>
		/// Writes the headers and then one line per item in the list's current, possibly sorted,
		/// order. Values are formatted text as displayed, except the snapshot date, which uses
		/// TimestampText().
		/// </summary>
		internal override void ExportRows(StreamWriter writer, int[] excludedColumns = null)
		{
			if (excludedColumns == null)
			{
				excludedColumns = new int[1]
				{
					iconColumn
				};
			}
			// The icon column is always excluded, and it is added when a caller's list lacks it.
			if (!excludedColumns.Contains(iconColumn))
			{
				excludedColumns = excludedColumns.Concat(new int[1]
				{
					iconColumn
				}).ToArray();
			}
			ExportColumnHeaders(writer, excludedColumns);
			lock (entries)
			{
				foreach (FileListItem item in entries.Items)
				{
					StringBuilder stringBuilder = new StringBuilder(1024);
					AppendColumnValue(stringBuilder, snapshotPathColumn, item.GetSnapshotPath(), excludedColumns, true);
					AppendColumnValue(stringBuilder, snapshotRootColumn, item.GetSnapshotRoot(), excludedColumns, true);
					// Only the final attributes call passes false as the last argument.
					AppendColumnValue(stringBuilder, snapshotDateColumn, item.Snapshot.TimestampText(), excludedColumns, true);
					AppendColumnValue(stringBuilder, directoryColumn, item.Directory, excludedColumns, true);
					AppendColumnValue(stringBuilder, fileNameColumn, item.FileName, excludedColumns, true);
					AppendColumnValue(stringBuilder, lengthColumn, FileUtil.FormatByteSize((double)item.Length, 1), excludedColumns, true);
					AppendColumnValue(stringBuilder, lastWriteTimeColumn, DateFormatter.ToFriendlyString(item.LastWriteTime), excludedColumns, true);
					AppendColumnValue(stringBuilder, creationTimeColumn, DateFormatter.ToFriendlyString(item.CreationTime), excludedColumns, true);
					AppendColumnValue(stringBuilder, lastAccessTimeColumn, DateFormatter.ToFriendlyString(item.LastAccessTime), excludedColumns, true);
					AppendColumnValue(stringBuilder, attributesColumn, FileUtil.AttributeString(item.Attributes), excludedColumns, false);
					writer.WriteLine(stringBuilder.ToString());
				}
			}
		}

		/// <summary>
		/// Opens the current entry rather than looking up e.RowIndex, and does not call the base
		/// handler.
		/// </summary>
		protected override void OnCellDoubleClick(DataGridViewCellEventArgs e)
		{
			if (IsValidCell(e.RowIndex, e.ColumnIndex))
			{
				FileListItem item = GetCurrentEntry();
				if (item != null)
				{
					RaiseEntryOpened(item);
				}
			}
		}

		private void OnEntrySelected(FileListItemEventArgs e)
		{
			EntrySelected?.Invoke(this, e);
		}

		/// <summary>
		/// Both events are raised through a wrapper that builds FileListItemEventArgs for the item;
		/// nothing happens when no handler is attached.
		/// </summary>
		private void RaiseEntrySelected(FileListItem item)
		{
			OnEntrySelected(new FileListItemEventArgs(item));
		}

		private void OnEntryOpened(FileListItemEventArgs e)
		{
			EntryOpened?.Invoke(this, e);
		}

		private void RaiseEntryOpened(FileListItem item)
		{
			OnEntryOpened(new FileListItemEventArgs(item));
		}
	}
}
