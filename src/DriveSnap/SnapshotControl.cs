using System;
using System.IO;
using System.Windows.Forms;
using a;
using App.Archiving;
using Core;

namespace DriveSnap
{
    /// <summary>
    /// The explorer's body: the navigation bar on top, the folder tree left and the files of the
    /// selected folder right. A name search shows its results in place of the files.
    /// </summary>
    internal class SnapshotControl : UserControl
    {
        private SnapNavControl navControl;
        private SplitContainer splitContainer;
        private SnapExplorerTree explorerTree;
        private SnapFilesGridView filesGrid;
        private SnapFilesSearchGridView searchGrid;
        private FileSearch fileSearch = new FileSearch();
        private Snapshot snapshot;

        /// <summary>
        /// Set while the tree follows a path from the navigation bar, which keeps its own history.
        /// </summary>
        private bool navigating;

        internal event EventHandler fileFilterChanged;

        internal event EventHandler<StringValue> StatusTextChanged;

        public SnapshotControl()
        {
            this.navControl = new SnapNavControl { Dock = DockStyle.Top };
            this.explorerTree = new SnapExplorerTree { Dock = DockStyle.Fill };
            this.filesGrid = new SnapFilesGridView { Dock = DockStyle.Fill, AllowUserToDeleteRows = false, RowHeadersVisible = false };
            this.searchGrid = new SnapFilesSearchGridView { Dock = DockStyle.Fill, AllowUserToDeleteRows = false, RowHeadersVisible = false };
            this.splitContainer = new SplitContainer { Dock = DockStyle.Fill };
            this.splitContainer.Panel1.Controls.Add(this.explorerTree);
            // Both grids fill the right panel, so both are laid out; the one in front is shown.
            this.splitContainer.Panel2.Controls.Add(this.searchGrid);
            this.splitContainer.Panel2.Controls.Add(this.filesGrid);
            this.Controls.Add(this.splitContainer);
            this.Controls.Add(this.navControl);
            this.explorerTree.NodeSelected += this.ExplorerTree_NodeSelected;
            this.filesGrid.AddItemSelected(this.FilesGrid_FolderOpened);
            this.filesGrid.AddItemActivated(this.Grid_FileOpened);
            this.searchGrid.AddFileOpenedHandler(this.Grid_FileOpened);
            this.navControl.AddPathChangedHandler(new EventHandler<SnapNavControl.PathChangedEventArgs>(this.NavControl_PathChanged));
            this.navControl.AddSearchHandler(new EventHandler<SnapNavControl.SearchSubmittedEventArgs>(this.NavControl_Search));
            this.navControl.AddAddToCacheHandler(new EventHandler<EventArgs>(this.NavControl_AddToCache));
            this.fileSearch.ProcessFinished += this.FileSearch_ProcessFinished;
            // The search grid reads its search as soon as its handle exists.
            this.searchGrid.SetResults(this.fileSearch);
        }

        /// <summary>
        /// Binds the view's document to the navigation bar and sets up the grids' columns.
        /// </summary>
        internal void SetGridDisplayColumns(SearchOptions options)
        {
            this.navControl.BindOptions(options);
            this.navControl.SetSearchType(options.FilterSearchType);
            this.navControl.SetMatchCase(options.FilterMatchCase);
            this.filesGrid.ConfigureGrid();
            this.searchGrid.ConfigureColumns();
        }

        internal void SetSnapshot(Snapshot snapshot)
        {
            this.fileSearch.ResetSearch();
            this.filesGrid.BringToFront();
            this.snapshot = snapshot;
            this.navControl.ClearHistory();
            this.explorerTree.CurrentDrive = snapshot;
            if (snapshot != null)
            {
                // Every folder of the snapshot, also those the tree has not loaded yet.
                this.navControl.SetPathAutoComplete(snapshot.Tree().SubfolderSuggestions());
            }
            this.FillExplorerContents();
        }

        /// <summary>
        /// Drops the loaded tree and reads the snapshot again from its file.
        /// </summary>
        internal void ReloadSnapshot()
        {
            Snapshot current = this.snapshot;
            current.UnloadTree();
            this.SetSnapshot(null);
            this.SetSnapshot(current);
        }

        /// <summary>
        /// Lists the selected folder in the files grid and shows its path in the navigation bar.
        /// </summary>
        internal void FillExplorerContents()
        {
            FileSystemNode folder = this.explorerTree.SelectedItem;
            this.filesGrid.LoadFiles(folder != null ? folder.GetSortedChildren() : null, true, false, true);
            if (folder != null)
            {
                // Written like the snapshot's folder suggestions, so the shown path can be submitted as is.
                string path = this.explorerTree.SelectedRelativePath;
                this.navControl.SetCurrentPath(string.IsNullOrEmpty(path) ? UiText.ezp() : UiText.ezp() + UiText.fal() + path);
            }
            this.OnStatusTextChanged(TextFormatter.FormatCount(UiText.ExplorerItemCount(), this.filesGrid.RowCount));
        }

        internal void AdjustColWidths()
        {
            this.filesGrid.AdjustColWidths();
        }

        internal void RefreshTooltips()
        {
            this.navControl.RefreshTooltips();
        }

        /// <summary>
        /// Searches file names under the selected folder, or the whole snapshot in advanced mode.
        /// An empty filter shows the folder's files again.
        /// </summary>
        internal void ApplyFilter(string filter)
        {
            this.fileSearch.ResetSearch();
            bool searching = !string.IsNullOrEmpty(filter);
            (searching ? (Control)this.searchGrid : this.filesGrid).BringToFront();
            if (searching)
            {
                FileSystemNode root = this.navControl.IsAdvancedMode() ? this.snapshot.Tree() : this.explorerTree.SelectedItem;
                this.fileSearch.StartSearch(this.snapshot, root, filter, this.navControl.IsMatchCase(), this.navControl.GetSearchType());
            }
            else
            {
                this.FillExplorerContents();
            }
        }

        internal void ReleaseResources()
        {
            this.fileSearch.ProcessFinished -= this.FileSearch_ProcessFinished;
            this.fileSearch.ResetSearch();
            this.explorerTree.DisposeBrush();
        }

        private void OnStatusTextChanged(string text)
        {
            this.StatusTextChanged?.Invoke(this, new StringValue(text));
        }

        private void ExplorerTree_NodeSelected(object sender, FileEventArgs e)
        {
            this.FillExplorerContents();
            if (!this.navigating && e.GetFile() != null)
            {
                this.navControl.AddToHistory(this.navControl.GetCurrentPath());
            }
        }

        private void NavControl_PathChanged(object sender, SnapNavControl.PathChangedEventArgs e)
        {
            this.navigating = true;
            this.explorerTree.SelectPath(e.Path);
            this.navigating = false;
        }

        private void NavControl_Search(object sender, SnapNavControl.SearchSubmittedEventArgs e)
        {
            if (this.snapshot != null)
            {
                this.ApplyFilter(e.SearchText);
            }
        }

        private void NavControl_AddToCache(object sender, EventArgs e)
        {
            this.fileFilterChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The files grid is refilled once its double click or key event has ended: refilled
        /// inside it, Mono's grid can keep a current cell of a removed row.
        /// </summary>
        private void FilesGrid_FolderOpened(object sender, FileEventArgs e)
        {
            this.BeginInvoke(new MethodInvoker(() => this.explorerTree.SelectItem(e.GetFile())));
        }

        /// <summary>
        /// Shows the file on its drive, if the drive is available.
        /// </summary>
        private void Grid_FileOpened(object sender, FileEventArgs e)
        {
            SnapGroup group = this.snapshot.SnapGroup;
            if (group.Location.WaitUntilAvailable(true, false) && !FileUtil.ShowInExplorer(Path.Combine(group.FullPath(), e.GetFile().RelativePath())))
            {
                CacheManager.PlayWarningBeep(false);
            }
        }

        /// <summary>
        /// Raised on the search thread, also when a search is stopped.
        /// </summary>
        private void FileSearch_ProcessFinished(object sender, EventArgs e)
        {
            this.BeginInvoke(new MethodInvoker(this.ShowSearchResults));
        }

        private void ShowSearchResults()
        {
            this.searchGrid.SetResults(this.fileSearch);
            this.OnStatusTextChanged(TextFormatter.FormatCount(UiText.ExplorerSearchCount(), this.fileSearch.matches.Count));
        }
    }
}
