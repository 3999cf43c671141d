/*
 * A virtual-mode grid that lists the nodes of one folder in a snapshot. LoadFiles copies the given
 * nodes into files, can restore the sort last used for that folder, creates one empty row per node
 * and records each node's row index. Cell values, formatting and tooltips are then pulled per
 * visible cell from files by row index. A header click reorders files, saves the sort under the
 * folder's path and reloads, then re-selects the previously current node through the row index
 * map. Enter or double-click raises itemSelected for a folder and itemActivated for a file, and
 * AdjustColWidths gives the optional columns measured widths and Name the rest.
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
    public partial class SnapFilesGridView : BetterGridView
    {
        /// <summary>
        /// Bit mask of the optional columns to show; a column is visible when its flag is set here.
        /// </summary>
        FileColumns fColumns = FileColumns.All;

        /// <summary>
        /// Row order of the grid: row i always displays files[i], so every row-index lookup reads
        /// from this list.
        /// </summary>
        List<FileSystemNode> files = new List<FileSystemNode>();

        /// <summary>
        /// Maps each node to its row; rebuilt on each LoadFiles. Dictionary.Add throws if the same
        /// node appears twice in one load.
        /// </summary>
        Dictionary<FileSystemNode, int> dataGridViewRowIndexes = new Dictionary<FileSystemNode, int>();

        /// <summary>
        /// Last sort used per folder, keyed by CurrentDirectoryKey, so returning to a folder can
        /// restore its order.
        /// </summary>
        Dictionary<string, SortParams> gridSortingCache = new Dictionary<string, SortParams>();

        private System.Windows.Forms.ImageList imageList1;

        /// <summary>
        /// Column indexes are assigned in ConfigureGrid and stay 0 until it runs.
        /// </summary>
        int cidx_IsDirFlag;
        int cidx_Name;
        int cidx_SizeInBytes;
        int cidx_DateModified;
        int cidx_DateCreated;
        int cidx_DateAccessed;
        int cidx_Attributes;
        /// <summary>
        /// Points at the Name column; it is the reset sort column and the column selected when a
        /// caller passes -1.
        /// </summary>
        int cidx_DefaultSort;

        private event EventHandler<FileEventArgs> itemSelected;
        private event EventHandler<FileEventArgs> itemActivated;

        public SnapFilesGridView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Must run before any load: it clears rows and columns and assigns every cidx_ field. With
        /// VirtualMode on, cells hold no values and each one is requested through
        /// OnCellValueNeeded.
        /// </summary>
        internal void ConfigureGrid()
        {
            BackgroundColor = SystemColors.Control;
            CellBorderStyle = DataGridViewCellBorderStyle.None;
            DefaultCellStyle.BackColor = BackgroundColor;
            ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            HorizontalScrollBar.Visible = false;
            MultiSelect = false;
            RowHeadersVisible = false;
            RowTemplate.Height = 20;
            SelectionMode = DataGridViewSelectionMode.CellSelect;
            StandardTab = true;
            // prevents boolean icon flickering - no se por que
            DoubleBuffered = true;
            VirtualMode = true;

            Rows.Clear();
            Columns.Clear();

            // The ref argument receives the index of the newly added column.
            GridColumnExtensions.AddIconColumn( this, ref cidx_IsDirFlag );
            SetColumnHeaderText( cidx_IsDirFlag, UiText.TypeColumnHeader );
            cidx_DefaultSort = cidx_Name = AddColumn( "Name", 100, UiText.NameColumnHeader );
            Columns[cidx_Name].MinimumWidth = 100;

            GridColumnExtensions.AddFirstDataColumn( this, ref cidx_SizeInBytes );
            Columns[cidx_SizeInBytes].ToolTipText = UiText.SizeColumnToolTip;
            GridColumnExtensions.AddSecondDataColumn( this, ref cidx_DateModified );
            GridColumnExtensions.AddThirdDataColumn( this, ref cidx_DateCreated );
            GridColumnExtensions.AddFourthDataColumn( this, ref cidx_DateAccessed );
            GridColumnExtensions.AddFifthDataColumn( this, ref cidx_Attributes );

            EnableColumnSorting( cidx_Name );

            ShowSortGlyphs( true );
            AdjustColWidths();
        }

        /// <summary>
        /// Writes the header, then one line per file. The list names the columns left out; the
        /// icon column is always among them.
        /// </summary>
        internal override void ExportRows( StreamWriter writer, int[] excludedColumns = null )
        {
            // With no list only the icon column is left out. A list of just the attributes column
            // becomes attributes plus icon.
            if ( excludedColumns == null )
            {
                excludedColumns = new int[] { cidx_IsDirFlag };
            }
            if ( !excludedColumns.Contains( cidx_IsDirFlag ) )
            {
                excludedColumns = excludedColumns.Concat( new int[] { cidx_IsDirFlag } ).ToArray();
            }

            ExportColumnHeaders( writer, excludedColumns );

            // Rows are written in the current order of files, so the export follows the on-screen
            // sort.
            foreach ( FileSystemNode fi in files )
            {
                StringBuilder line = new StringBuilder( 1024 );
                AppendColumnValue( line, cidx_Name, fi.Name, excludedColumns, true );
                string size = FileUtil.SizeString( fi.Length, 1 );
                AppendColumnValue( line, cidx_SizeInBytes, size, excludedColumns, true );
                AppendColumnValue( line, cidx_DateModified, DateFormatter.FriendlyString( fi.LastWriteTime ), excludedColumns, true );
                AppendColumnValue( line, cidx_DateCreated, DateFormatter.FriendlyString( fi.CreationTime ), excludedColumns, true );
                AppendColumnValue( line, cidx_DateAccessed, DateFormatter.FriendlyString( fi.LastAccessTime ), excludedColumns, true );
                AppendColumnValue( line, cidx_Attributes, FileUtil.AttributeString( fi.Attributes ), excludedColumns, false );
                writer.WriteLine( line.ToString() );
            }
        }

        private enum IconIndex
        {
            Folder = 0,
            Document = 1,
        }

        protected override void OnCellValueNeeded( DataGridViewCellValueEventArgs e )
        {
            // Used to populate grid or scrolling;
            // need to do this because virtual mode won't allow direct value set to cells
            // the idea is we only give the values to the cells that the user actually sees
            // this gives big boost to performance of grid

            bool inRange = e.RowIndex < Rows.Count && e.RowIndex >= 0 &&
                           e.ColumnIndex < Columns.Count && e.ColumnIndex >= 0 &&
                           files != null && e.RowIndex < files.Count;

            if (!inRange)
            {
                return; // in certain mouse events this is off, so just don't deal with it.
            }

            // inRange has already checked that the row index is within files.
            FileSystemNode fi = files[e.RowIndex];

            if (e.ColumnIndex == cidx_IsDirFlag)
            {
                // icon in col
                e.Value = fi.IsDirectory() ? imageList1.Images[1] : fi.GetIcon();
            }
            else if ( e.ColumnIndex == cidx_Name )
            {
                e.Value = fi.Name;
            }
            else if ( e.ColumnIndex == cidx_SizeInBytes )
            {
                // Raw typed values go into the cell; OnCellFormatting later turns size, dates and
                // attributes into text.
                e.Value = fi.Length;
            }
            else if ( e.ColumnIndex == cidx_DateModified )
            {
                e.Value = fi.LastWriteTime;
            }
            else if ( e.ColumnIndex == cidx_DateCreated )
            {
                e.Value = fi.CreationTime;
            }
            else if ( e.ColumnIndex == cidx_DateAccessed )
            {
                e.Value = fi.LastAccessTime;
            }
            else if ( e.ColumnIndex == cidx_Attributes )
            {
                e.Value = fi.Attributes;
            }
        }

        /// <summary>
        /// Sorts files ascending by the key for the sorted column, then reverses for a descending
        /// sort. Returns false and leaves files untouched when the column has no key.
        /// </summary>
        private bool PerformSort()
        {
            if ( sortParams.IdxOfColumnSorted == cidx_IsDirFlag )
            {
                // Key is the directory flag, then a separator, then the extension, so ascending
                // puts files (0) before folders (1) and groups each by extension text.
                SortAscending( f => string.Concat( f.IsDirectory() ? 1 : 0, UiText.SortKeySeparator, f.GetExtension() ) );
            }
            else if ( sortParams.IdxOfColumnSorted == cidx_Name )
            {
                SortAscending( f => f.Name );
            }
            else if ( sortParams.IdxOfColumnSorted == cidx_SizeInBytes )
            {
                SortAscending( f => f.Length );
            }
            else if ( sortParams.IdxOfColumnSorted == cidx_DateModified )
            {
                SortAscending( f => f.LastWriteTime );
            }
            else if ( sortParams.IdxOfColumnSorted == cidx_DateCreated )
            {
                SortAscending( f => f.CreationTime );
            }
            else if ( sortParams.IdxOfColumnSorted == cidx_DateAccessed )
            {
                SortAscending( f => f.LastAccessTime );
            }
            else if ( sortParams.IdxOfColumnSorted == cidx_Attributes )
            {
                // Attributes sort by their display string, not by their numeric flag value.
                SortAscending( f => FileUtil.AttributeString( f.Attributes ) );
            }
            else
            {
                return false;
            }

            if ( !sortParams.IsAscendingSort )
            {
                // OrderBy is stable, so reversing also reverses the order of items with equal
                // keys.
                files.Reverse();
            }
            return true;
        }

        private void SortAscending<T>( Func<FileSystemNode, T> keySelector )
        {
            // Replaces files with a new list; dataGridViewRowIndexes stays stale until LoadFiles
            // rebuilds it.
            files = files.OrderBy( keySelector ).ToList();
        }

        protected override void OnColumnHeaderMouseClick( DataGridViewCellMouseEventArgs e )
        {
            base.OnColumnHeaderMouseClick( e );

            // track which file was selected so we can re-select after re-loading files
            FileSystemNode currentFile = null;
            // The current node and column are captured before sorting because the sort changes
            // which node sits at each row index.
            int columnIndex = -1;

            if ( CurrentRow != null && CurrentRow.Index >= 0 && CurrentRow.Index < files.Count )
            {
                currentFile = files[CurrentRow.Index];
                columnIndex = CurrentCell.ColumnIndex;
            }

            ReverseColumnSortParams( e.ColumnIndex );
            bool sorted = PerformSort();
            if ( !sorted )
            {
                // For a column with no sort key nothing is saved or reloaded.
                return;
            }

            SaveSortSettings();
            // Reloads the sorted list without scrolling to the top, resizing columns or applying a
            // saved sort, so the new order is kept.
            LoadFiles( files, false, false, false );

            if ( currentFile != null && dataGridViewRowIndexes.ContainsKey( currentFile ) )
            {
                int currentRowIdx = dataGridViewRowIndexes[currentFile];
                // Re-selects the same node at its new row, in the column that was current before
                // the click.
                CurrentRow_Set_Use_SelectCell( currentRowIdx, columnIndex );
            }
        }

        internal void ClearSortHistory()
        {
            gridSortingCache.Clear();
        }

        /// <summary>
        /// Skipped for an empty list because the cache key is taken from the first node's parent. A
        /// new SortParams is stored, built from the current sortParams.
        /// </summary>
        void SaveSortSettings()
        {
            if ( files.Count > 0 )
            {
                string key = CurrentDirectoryKey;
                SortParams settings = new SortParams( sortParams );

                // Adds the folder's entry the first time, then overwrites it on later sorts.
                if ( !gridSortingCache.ContainsKey( key ) )
                {
                    gridSortingCache.Add( key, settings );
                }
                else
                {
                    gridSortingCache[key] = settings;
                }
            }
        }

        internal void ResetSelectionState()
        {
        }

        /// <summary>
        /// Returns an empty string, not null, when no row is selected.
        /// </summary>
        internal string GetSelectedName()
        {
            FileSystemNode file = GetSelectedFile();
            if ( file != null )
                return file.Name;
            return string.Empty;
        }

        /// <summary>
        /// Selects the first node whose name matches exactly (case-sensitive ordinal comparison);
        /// with no match the selection is left unchanged.
        /// </summary>
        internal void SelectByName( string name )
        {
            foreach ( FileSystemNode f in files )
            {
                if ( f.Name == name )
                {
                    CurrentRow_Set_Use_SelectCell( dataGridViewRowIndexes[f], -1 );
                    return;
                }
            }
        }

        internal string GetSelectedPath()
        {
            FileSystemNode file = GetSelectedFile();
            if ( file != null )
                return file.RelativePath();
            return string.Empty;
        }

        /// <summary>
        /// As SelectByName, but matches on the relative path.
        /// </summary>
        internal void SelectByPath( string path )
        {
            foreach ( FileSystemNode f in files )
            {
                if ( f.RelativePath() == path )
                {
                    CurrentRow_Set_Use_SelectCell( dataGridViewRowIndexes[f], -1 );
                    return;
                }
            }
        }

        /// <summary>
        /// Returns null when there is no current row or its index is past the end of files.
        /// </summary>
        internal FileSystemNode GetSelectedFile()
        {
            FileSystemNode file = null;
            if ( CurrentRow != null && CurrentRow.Index >= 0 && CurrentRow.Index < files.Count )
            {
                file = files[CurrentRow.Index];
            }
            return file;
        }

        internal void SelectFile( FileSystemNode file )
        {
            if ( file != null && dataGridViewRowIndexes.ContainsKey( file ) )
            {
                CurrentRow_Set_Use_SelectCell( dataGridViewRowIndexes[file], -1 );
            }
        }

        /// <summary>
        /// Identifies the folder by the full path of the first node's parent. First() throws on an
        /// empty list, so callers check files.Count beforehand.
        /// </summary>
        private string CurrentDirectoryKey
        {
            get
            {
                return files.First().Parent.GetFullPath();
            }
        }

        /// <summary>
        /// Load snapshot file info into grid
        /// </summary>
        internal void LoadFiles( List<FileSystemNode> p_Files, bool scroll2top = true, bool colAdjst = true, bool applySavedSort = false )
        {
            // Rows and the index map are cleared first so neither holds entries from the previous
            // folder.
            Rows.Clear();
            dataGridViewRowIndexes.Clear();

            if ( p_Files == null )
            {
                p_Files = new List<FileSystemNode>();
            }

            SetFilterText( string.Empty );

            // A copy is taken, so sorting here never reorders the caller's list.
            files = new List<FileSystemNode>( p_Files );
            if ( applySavedSort )
            {
                // The default Name ascending sort is set first; a folder with no saved entry keeps
                // that setting.
                SetColumnSortParams( cidx_DefaultSort, true );
                if ( files.Count > 0 )
                {
                    string m_Key = CurrentDirectoryKey;

                    if ( gridSortingCache.ContainsKey( m_Key ) )
                    {
                        SortParams m_SortParams = gridSortingCache[m_Key];
                        SetColumnSortParams( m_SortParams.IdxOfColumnSorted, m_SortParams.IsAscendingSort );
                        // The saved sort is applied to files before rows and the index map are
                        // built, so both follow the restored order.
                        PerformSort();
                    }
                }
            }

            // In virtual mode only the row count is set here; values are fetched when each row is
            // drawn.
            AddRows( files.Count );
            for ( int i = 0; i < files.Count; i++ )
            {
                // Each index matches the node's position in files, which is the row that displays
                // it.
                dataGridViewRowIndexes.Add( files[i], i );
            }

            if ( colAdjst )
            {
                AdjustColWidths();
            }
            if ( scroll2top && Rows.Count > 0 )
            {
                // Selects the first row in the Name column.
                CurrentRow_Set_Use_SelectCell( 0, -1 );
            }
        }

        private void CurrentRow_Set_Use_SelectCell( int rowIdx, int colIdx = -1 )
        {
            // A column of -1 means the default sort column, Name.
            if ( colIdx == -1 )
            {
                colIdx = cidx_DefaultSort;
            }
            base.SelectCell( rowIdx, colIdx, true );
        }

        internal void SetVisibleColumns( FileColumns columns )
        {
            fColumns = columns;
            AdjustColWidths();
        }

        /// <summary>
        /// Sets the column's width and visibility from the mask and returns the width it occupies.
        /// With only FileSize in fColumns, the last-write call hides that column and returns 0.
        /// </summary>
        int CalcVisibleColWidth( int columnIndex, int colWidth, FileColumns whichColumns )
        {
            int extraSpace = 0;
            bool colIsVisible = ( fColumns & whichColumns ) != 0;
            if ( colIsVisible )
            {
                extraSpace = Columns[columnIndex].Width = colWidth;
            }
            Columns[columnIndex].Visible = colIsVisible;

            return extraSpace;
        }

        /// <summary>
        /// Redraw grid columns
        /// </summary>
        public void AdjustColWidths()
        {
            if ( Columns.Count > 0 )
            {
                int gridWidth = ClientRectangle.Width;
                // Nothing is resized while the grid has no width.
                if ( gridWidth > 0 )
                {
                    int totalSpaceLeftToName = 0;

                    int datetimeColWidth = 0;
                    int ioSizeColWidth = 0;
                    int attribColsWidths = 0;

                    using ( Graphics g = CreateGraphics() )
                    {
                        // use how much width a 'size' string would occupy, so it's % is accurate
                        string exampleSizeValue = "999 999 999 KB";
                        // Widths come from measuring sample strings in the grid's font, so they
                        // follow the current font size.
                        ioSizeColWidth = (int)g.MeasureString( exampleSizeValue, Font ).Width;

                        // calc width of longest possible datetime
                        DateTime d = new DateTime( 9999, 12, 31, 23, 59, 59 );
                        var exampleDateValue = " " + DateFormatter.FriendlyString( d ) + " ";
                        datetimeColWidth = (int)g.MeasureString( exampleDateValue, Font ).Width;

                        attribColsWidths = (int)g.MeasureString( "| R | H | S | A |", Font ).Width;
                    }

                    // calc used up space
                    totalSpaceLeftToName += Columns[cidx_IsDirFlag].Width; // icons (col exists but usually won't have width)
                    // File size
                    totalSpaceLeftToName += CalcVisibleColWidth( cidx_SizeInBytes, ioSizeColWidth, FileColumns.FileSize );
                    totalSpaceLeftToName += CalcVisibleColWidth( cidx_DateModified, datetimeColWidth, FileColumns.FileLastWriteTime );
                    totalSpaceLeftToName += CalcVisibleColWidth( cidx_DateCreated, datetimeColWidth, FileColumns.FileCreationTime );
                    totalSpaceLeftToName += CalcVisibleColWidth( cidx_DateAccessed, datetimeColWidth, FileColumns.FileLastAccessTime );
                    totalSpaceLeftToName += CalcVisibleColWidth( cidx_Attributes, attribColsWidths, FileColumns.FileAttributes );

                    // if scrollbar is visible, leave room for it
                    var scrollbar = Controls.OfType<VScrollBar>().First();
                    bool verticalScrollbarIsVisible = ( scrollbar != null && scrollbar.Visible );

                    // Name gets the width left over. With a width of 600, 400 used by other
                    // columns, a 17-pixel scrollbar and 7 columns: 600 - 400 - 17 - 7 + 5 = 181.
                    int nameColWidth = gridWidth -
                                        totalSpaceLeftToName -
                                        ( verticalScrollbarIsVisible ? SystemInformation.VerticalScrollBarWidth : 0 ) -
                                        Columns.Count + 5 /* for border width */;

                    // Never narrower than the 100-pixel minimum set in ConfigureGrid.
                    Columns[cidx_Name].Width = Math.Max(nameColWidth, Columns[cidx_Name].MinimumWidth);
                }
            }
        }

        protected override void OnSizeChanged( EventArgs args )
        {
            base.OnSizeChanged( args );
            // Recomputed on every resize so the Name column keeps filling the remaining width.
            AdjustColWidths();
        }

        protected override void OnCellFormatting( DataGridViewCellFormattingEventArgs e )
        {
            bool inRange = e.RowIndex < Rows.Count && e.RowIndex >= 0 &&
               e.ColumnIndex < Columns.Count && e.ColumnIndex >= 0 &&
               files != null && e.RowIndex < files.Count;

            if ( !inRange )
            {
                return; // in certain mouse events this is off, so just don't deal with it.
            }

            // The casts below unbox, so they require exactly the types OnCellValueNeeded stored:
            // long, DateTime and FileAttributes.
            if ( e.Value != null )
            {
                if ( e.ColumnIndex == cidx_SizeInBytes )
                {
                    e.Value = FileUtil.SizeString( (long)e.Value, 1 );
                    e.FormattingApplied = true;
                }
                if ( e.ColumnIndex == cidx_DateModified || e.ColumnIndex == cidx_DateCreated ||
                    e.ColumnIndex == cidx_DateAccessed )
                {
                    var dt = (DateTime)e.Value;
                    e.Value = DateFormatter.FriendlyString( dt );
                    e.FormattingApplied = true;
                }
                if ( e.ColumnIndex == cidx_Attributes )
                {
                    e.Value = FileUtil.AttributeString( (FileAttributes)e.Value );
                    e.FormattingApplied = true;
                }
            }
        }

        protected override void OnKeyDown( KeyEventArgs e )
        {
            // Enter does the same as double-clicking the current cell and never reaches the base
            // handler, so the grid does not move down a row.
            if ( e.KeyCode == Keys.Return && CurrentCell != null )
            {
                OnCellDoubleClick_Core( CurrentCell.RowIndex, CurrentCell.ColumnIndex );
            }
            else
            {
                base.OnKeyDown( e );
            }
        }

        void OnCellDoubleClick_Core( int rowIdx, int colIdx )
        {
            bool inRange = rowIdx < Rows.Count && rowIdx >= 0 &&
               colIdx < Columns.Count && colIdx >= 0 &&
               files != null && rowIdx < files.Count;

            if ( !inRange )
            {
                return; // in certain mouse events this is off, so just don't deal with it.
            }

            if ( rowIdx >= 0 && files.Count > rowIdx )
            {
                FileSystemNode fi = files[rowIdx];
                if ( fi != null )
                {
                    // A folder raises itemSelected and returns; a file raises itemActivated.
                    if ( fi.IsDirectory() )
                    {
                        RaiseItemSelected( fi );
                        return;
                    }
                    else
                    {
                        RaiseItemActivated( fi );
                    }
                }
            }
        }

        protected override void OnCellDoubleClick( DataGridViewCellEventArgs e )
        {
            OnCellDoubleClick_Core( e.RowIndex, e.ColumnIndex );
        }

        protected override void OnCellToolTipTextNeeded( DataGridViewCellToolTipTextNeededEventArgs e )
        {
            bool inRange = e.RowIndex < Rows.Count && e.RowIndex >= 0 &&
                           e.ColumnIndex < Columns.Count && e.ColumnIndex >= 0 &&
                           files != null && e.RowIndex < files.Count;

            if ( !inRange )
            {
                return; // in certain mouse events this is off, so just don't deal with it.
            }

            if ( e.RowIndex >= 0 )
            {
                FileSystemNode fi = files[e.RowIndex];
                if ( fi != null )
                {
                    if ( e.ColumnIndex == cidx_IsDirFlag )
                    {
                        // The icon column shows a fixed tooltip for folders and the node's type
                        // name for files.
                        e.ToolTipText = fi.IsDirectory() ? UiText.fOpenFolder : fi.GetTypeName();
                    }
                    else if ( e.ColumnIndex == cidx_SizeInBytes )
                    {
                        // The full byte count with group separators, for example 1234567 as
                        // 1,234,567, is followed by the unit text; separators depend on the
                        // current culture.
                        e.ToolTipText = fi.Length.ToString("N0") + UiText.fByte;
                    }
                    else if ( e.ColumnIndex == cidx_DateCreated )
                    {
                        // Date columns show full display strings, while the cells show the
                        // friendly form.
                        e.ToolTipText = DateFormatter.ToDisplayString( fi.CreationTime );
                    }
                    else if ( e.ColumnIndex == cidx_DateAccessed )
                    {
                        e.ToolTipText = DateFormatter.ToDisplayString( fi.LastAccessTime );
                    }
                    else if ( e.ColumnIndex == cidx_DateModified )
                    {
                        e.ToolTipText = DateFormatter.ToDisplayString( fi.LastWriteTime );
                    }
                    else if ( e.ColumnIndex == cidx_Attributes )
                    {
                        e.ToolTipText = FileUtil.AttributeStringExpanded( fi.Attributes );
                    }
                }
            }
            base.OnCellToolTipTextNeeded( e );
        }

        internal void AddItemSelected( EventHandler<FileEventArgs> handler )
        {
            // Both events are private, so subscribing and unsubscribing go only through these Add
            // and Remove methods.
            itemSelected += handler;
        }

        internal void RemoveItemSelected( EventHandler<FileEventArgs> handler )
        {
            itemSelected -= handler;
        }

        private void OnItemSelected( FileEventArgs e )
        {
            // When nothing is subscribed the null-conditional call does nothing.
            itemSelected?.Invoke( this, e );
        }

        private void RaiseItemSelected( FileSystemNode file )
        {
            OnItemSelected( new FileEventArgs( file ) );
        }

        internal void AddItemActivated( EventHandler<FileEventArgs> handler )
        {
            itemActivated += handler;
        }

        internal void RemoveItemActivated( EventHandler<FileEventArgs> handler )
        {
            itemActivated -= handler;
        }

        private void OnItemActivated( FileEventArgs e )
        {
            itemActivated?.Invoke( this, e );
        }

        private void RaiseItemActivated( FileSystemNode file )
        {
            OnItemActivated( new FileEventArgs( file ) );
        }
    }
}
