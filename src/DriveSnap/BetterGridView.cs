using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Core;
using a;

namespace DriveSnap
{
    /// <summary>
    /// DataGridView base of the program's grids: column helpers, a sort state shown by header
    /// glyphs, nested redraw suspension, CSV export and a cell hover event.
    /// </summary>
    public class BetterGridView : DataGridView
    {
        public class CellEventArgs : EventArgs
        {
            private readonly string cellText;

            internal CellEventArgs(string cellText)
            {
                this.cellText = cellText;
            }

            internal string GetCellText()
            {
                return cellText;
            }
        }

        internal SortParams sortParams = new SortParams();

        protected Color focusedSelectionBackColor = SystemColors.Highlight;

        protected Color textColor = SystemColors.WindowText;

        private bool showSortGlyphs;

        /// <summary>
        /// The text typed so far for the type-ahead search in the current column.
        /// </summary>
        private string filterText = string.Empty;

        private readonly SuspendCounter drawingSuspension = new SuspendCounter();

        private EventHandler<CellEventArgs> cellEvent;

        /// <summary>
        /// The rows are the subclass's list, one for one: no row for new input.
        /// </summary>
        public BetterGridView()
        {
            AllowUserToAddRows = false;
        }

        private int AddColumn(DataGridViewColumn column, string header, int width, string toolTip)
        {
            column.HeaderText = header;
            column.Width = width;
            column.ToolTipText = toolTip;
            // The grids sort their own data, so the base never sorts; EnableColumnSorting only
            // lets a column show the sort glyph.
            column.SortMode = DataGridViewColumnSortMode.NotSortable;
            int index = Columns.Add(column);
            // The user edits no text cell, only the check boxes.
            column.ReadOnly = column is DataGridViewTextBoxColumn;
            return index;
        }

        internal int AddColumn(string header)
        {
            int column = AddColumn(new DataGridViewTextBoxColumn(), header, 20, string.Empty);
            Columns[column].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            return column;
        }

        internal int AddColumn(string header, int width, string toolTip)
        {
            return AddColumn(new DataGridViewTextBoxColumn(), header, width, toolTip);
        }

        internal int AddColumn(string header, int width, string toolTip, DataGridViewContentAlignment alignment)
        {
            int column = AddColumn(header, width, toolTip);
            Columns[column].DefaultCellStyle.Alignment = alignment;
            return column;
        }

        internal int AddColumn(string header, int width, string toolTip, bool checkBox)
        {
            return AddColumn(checkBox ? new DataGridViewCheckBoxColumn() : (DataGridViewColumn)new DataGridViewTextBoxColumn(), header, width, toolTip);
        }

        internal int AddColumn(string header, int width, DataGridViewImageCellLayout layout)
        {
            return AddColumn(new DataGridViewImageColumn() { ImageLayout = layout }, header, width, string.Empty);
        }

        /// <summary>
        /// Shows the column header text as the header tooltip, or no header tooltip at all.
        /// </summary>
        internal void AddToolTip(int column, bool show)
        {
            Columns[column].ToolTipText = show ? Columns[column].HeaderText : string.Empty;
        }

        internal void SetColumnHeaderText(int column, string text)
        {
            Columns[column].HeaderText = text;
        }

        internal void SelectCell(int rowIndex, int columnIndex, bool selected)
        {
            CurrentCell = Rows[rowIndex].Cells[columnIndex];
            CurrentCell.Selected = selected;
        }

        internal void SetCellValue(int rowIndex, int columnIndex, object value)
        {
            Rows[rowIndex].Cells[columnIndex].Value = value;
        }

        /// <summary>
        /// Reads a check box cell; an empty cell counts as unchecked.
        /// </summary>
        internal bool IsCellChecked(DataGridViewRow row, int columnIndex)
        {
            return true.Equals(row.Cells[columnIndex].Value);
        }

        internal void EnableColumnSorting(int column)
        {
            Columns[column].SortMode = DataGridViewColumnSortMode.Programmatic;
        }

        internal void ShowSortGlyphs(bool show)
        {
            showSortGlyphs = show;
            ApplySortParams();
        }

        /// <summary>
        /// Shows sortParams as the header glyphs of the sortable columns and repaints the grid.
        /// </summary>
        internal void ApplySortParams()
        {
            foreach (DataGridViewColumn column in Columns)
            {
                if (column.SortMode != DataGridViewColumnSortMode.NotSortable)
                {
                    column.HeaderCell.SortGlyphDirection = (showSortGlyphs && column.Index == sortParams.IdxOfColumnSorted) ? (sortParams.IsAscendingSort ? SortOrder.Ascending : SortOrder.Descending) : SortOrder.None;
                }
            }
            Invalidate();
        }

        internal void SetColumnSortParams(int column, bool ascending)
        {
            sortParams.IdxOfColumnSorted = column;
            sortParams.IsAscendingSort = ascending;
            ApplySortParams();
        }

        /// <summary>
        /// A click on the sorted column reverses its direction; any other column starts ascending.
        /// Returns whether the new sort is ascending.
        /// </summary>
        internal bool ReverseColumnSortParams(int column)
        {
            SetColumnSortParams(column, column != sortParams.IdxOfColumnSorted || !sortParams.IsAscendingSort);
            return sortParams.IsAscendingSort;
        }

        /// <summary>
        /// Gives the column the width the other visible columns leave free.
        /// </summary>
        internal void RecalculateColSize(int column)
        {
            // A grid is laid out before its columns are added.
            if (column >= Columns.Count)
            {
                return;
            }
            int width = ClientSize.Width - (VerticalScrollBar.Visible ? VerticalScrollBar.Width : 0) - (RowHeadersVisible ? RowHeadersWidth : 0);
            foreach (DataGridViewColumn other in Columns)
            {
                if (other.Visible && other.Index != column)
                {
                    width -= other.Width;
                }
            }
            Columns[column].Width = Math.Max(width, Columns[column].MinimumWidth);
        }

        /// <summary>
        /// In virtual mode the rows only set the row count; a negative count removes rows from
        /// the end.
        /// </summary>
        internal void AddRows(int count)
        {
            if (count > 0)
            {
                Rows.Add(count);
            }
            for (; count < 0; count++)
            {
                Rows.RemoveAt(Rows.Count - 1);
            }
        }

        internal void SetFilterText(string text)
        {
            filterText = text;
        }

        /// <summary>
        /// Type-ahead: typed characters select the next row whose text in the current column
        /// starts with everything typed since the last reset.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (CurrentCell != null && !char.IsControl(e.KeyChar))
            {
                SetFilterText(filterText + e.KeyChar);
                for (int rowIndex = 0; rowIndex < Rows.Count; rowIndex++)
                {
                    if (Rows[rowIndex].Visible && Convert.ToString(Rows[rowIndex].Cells[CurrentCell.ColumnIndex].FormattedValue).TrimStart().StartsWith(filterText, StringComparison.CurrentCultureIgnoreCase))
                    {
                        SelectCell(rowIndex, CurrentCell.ColumnIndex, true);
                        return;
                    }
                }
                SetFilterText(string.Empty);
            }
        }

        internal void SuspendDrawing()
        {
            if (!drawingSuspension.IsSuspended() && IsHandleCreated)
            {
                ControlRedraw.SuspendRedraw(this);
            }
            drawingSuspension.SetSuspended(true);
        }

        /// <summary>
        /// Suspensions nest; drawing resumes with the last matching call, and repaints only when
        /// that call asks for it.
        /// </summary>
        internal void ResumeDrawing(bool repaint)
        {
            drawingSuspension.SetSuspended(false);
            if (!drawingSuspension.IsSuspended() && IsHandleCreated)
            {
                ControlRedraw.SetRedraw(this, true);
                if (repaint)
                {
                    Invalidate();
                }
            }
        }

        internal BusyScope WaitCursor(bool wait)
        {
            return wait ? new BusyScope(FindForm()) : new BusyScope();
        }

        /// <summary>
        /// Columns listed in excludedColumns are left out of the export.
        /// </summary>
        internal void ExportColumnHeaders(StreamWriter writer, int[] excludedColumns)
        {
            writer.WriteLine(string.Join(UiText.CsvFieldSeparator(), Columns.Cast<DataGridViewColumn>().Where(column => !excludedColumns.Contains(column.Index)).Select(column => CsvField(column.HeaderText))));
        }

        /// <summary>
        /// A field that holds the separator, a double quote or a line break is written in double
        /// quotes, its quotes doubled.
        /// </summary>
        private static string CsvField(string value)
        {
            return value == null || value.IndexOfAny((UiText.CsvFieldSeparator() + "\"\r\n").ToCharArray()) < 0 ? value : "\"" + value.Replace("\"", "\"\"") + "\"";
        }

        internal void AppendColumnValue(StringBuilder line, int column, string value, int[] excludedColumns, bool separator)
        {
            if (!excludedColumns.Contains(column))
            {
                line.Append(CsvField(value));
                if (separator)
                {
                    line.Append(UiText.CsvFieldSeparator());
                }
            }
        }

        /// <summary>
        /// Writes the headers and the displayed text of every row; grids that hold their own data
        /// override this.
        /// </summary>
        internal virtual void ExportRows(StreamWriter writer, int[] excludedColumns = null)
        {
            if (excludedColumns == null)
            {
                excludedColumns = new int[0];
            }
            ExportColumnHeaders(writer, excludedColumns);
            foreach (DataGridViewRow row in Rows)
            {
                StringBuilder line = new StringBuilder(1024);
                foreach (DataGridViewColumn column in Columns)
                {
                    AppendColumnValue(line, column.Index, Convert.ToString(row.Cells[column.Index].FormattedValue), excludedColumns, column.Index < Columns.Count - 1);
                }
                writer.WriteLine(line.ToString());
            }
        }

        internal void AddCellEventHandler(EventHandler<CellEventArgs> handler)
        {
            cellEvent += handler;
        }

        internal void RemoveCellEventHandler(EventHandler<CellEventArgs> handler)
        {
            cellEvent -= handler;
        }

        protected override void OnCellMouseEnter(DataGridViewCellEventArgs e)
        {
            base.OnCellMouseEnter(e);
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
            {
                cellEvent?.Invoke(this, new CellEventArgs(Convert.ToString(Rows[e.RowIndex].Cells[e.ColumnIndex].FormattedValue)));
            }
        }
    }
}
