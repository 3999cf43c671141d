/*
 * Shows a tree of storage locations, snapshot groups and snapshots as a flat, virtual-mode grid in
 * which each row i displays storageNodes[i]. SetRootGroups or ReloadAll sorts the roots into that
 * flat list, and DisplayListSorted sets the row count and rebuilds treeNodeMap, which maps each
 * underlying node object to its row. Cells are filled on demand by OnCellValueNeeded and styled by
 * OnCellFormatting. A row is shown only while all of its ancestors are checked. Menu, click and
 * selection actions reach the host through Add/Remove handler pairs. selectionChangedFlagDisable
 * keeps those reports quiet during rebuilds and programmatic moves.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using App.Archiving;
using App.Filtering;
using Core;
using DriveSnap.Providers;
using a;
using SnapshotEventArgs = App.Archiving.SnapshotEventArgs;

namespace DriveSnap
{
	public class FileStorageGridView : BetterGridView
	{

		/// <summary>
		/// Each value is the position of a bitmap in imageList; InitializeComponent adds seven
		/// placeholder bitmaps and key names in this same order, so a new member needs another
		/// image added there.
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

		/// <summary>
		/// These are assigned in ConfigureGrid from the positions the columns get when added; until
		/// then they are all zero.
		/// </summary>
		private int columnIndexImage;
		private int columnIndexCheck;
		private int columnIndexPath;
		private int columnIndexModificationDate;
		private int columnIndexFolderCount;
		private int columnIndexReferenceCount;
		private int columnIndexFileCount;
		private int columnIndexSize;
		private int columnIndexDuration;

		private ImageList imageList;
		/// <summary>
		/// Enabled only together with the reference count column, in one assignment in
		/// ShowReferenceCountColumn; each 5000 ms tick repaints the rows of running groups.
		/// </summary>
		private Timer updateTimer;

		private ContextMenuStrip contextMenuCheck;
		private ToolStripMenuItem contextMenuCheckCheckAll;
		private ToolStripMenuItem contextMenuCheckUncheckAll;
		private ContextMenuStrip contextMenuSnapshot;
		private ToolStripMenuItem contextMenuSnapshotOpenExplorer;
		private ToolStripMenuItem contextMenuSnapshotCopyLink;
		private ToolStripMenuItem contextMenuSnapshotUpdate;
		private ToolStripMenuItem contextMenuSnapshotDelete;
		private ToolStripMenuItem contextMenuSnapshotProperties;
		private ToolStripMenuItem contextMenuSnapshotRefresh;

		private System.ComponentModel.IContainer components;
		private EventHandler nodeSelected;
		private EventHandler rescanRequested;
		private EventHandler copyPathRequested;
		private EventHandler deleteRequested;
		private EventHandler propertiesRequested;
		private EventHandler refreshRequested;
		private EventHandler<SnapshotEventArgs> snapshotOpened;
		/// <summary>
		/// Last node reported through selectionChanged, so OnSelectionChanged skips repeats;
		/// SetCellSelectionState clears it to force a fresh report.
		/// </summary>
		private StorageNode selectedNode;
		/// <summary>
		/// While true, OnSelectionChanged does nothing and SetCellSelectionState makes no report;
		/// DisplayListSorted and the header-sort path set it and clear it again.
		/// </summary>
		private bool selectionChangedFlagDisable;
		private EventHandler<NodeEventArgs> selectionChanged;

		/// <summary>
		/// rootGroups is the input to every sort; storageNodes is the sorted flat list behind the
		/// rows; treeNodeMap is keyed by GetNode(), so a new StorageNode wrapping the same object
		/// still finds its row.
		/// </summary>
		private List<LocationBase> rootGroups = new List<LocationBase>();
		private List<StorageNode> storageNodes = new List<StorageNode>();
		private Dictionary<object, int> treeNodeMap = new Dictionary<object, int>();

		public FileStorageGridView()
		{
			// Only builds the components; ConfigureGrid must still run to create the columns and
			// attach the menu click handlers.
			InitializeComponent();
		}

		/// <summary>
		/// Creates the image list of blank 16x16 bitmaps, the update timer and two context menus,
		/// all owned by components; the menu clicks are attached later in ConfigureGrid, not here.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FileStorageGridView));
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.updateTimer = new System.Windows.Forms.Timer(this.components);
			this.contextMenuCheck = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.contextMenuCheckCheckAll = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuCheckUncheckAll = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuSnapshot = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.contextMenuSnapshotOpenExplorer = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuSnapshotCopyLink = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuSnapshotUpdate = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuSnapshotDelete = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuSnapshotProperties = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuSnapshotRefresh = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuCheck.SuspendLayout();
			this.contextMenuSnapshot.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// imageList
			// 
			for (int i = 0; i < 7; i++) this.imageList.Images.Add(new Bitmap(16, 16));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList.Images.SetKeyName(0, UiText.fgcgvNoImage);
			this.imageList.Images.SetKeyName(1, UiText.fgcgvFixedDrive);
			this.imageList.Images.SetKeyName(2, UiText.fgcgvRemovableDrive);
			this.imageList.Images.SetKeyName(3, UiText.fgcgvNetworkDrive);
			this.imageList.Images.SetKeyName(4, UiText.fgcgvRemovableDisk);
			this.imageList.Images.SetKeyName(5, UiText.fgcgvFolder);
			this.imageList.Images.SetKeyName(6, UiText.fgcgvSnapshot);
			// 
			// updateTimer
			// 
			this.updateTimer.Interval = 5000;
			this.updateTimer.Tick += new System.EventHandler(this.UpdateTimer);
			// 
			// contextMenuCheck
			// 
			this.contextMenuCheck.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.contextMenuCheckCheckAll,
			this.contextMenuCheckUncheckAll});
			this.contextMenuCheck.Name = UiText.fgcgvContextMenu;
			this.contextMenuCheck.ShowImageMargin = false;
			this.contextMenuCheck.Size = new System.Drawing.Size(110, 48);
			// 
			// contextMenuCheckCheckAll
			// 
			this.contextMenuCheckCheckAll.Name = UiText.fgcgvContextMenuCheckAll;
			this.contextMenuCheckCheckAll.Size = new System.Drawing.Size(109, 22);
			this.contextMenuCheckCheckAll.Text = UiText.fgcgvContextMenuCheckAllText;
			this.contextMenuCheckCheckAll.ToolTipText = UiText.fgcgvContextMenuCheckAllToolTipText;
			// 
			// contextMenuCheckUncheckAll
			// 
			this.contextMenuCheckUncheckAll.Name = UiText.fgcgvContextMenuUncheckAll;
			this.contextMenuCheckUncheckAll.Size = new System.Drawing.Size(109, 22);
			this.contextMenuCheckUncheckAll.Text = UiText.fgcgvContextMenuUncheckAllText;
			this.contextMenuCheckUncheckAll.ToolTipText = UiText.fgcgvContextMenuUncheckAllToolTipText;
			// 
			// contextMenuSnapshot
			// 
			this.contextMenuSnapshot.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.contextMenuSnapshotOpenExplorer,
			this.contextMenuSnapshotCopyLink,
			this.contextMenuSnapshotUpdate,
			this.contextMenuSnapshotDelete,
			this.contextMenuSnapshotProperties,
			this.contextMenuSnapshotRefresh});
			this.contextMenuSnapshot.Name = UiText.fgcgvContextMenuSnapshot;
			this.contextMenuSnapshot.ShowImageMargin = false;
			this.contextMenuSnapshot.Size = new System.Drawing.Size(106, 136);
			// 
			// contextMenuSnapshotOpenExplorer
			// 
			this.contextMenuSnapshotOpenExplorer.Name = UiText.fgcgvContextMenuSnapshotOpenExplorer;
			this.contextMenuSnapshotOpenExplorer.Size = new System.Drawing.Size(105, 22);
			this.contextMenuSnapshotOpenExplorer.Text = UiText.general_Open;
			this.contextMenuSnapshotOpenExplorer.ToolTipText = UiText.fgcgvContextMenuSnapshotOpenExplorerToolTipText;
			// 
			// contextMenuSnapshotCopyLink
			// 
			this.contextMenuSnapshotCopyLink.Name = UiText.fgcgvContextMenuSnapshotCopyLink;
			this.contextMenuSnapshotCopyLink.Size = new System.Drawing.Size(105, 22);
			this.contextMenuSnapshotCopyLink.Text = UiText.general_Copy;
			this.contextMenuSnapshotCopyLink.ToolTipText = UiText.fgcgvContextMenuSnapshotCopyLinkToolTipText;
			// 
			// contextMenuSnapshotUpdate
			// 
			this.contextMenuSnapshotUpdate.Name = UiText.fgcgvContextMenuSnapshotUpdate;
			this.contextMenuSnapshotUpdate.Size = new System.Drawing.Size(105, 22);
			this.contextMenuSnapshotUpdate.Text = UiText.fgcgvContextMenuSnapshotUpdateText;
			this.contextMenuSnapshotUpdate.ToolTipText = UiText.fgcgvContextMenuSnapshotUpdateToolTipText;
			// 
			// contextMenuSnapshotDelete
			// 
			this.contextMenuSnapshotDelete.Name = UiText.fgcgvContextMenuSnapshotDelete;
			this.contextMenuSnapshotDelete.Size = new System.Drawing.Size(105, 22);
			this.contextMenuSnapshotDelete.Text = UiText.general_Delete;
			this.contextMenuSnapshotDelete.ToolTipText = UiText.fgcgvContextMenuSnapshotDeleteToolTipText;
			// 
			// contextMenuSnapshotProperties
			// 
			this.contextMenuSnapshotProperties.Name = UiText.fgcgvContextMenuSnapshotProperties;
			this.contextMenuSnapshotProperties.Size = new System.Drawing.Size(105, 22);
			this.contextMenuSnapshotProperties.Text = UiText.generic_Properties;
			this.contextMenuSnapshotProperties.ToolTipText = UiText.general_PropertiesToolTipText;
			// 
			// contextMenuSnapshotRefresh
			// 
			this.contextMenuSnapshotRefresh.Name = UiText.fgcgvContextMenuSnapshotRefresh;
			this.contextMenuSnapshotRefresh.Size = new System.Drawing.Size(105, 22);
			this.contextMenuSnapshotRefresh.Text = UiText.general_Refresh;
			this.contextMenuSnapshotRefresh.ToolTipText = UiText.fgcgvContextMenuSnapshotRefreshToolTipText;
			this.contextMenuCheck.ResumeLayout(false);
			this.contextMenuSnapshot.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);

		}

		protected override void Dispose(bool disposing)
		{
			// The components container owns the image list, the timer and both context menus, so
			// disposing it disposes them.
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Used by SetCellSelectionState whenever it is given column -1.
		/// </summary>
		private int DefaultColumnIndex => columnIndexPath;

		/// <summary>
		/// Builds the columns in this order: check, image, path, modification date, the hidden
		/// reference count column, three narrow columns, then duration. With VirtualMode on, every
		/// value comes from OnCellValueNeeded. Each call attaches the menu handlers again, so it
		/// pairs with UnhookMenuEvents.
		/// </summary>
		internal void ConfigureGrid()
		{
			BackgroundColor = SystemColors.Control;
			DefaultCellStyle.BackColor = BackgroundColor;
			HorizontalScrollBar.Visible = false;
			RowTemplate.Height = 20;
			DoubleBuffered = true;
			VirtualMode = true;
			contextMenuCheckCheckAll.Click += ContextMenuCheckCheckAllClick;
			contextMenuCheckUncheckAll.Click += ContextMenuCheckUncheckAllClick;
			contextMenuSnapshotOpenExplorer.Click += ContextMenuSnapshotOpenExplorerClick;
			contextMenuSnapshotCopyLink.Click += ContextMenuSnapshotCopyLinkClick;
			contextMenuSnapshotUpdate.Click += ContextMenuSnapshotUpdateClick;
			contextMenuSnapshotDelete.Click += ContextMenuSnapshotDeleteClick;
			contextMenuSnapshotProperties.Click += ContextMenuSnapshotPropertiesClick;
			contextMenuSnapshotRefresh.Click += ContextMenuSnapshotRefreshClick;
			// Clearing first makes the indexes returned below start from zero.
			Rows.Clear();
			Columns.Clear();
			columnIndexCheck = AddColumn(UiText.fgcgvcgCheck);
			columnIndexImage = AddColumn(String.Empty, 24, DataGridViewImageCellLayout.Zoom);
			AddToolTip(columnIndexImage, false);
			Columns[columnIndexImage].Resizable = DataGridViewTriState.False;
			columnIndexPath = AddColumn(UiText.fgcgvcgPath, 200, UiText.fgcgvcgPathToolTip);
			columnIndexModificationDate = AddColumn(UiText.fgcgvcgModificationDate, 100, UiText.fgcgvcgModificationDateToolTip);
			SpareColumn spareColumn = new SpareColumn()
			{
				Width = 100,
				AutoSizeMode = DataGridViewAutoSizeColumnMode.None,
				MinimumWidth = 60,
				HeaderText = UiText.fgcgvcgPreview,
				ToolTipText = UiText.fgcgvcgPreviewToolTip,
				Visible = false
			};
			// The reference count column starts hidden and is shown only while active items exist,
			// as set by ShowReferenceCountColumn.
			columnIndexReferenceCount = Columns.Add(spareColumn);
			// Each helper adds a column and writes its index into the field passed by ref.
			GridColumnExtensions.AddFirstNarrowColumn(this, ref columnIndexFileCount);
			GridColumnExtensions.AddSecondNarrowColumn(this, ref columnIndexFolderCount);
			GridColumnExtensions.AddThirdNarrowColumn(this, ref columnIndexSize);
			columnIndexDuration = AddColumn(UiText.fgcgvcgDuration, 200, UiText.fgcgvcgDurationToolTip, DataGridViewContentAlignment.MiddleCenter);
			EnableColumnSorting(columnIndexPath);
			ShowSortGlyphs(true);
			RefreshNameColumn();
		}

		/// <summary>
		/// The private delegates below are exposed only through Add/Remove pairs; each Raise method
		/// passes an empty EventArgs and does nothing when there are no subscribers.
		/// </summary>
		internal void AddNodeSelectedHandler(EventHandler handler)
		{
			nodeSelected += handler;
		}

		internal void RemoveNodeSelectedHandler(EventHandler handler)
		{
			nodeSelected -= handler;
		}

		private void RaiseNodeSelected()
		{
			nodeSelected?.Invoke(this, new EventArgs());
		}

		internal void AddRescanRequestedHandler(EventHandler handler)
		{
			rescanRequested += handler;
		}

		internal void RemoveRescanRequestedHandler(EventHandler handler)
		{
			rescanRequested -= handler;
		}

		private void RaiseRescanRequested()
		{
			rescanRequested?.Invoke(this, new EventArgs());
		}

		internal void AddCopyPathRequestedHandler(EventHandler handler)
		{
			copyPathRequested += handler;
		}

		internal void RemoveCopyPathRequestedHandler(EventHandler handler)
		{
			copyPathRequested -= handler;
		}

		private void RaiseCopyPathRequested()
		{
			copyPathRequested?.Invoke(this, new EventArgs());
		}

		internal void AddDeleteRequestedHandler(EventHandler handler)
		{
			deleteRequested += handler;
		}

		internal void RemoveDeleteRequestedHandler(EventHandler handler)
		{
			deleteRequested -= handler;
		}

		private void RaiseDeleteRequested()
		{
			deleteRequested?.Invoke(this, new EventArgs());
		}

		internal void AddPropertiesRequestedHandler(EventHandler handler)
		{
			propertiesRequested += handler;
		}

		internal void RemovePropertiesRequestedHandler(EventHandler handler)
		{
			propertiesRequested -= handler;
		}

		private void RaisePropertiesRequested()
		{
			propertiesRequested?.Invoke(this, new EventArgs());
		}

		internal void AddRefreshRequestedHandler(EventHandler handler)
		{
			refreshRequested += handler;
		}

		internal void RemoveRefreshRequestedHandler(EventHandler handler)
		{
			refreshRequested -= handler;
		}

		private void RaiseRefreshRequested()
		{
			refreshRequested?.Invoke(this, new EventArgs());
		}

		/// <summary>
		/// The snapshot menu handlers only forward to events; subscribers find the target with
		/// GetCurrentNode, which is the clicked row because OnCellMouseClick selects it before
		/// showing the menu.
		/// </summary>
		private void ContextMenuSnapshotOpenExplorerClick(object sender, EventArgs e)
		{
			RaiseNodeSelected();
		}

		private void ContextMenuSnapshotCopyLinkClick(object sender, EventArgs e)
		{
			RaiseCopyPathRequested();
		}

		private void ContextMenuSnapshotUpdateClick(object sender, EventArgs e)
		{
			RaiseRescanRequested();
		}

		private void ContextMenuSnapshotDeleteClick(object sender, EventArgs e)
		{
			RaiseDeleteRequested();
		}

		private void ContextMenuSnapshotPropertiesClick(object sender, EventArgs e)
		{
			RaisePropertiesRequested();
		}

		private void ContextMenuSnapshotRefreshClick(object sender, EventArgs e)
		{
			RaiseRefreshRequested();
		}

		/// <summary>
		/// A click in the check column of a data row flips that node's checked state and then
		/// recomputes which rows are visible; header clicks (row -1) are ignored.
		/// </summary>
		protected override void OnCellContentClick(DataGridViewCellEventArgs e)
		{
			base.OnCellContentClick(e);
			if (e.ColumnIndex == columnIndexCheck)
			{
				if (e.RowIndex >= 0)
				{
					int rowIndex = e.RowIndex;
					StorageNode currentItem = storageNodes[rowIndex];
					currentItem.SetChecked(!currentItem.IsChecked());
					ReCalculateVisibleTreeNodes(true);
				}
			}
		}

		/// <summary>
		/// Applies SetChildrenChecked to every node in the flat list, then recomputes visibility.
		/// After checking all, the current row is scrolled to the top; the setter can throw, and
		/// the failure is swallowed, leaving the scroll position unchanged.
		/// </summary>
		internal void CheckAllRows(bool checkAll)
		{
			foreach (StorageNode node in storageNodes)
			{
				node.SetChildrenChecked(checkAll);
			}
			ReCalculateVisibleTreeNodes(true);
			if (checkAll)
			{
				if (CurrentRow != null)
				{
					try
					{
						FirstDisplayedScrollingRowIndex = CurrentRow.Index;
					}
					catch (Exception)
					{
					}
				}
			}

		}

		/// <summary>
		/// A row is visible only when every ancestor is checked. Example: location L checked, group
		/// G unchecked, snapshot S under G: S is hidden because its walk reaches G, while G stays
		/// visible. Root rows have no parent and are always visible.
		/// </summary>
		private void ReCalculateVisibleTreeNodes(bool repaint = true)
		{
			// Read before the loop so the original position is still known after rows are hidden.
			int currentRowIndex = CurrentCell != null ? CurrentCell.RowIndex : -1;
			int currentColumnIndex = CurrentCell != null ? CurrentCell.ColumnIndex : -1;
			foreach (DataGridViewRow dataGridViewRow in Rows)
			{
				StorageNode node = storageNodes[dataGridViewRow.Index];
				bool visible = true;
				StorageNode walk = null;
				for (walk = node.GetParent(); walk != null; walk = walk.GetParent())
				{
					if (!walk.IsChecked())
					{
						visible = false;
						break;
					}
				}
				dataGridViewRow.Visible = visible;
			}
			if (currentRowIndex >= 0 && (!Rows[currentRowIndex].Visible))
			{
				StorageNode currentItem = storageNodes[currentRowIndex];
				int newCurrentIndex = -1;
				// Starts at the hidden node itself and climbs parents until a visible row is
				// found; a root is always visible, which ends the walk, and the column is kept
				// when reselecting.
				do
				{
					newCurrentIndex = GetTreeNodeIndex(currentItem);
					if (Rows[newCurrentIndex].Visible)
						break;
					currentItem = currentItem.GetParent();
				} while (true);

				if ((newCurrentIndex >= 0) && (newCurrentIndex != currentRowIndex))
					SetCellSelectionState(newCurrentIndex, currentColumnIndex);
			}
			// ApplySortParams runs only when repaint is requested; the path column is re-measured
			// in every case because the set of visible rows changed.
			if (repaint)
				ApplySortParams();
			RefreshNameColumn();
		}

		/// <summary>
		/// Returns null when there is no current row or its index is outside storageNodes.
		/// </summary>
		internal StorageNode GetCurrentNode()
		{
			StorageNode currentItem = null;
			if (CurrentRow != null && CurrentRow.Index >= 0 && CurrentRow.Index < storageNodes.Count)
			{
				currentItem = storageNodes[CurrentRow.Index];
			}
			return currentItem;
		}

		/// <summary>
		/// For a check cell with children, the tooltip uses the file wording for locations and the
		/// directory wording for groups, with the child count formatted in; a check cell without
		/// children gets an empty tooltip. The image column shows the node's own tooltip, or a
		/// fallback, and adds a notice when the location is not available. The duration column
		/// shows a tooltip only for snapshots whose duration is above TimeSpan.MinValue.
		/// </summary>
		protected override void OnCellToolTipTextNeeded(DataGridViewCellToolTipTextNeededEventArgs e)
		{
			if (CheckCellCoords(e.RowIndex, e.ColumnIndex))
			{
				StorageNode currentItem = storageNodes[e.RowIndex];
				if (e.ColumnIndex == columnIndexCheck)
				{
					int childrenCount = currentItem.GetChildrenCount();
					if (childrenCount > 0)
					{
						if (currentItem.GetNode() is LocationBase)
						{
							e.ToolTipText = UiText.fgcgvCheckCellInfo + TextFormatter.Format(UiText.fgcgvCheckCellInfoFile, childrenCount) + UiText.fgcgvCheckCellInfoSeparator;
							return;
						}
						if (currentItem.GetNode() is SnapGroup)
						{
							e.ToolTipText = UiText.fgcgvCheckCellInfo + TextFormatter.Format(UiText.fgcgvCheckCellInfoDirectory, childrenCount) + UiText.fgcgvCheckCellInfoSeparator;
							return;
						}
					}
					else
					{
						e.ToolTipText = string.Empty;
						return;
					}
				}
				else if (e.ColumnIndex == columnIndexImage)
				{
					e.ToolTipText = currentItem.GetToolTipText() ?? UiText.fgcgvcgCheck;
					if (currentItem.GetNode() is LocationBase location && !location.IsAvailable)
					{
						e.ToolTipText += UiText.fgcgvSelectedNodeHasBeenDeleted;
						return;
					}
				}
				else if (e.ColumnIndex == columnIndexDuration)
				{
					TimeSpan duration = currentItem.GetDuration();
					if (currentItem.GetNode() is Snapshot && duration > TimeSpan.MinValue)
					{
						e.ToolTipText = UiText.fgcgvcgDuration + ": " + DateTimeFormatter.FormatDuration(duration, true);
					}
				}
			}
		}

		/// <summary>
		/// Rejects header indexes (-1) and any row beyond either Rows or storageNodes, so a request
		/// for a row that the list no longer holds is ignored.
		/// </summary>
		private bool CheckCellCoords(int rowIndex, int columnIndex)
		{
			return rowIndex < Rows.Count && rowIndex >= 0 && columnIndex < Columns.Count && columnIndex >= 0 && storageNodes != null && rowIndex < storageNodes.Count;
		}

		internal void Repaint()
		{
			Invalidate();
		}

		/// <summary>
		/// Acts on the current node rather than on e.RowIndex. A snapshot opens from any column;
		/// other nodes raise NodeSelected only from the path or image column.
		/// </summary>
		protected override void OnCellDoubleClick(DataGridViewCellEventArgs e)
		{
			if (!CheckCellCoords(e.RowIndex, e.ColumnIndex))
			{
				return;
			}
			if (e.RowIndex >= 0 && storageNodes.Count > e.RowIndex)
			{
				StorageNode currentItem = GetCurrentNode();
				if (currentItem != null)
				{
					if (currentItem.GetNode() is Snapshot snapshot)
					{
						RaiseSnapshotOpened(snapshot);
					}
					else if (e.ColumnIndex == columnIndexPath || e.ColumnIndex == columnIndexImage)
					{
						RaiseNodeSelected();
					}
				}
			}
			base.OnCellDoubleClick(e);
		}

		internal void AddSnapshotOpenedHandler(EventHandler<SnapshotEventArgs> handler)
		{
			snapshotOpened += handler;
		}

		internal void RemoveSnapshotOpenedHandler(EventHandler<SnapshotEventArgs> handler)
		{
			snapshotOpened -= handler;
		}

		/// <summary>
		/// The Snapshot overload wraps the snapshot in SnapshotEventArgs before invoking.
		/// </summary>
		private void RaiseSnapshotOpened(SnapshotEventArgs e) => snapshotOpened?.Invoke(this, e);

		private void RaiseSnapshotOpened(Snapshot e) => RaiseSnapshotOpened(new SnapshotEventArgs(e));

		/// <summary>
		/// The prefix repeats the tab indent once per level and adds a folder marker for snapshots
		/// or a file marker for other indented nodes. Example: a snapshot at indent 2 shows tab,
		/// tab, folder marker, then its name. Only the path column uses it.
		/// </summary>
		protected override void OnCellValueNeeded(DataGridViewCellValueEventArgs e)
		{
			if (CheckCellCoords(e.RowIndex, e.ColumnIndex))
			{
				DataGridViewCell cell = Rows[e.RowIndex].Cells[e.ColumnIndex];
				StorageNode currentItem = storageNodes[e.RowIndex];
				int indent = currentItem.GetIndent();
				string prefix = string.Empty;
				while (indent-- > 0)
				{
					prefix += UiText.md_TabIndent;
				}
				if (currentItem.GetIndent() > 0)
				{
					if (currentItem.GetNode() is Snapshot)
						prefix += UiText.md_FolderIndent;
					else
						prefix += UiText.md_FileIndent;
				}
				// A node with children shows the select-all text while unchecked and the unselect
				// text while checked; leaf rows stay blank.
				if (e.ColumnIndex == columnIndexCheck)
				{
					if (currentItem.GetChildrenCount() > 0)
					{
						bool check = !currentItem.IsChecked();
						e.Value = check ? UiText.fgcgvcgCheckSelectAll : UiText.fgcgvcgCheckUnSelectAny;
					}
					else
					{
						e.Value = string.Empty;
					}
				}
				else if (e.ColumnIndex == columnIndexImage)
				{
					// The first matching type wins, so RemovableVolume is tested before the other
					// types, and its Removable flag picks between the two drive images.
					if (currentItem.GetNode() is RemovableVolume removableVolume)
					{
						int index = removableVolume.Removable ? (int)ImageListIndex.RemovableDrive : (int)ImageListIndex.FixedDrive;
						e.Value = imageList.Images[index];
					}
					else if (currentItem.GetNode() is FixedVolume)
					{
						e.Value = imageList.Images[(int)ImageListIndex.RemovableDisk];
					}
					else if (currentItem.GetNode() is FolderLocation)
					{
						e.Value = imageList.Images[(int)ImageListIndex.NetworkDrive];
					}
					else if (currentItem.GetNode() is SnapGroup)
					{
						e.Value = imageList.Images[(int)ImageListIndex.Folder];
					}
					else if (currentItem.GetNode() is Snapshot)
					{
						e.Value = imageList.Images[(int)ImageListIndex.Snapshot];
					}
					else
					{
						e.Value = imageList.Images[(int)ImageListIndex.NoImage];
					}
				}
				else if (e.ColumnIndex == columnIndexPath)
				{
					e.Value = prefix + currentItem.GetName();
				}
				else if (e.ColumnIndex == columnIndexModificationDate)
				{
					DateTime modificationDate = currentItem.GetModificationDate();
					// DateTime.MaxValue is shown as a blank cell.
					e.Value = modificationDate < DateTime.MaxValue ? DateTimeFormatter.FormatTimeOnly(modificationDate) : string.Empty;
				}
				else if (e.ColumnIndex == columnIndexReferenceCount)
				{
					// A negative count gives no value; instead the cell background follows the
					// availability of the row's root, which is cast to LocationBase. Because the
					// value stays null, OnCellFormatting skips this cell and does not override
					// that color.
					int refCount = currentItem.GetReferenceCount();
					if (refCount >= 0)
					{
						e.Value = refCount;
					}
					else
					{
						LocationBase location = currentItem.GetRoot().GetNode() as LocationBase;
						cell.Style.BackColor = location.IsAvailable ? BackgroundColor : CacheManager.AppOptions.ColorScheme.UnavailableBackColor;
					}
				}
				else if (e.ColumnIndex == columnIndexFileCount)
				{
					// Counts, size and duration are returned raw; OnCellFormatting turns negative
					// values into blanks and formats the rest, and header sorting reads the same
					// getters.
					e.Value = currentItem.GetFileCount();
				}
				else if (e.ColumnIndex == columnIndexFolderCount)
				{
					e.Value = currentItem.GetFolderCount();
				}
				else if (e.ColumnIndex == columnIndexSize)
				{
					e.Value = currentItem.GetSize();
				}
				else if (e.ColumnIndex == columnIndexDuration)
				{
					e.Value = currentItem.GetDuration();
				}

			}
		}

		/// <summary>
		/// Moves the current cell to the path column before hiding, so it is not left in a hidden
		/// column; the timer runs exactly while the column is shown.
		/// </summary>
		private void ShowReferenceCountColumn(bool show)
		{
			if (show == false && CurrentCell != null && CurrentCell.ColumnIndex == columnIndexReferenceCount)
			{
				CurrentCell = Rows[CurrentCell.RowIndex].Cells[columnIndexPath];
			}
			updateTimer.Enabled = Columns[columnIndexReferenceCount].Visible = show;
		}

		/// <summary>
		/// updateTimer.Enabled serves as the record of whether the column is shown: it is shown
		/// when active items appear and hidden when they drop to zero. The group's row is then
		/// found through a new wrapper keyed by the group itself; a group without a row causes no
		/// repaint.
		/// </summary>
		internal void HighlightNode(SnapGroup group)
		{
			int referenceCount = CacheManager.CountActiveItems();
			if (referenceCount > 0 && !updateTimer.Enabled)
			{
				ShowReferenceCountColumn(true);
				RefreshNameColumn();

			}
			else if (referenceCount == 0 && updateTimer.Enabled)
			{
				ShowReferenceCountColumn(false);
				RefreshNameColumn();
			}

			int rowIndex = GetTreeNodeIndex(new StorageNode(group));
			if (rowIndex >= 0)
			{
				InvalidateRow(rowIndex);
			}
		}

		/// <summary>
		/// Runs only for non-null values. The background follows priority: unavailable root, then a
		/// running group drawn in lime, then the normal background. The check column keeps its own
		/// text color.
		/// </summary>
		protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
		{
			if (e.Value != null)
			{
				if (!CheckCellCoords(e.RowIndex, e.ColumnIndex))
				{
					return;
				}

				StorageNode storageNode = storageNodes[e.RowIndex];
				DataGridViewCell dataGridViewCell = Rows[e.RowIndex].Cells[e.ColumnIndex];
				LocationBase location = storageNode.GetRoot().GetNode() as LocationBase;
				if (!location.IsAvailable)
				{
					dataGridViewCell.Style.BackColor = CacheManager.AppOptions.ColorScheme.UnavailableBackColor;
				}
				else
				{
					if (storageNode.GetNode() is SnapGroup group)
					{
						if (group.IsRunning)
						{
							dataGridViewCell.Style.BackColor = Color.Lime;
							dataGridViewCell.Style.SelectionBackColor = (this.Focused) ? focusedSelectionBackColor : Color.CornflowerBlue;
						}
						else
						{
							dataGridViewCell.Style.BackColor = BackgroundColor;
							dataGridViewCell.Style.SelectionBackColor = (this.Focused) ? focusedSelectionBackColor : Color.Empty;
						}
					}
					else
					{
						dataGridViewCell.Style.BackColor = BackgroundColor;
					}
				}
				if (e.ColumnIndex != columnIndexCheck)
				{
					dataGridViewCell.Style.ForeColor = textColor;
				}
				if ((e.ColumnIndex == columnIndexFileCount) || (e.ColumnIndex == columnIndexFolderCount))
				{
					// Only int values below zero are blanked here; other counts pass through to
					// the base formatting.
					if (e.Value is int && (int)e.Value < 0)
					{
						e.Value = string.Empty;
						e.FormattingApplied = true;
					}
				}
				else if (e.ColumnIndex == columnIndexSize)
				{
					// Only a non-negative long is formatted as a byte size with one decimal; any
					// other value becomes blank, and formatting is marked applied in both cases.
					if (e.Value is long size && size >= 0)
					{
						e.Value = FileUtil.FormatByteSize((double)size, 1);
					}
					else
					{
						e.Value = string.Empty;
					}
					e.FormattingApplied = true;
				}
				else if (e.ColumnIndex == columnIndexDuration)
				{
					if ((e.Value != null) && (e.Value is TimeSpan timeSpan))
					{
						e.Value = timeSpan < TimeSpan.Zero ? string.Empty : DateTimeFormatter.FormatShortDuration(timeSpan, true);
						e.FormattingApplied = true;
					}
				}
			}
			base.OnCellFormatting(e);
		}

		/// <summary>
		/// Remembers the current node and column, re-sorts by the clicked column, redisplays the
		/// list and reselects the same node at its new row through treeNodeMap.
		/// ReverseColumnSortParams runs before the column test, so it also runs for columns that
		/// are not sortable, such as the check column.
		/// </summary>
		protected override void OnColumnHeaderMouseClick(DataGridViewCellMouseEventArgs e)
		{
			SuspendDrawing();
			base.OnColumnHeaderMouseClick(e);
			StorageNode storageNode = null;
			int columnIndex = -1;
			if (CurrentRow != null && CurrentRow.Index >= 0 && CurrentRow.Index < storageNodes.Count)
			{
				storageNode = storageNodes[CurrentRow.Index];
				columnIndex = CurrentCell.ColumnIndex;
			}
			ReverseColumnSortParams(e.ColumnIndex);
			bool success = true;
			if (e.ColumnIndex == columnIndexImage)
			{
				// Path plus separator plus name is the same key SetRootGroups uses for the initial
				// order.
				SortBy((node => node.GetPath() + UiText.SortKeySeparator + node.GetName()));
			}
			else if (e.ColumnIndex == columnIndexPath)
			{
				SortBy((node => node.GetName()));
			}
			else if (e.ColumnIndex == columnIndexModificationDate)
			{
				SortBy((node => node.GetModificationDate()));
			}
			else if (e.ColumnIndex == columnIndexReferenceCount)
			{
				SortBy((node => node.GetReferenceCount()));
			}
			else if (e.ColumnIndex == columnIndexFileCount)
			{
				SortBy((node => node.GetFileCount()));
			}
			else if (e.ColumnIndex == columnIndexFolderCount)
			{
				SortBy((node => node.GetFolderCount()));
			}
			else if (e.ColumnIndex == columnIndexSize)
			{
				SortBy((node => node.GetSize()));
			}
			else if (e.ColumnIndex == columnIndexDuration)
			{
				SortBy((node => node.GetDuration()));
			}
			else
			{
				success = false;
			}
			if (success)
			{
				// resetState is false, so the list SortBy just stored in storageNodes is displayed
				// and the argument is not used.
				DisplayListSorted(storageNodes, false, false, false);
				if (storageNode != null && treeNodeMap.ContainsKey(storageNode.GetNode()))
				{
					int currentIndex = treeNodeMap[storageNode.GetNode()];
					selectionChangedFlagDisable = true;
					// The node has not changed, only its row, so no selection report is made.
					SetCellSelectionState(currentIndex, columnIndex);
					selectionChangedFlagDisable = false;
				}
				ReCalculateVisibleTreeNodes(true);
			}
			ResumeDrawing(true);
		}

		/// <summary>
		/// Replaces storageNodes; treeNodeMap and the row count stay out of date until
		/// DisplayListSorted runs.
		/// </summary>
		private void SortBy<T>(Func<StorageNode, T> keySelector)
		{
			// SortWithSubdirectories takes a descending flag, hence the negation of IsAscendingSort.
			// Children stay grouped under their parent.
			storageNodes = StorageNode.SortWithSubdirectories(rootGroups, keySelector, !sortParams.IsAscendingSort);
		}

		/// <summary>
		/// Invalidates only the modification date cell of each row, then re-measures the path
		/// column.
		/// </summary>
		internal void RefreshAllCells()
		{
			for (int rowIndex = 0; rowIndex < Rows.Count; rowIndex++)
			{
				InvalidateModificationDateCell(rowIndex);
			}
			RefreshNameColumn();
		}

		private void InvalidateModificationDateCell(int rowIndex)
		{

			if (rowIndex >= 0)
				InvalidateCell(columnIndexModificationDate, rowIndex);
		}

		/// <summary>
		/// Detaches the handlers attached in ConfigureGrid and leaves selection reports switched
		/// off until DisplayListSorted or a header sort clears the flag again.
		/// </summary>
		internal void UnhookMenuEvents()
		{
			this.selectionChangedFlagDisable = true;
			contextMenuCheckCheckAll.Click -= ContextMenuCheckCheckAllClick;
			contextMenuCheckUncheckAll.Click -= ContextMenuCheckUncheckAllClick;
			contextMenuSnapshotOpenExplorer.Click -= ContextMenuSnapshotOpenExplorerClick;
			contextMenuSnapshotCopyLink.Click -= ContextMenuSnapshotCopyLinkClick;
			contextMenuSnapshotUpdate.Click -= ContextMenuSnapshotUpdateClick;
			contextMenuSnapshotDelete.Click -= ContextMenuSnapshotDeleteClick;
			contextMenuSnapshotProperties.Click -= ContextMenuSnapshotPropertiesClick;
			contextMenuSnapshotRefresh.Click -= ContextMenuSnapshotRefreshClick;
		}

		private void ContextMenuCheckCheckAllClick(object sender, EventArgs e)
		{
			CheckAllRows(true);
		}

		private void ContextMenuCheckUncheckAllClick(object sender, EventArgs e)
		{
			CheckAllRows(false);
		}

		/// <summary>
		/// In virtual mode Rows.Clear plus AddRows only sets the row count; cell contents come from
		/// OnCellValueNeeded. Unless resetState is true, the list argument is ignored and the
		/// already sorted storageNodes is shown. SortBy must therefore run first.
		/// </summary>
		private void DisplayListSorted(List<StorageNode> list, bool selectFirstIndex = true, bool refreshNameColumn = true, bool resetState = false)
		{
			SuspendDrawing();
			SetFilterText(string.Empty);
			this.selectionChangedFlagDisable = true;
			// The flag is already set, so selection changes caused by clearing do not reach
			// subscribers.
			Rows.Clear();

			if (resetState)
			{
				storageNodes = list;
				// The new list is in load order, so the sort state is reset to column -1,
				// ascending.
				SetColumnSortParams(-1, true);
			}
			AddRows(storageNodes.Count);
			RebuildTreeNodeSearchMap();
			if (refreshNameColumn)
			{
				RefreshNameColumn();
			}
			selectionChangedFlagDisable = false;
			// The flag is cleared before this step, so selecting row 0 is reported to subscribers.
			if (selectFirstIndex && Rows.Count > 0)
				SetCellSelectionState(0, -1);
			// Only a reset recomputes visibility here; the header-sort path does it itself after
			// reselecting.
			if (resetState)
				ReCalculateVisibleTreeNodes(false);
			ResumeDrawing(false);
		}

		/// <summary>
		/// Dictionary.Add throws on a duplicate key, so each underlying node object may appear only
		/// once in storageNodes.
		/// </summary>
		private void RebuildTreeNodeSearchMap()
		{
			treeNodeMap.Clear();
			for (int i = 0; i < storageNodes.Count; i++)
			{
				treeNodeMap.Add(storageNodes[i].GetNode(), i);
			}
		}

		internal void ReloadAll(bool selectFirstIndex = true)
		{
			SetRootGroups(CacheManager.Sources, selectFirstIndex);
		}

		/// <summary>
		/// Hides the reference count column and stops the timer; HighlightNode shows it again when
		/// active items appear. The scroll position and current node are taken before the reload.
		/// When selectFirstIndex is false, both are restored, and the old node is reselected; if it
		/// is gone, its nearest ancestor still in the list is selected. Example: a deleted snapshot
		/// whose group remains causes the group to be selected.
		/// </summary>
		internal void SetRootGroups(List<LocationBase> groups, bool selectFirstIndex = true)
		{
			ShowReferenceCountColumn(false);
			rootGroups = groups;
			SuspendDrawing();
			int currentRow = FirstDisplayedScrollingRowIndex;
			StorageNode storageNode = GetCurrentNode();
			DisplayListSorted(StorageNode.SortWithSubdirectories(rootGroups, node => node.GetPath() + UiText.SortKeySeparator + node.GetName(), false), selectFirstIndex, true, true);

			if (!selectFirstIndex)
			{
				if ((currentRow >= 0) && (currentRow < RowCount))
				{
					try
					{
						FirstDisplayedScrollingRowIndex = currentRow;
					}
					catch (Exception)
					{
					}
				}

				while ((storageNode != null) && (EnsureNodeVisible(storageNode) < 0))
				{
					storageNode = storageNode.GetParent();
				}
			}

			ResumeDrawing(true);
		}

		/// <summary>
		/// Reports a non-null node only when it differs from selectedNode; a missing current node
		/// is reported as null every time.
		/// </summary>
		protected override void OnSelectionChanged(EventArgs e)
		{
			if (!selectionChangedFlagDisable)
			{
				StorageNode node = GetCurrentNode();
				if (node != null)
				{
					if (node != selectedNode)
					{
						selectedNode = node;
						RaiseSelectionChanged(node);
					}
				}
				else
				{
					RaiseSelectionChanged(new NodeEventArgs(null));
				}
			}
		}

		/// <summary>
		/// Space in the check column sets the children of a node that has any to the opposite of
		/// its checked state; visibility is recomputed in every case.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if ((e.KeyCode == Keys.Space) && (CurrentCell != null) && (CurrentCell.ColumnIndex == columnIndexCheck) && CheckCellCoords(CurrentCell.RowIndex, CurrentCell.ColumnIndex))
			{
				StorageNode currentItem = GetCurrentNode();
				if (currentItem != null)
				{
					if (currentItem.GetChildrenCount() > 0)
					{
						currentItem.SetChildrenChecked(!currentItem.IsChecked());
					}
				}
				ReCalculateVisibleTreeNodes(true);
			}
		}

		/// <summary>
		/// Right-clicking selects the clicked cell first. The check column opens the check menu;
		/// the path or image column opens the snapshot menu. The Update item is removed every time
		/// and inserted again at position 2, after Open and Copy, only for location rows.
		/// </summary>
		protected override void OnCellMouseClick(DataGridViewCellMouseEventArgs e)
		{
			base.OnCellMouseClick(e);
			if (e.Button == MouseButtons.Right)
			{
				if (e.RowIndex >= 0)
				{
					SetCellSelectionState(e.RowIndex, e.ColumnIndex);
					if (e.ColumnIndex == columnIndexCheck)
					{
						contextMenuCheck.Show(Cursor.Position.X, Cursor.Position.Y);
					}
					else if (e.ColumnIndex == columnIndexPath || e.ColumnIndex == columnIndexImage)
					{
						StorageNode currentItem = GetCurrentNode();
						if (currentItem != null)
						{
							contextMenuSnapshot.Items.Remove(contextMenuSnapshotUpdate);
							if (currentItem.GetNode() is LocationBase)
							{
								contextMenuSnapshot.Items.Insert(2, contextMenuSnapshotUpdate);
							}
							contextMenuSnapshot.Show(Cursor.Position.X, Cursor.Position.Y);
						}
					}
				}
			}
		}

		/// <summary>
		/// Column -1 means the path column, and a negative row does nothing. Clearing selectedNode
		/// makes OnSelectionChanged report even when the node is the same one.
		/// </summary>
		private void SetCellSelectionState(int rowIndex, int columnIndex = -1)
		{
			if (columnIndex == -1)
			{
				columnIndex = DefaultColumnIndex;
			}
			if (rowIndex >= 0)
			{
				base.SelectCell(rowIndex, columnIndex, true);
				if (!selectionChangedFlagDisable)
				{
					selectedNode = null;
					OnSelectionChanged(new EventArgs());
				}
			}
		}

		/// <summary>
		/// A snapshot gives its group, a group gives itself, and a location gives its group only
		/// when it has exactly one; every other case returns null.
		/// </summary>
		internal SnapGroup GetSelectedFolder()
		{
			SnapGroup snapGroup = null;
			StorageNode currentItem = GetCurrentNode();
			if (currentItem != null)
			{
				if (currentItem.GetNode() is Snapshot snapshot)
				{
					snapGroup = snapshot.SnapGroup;
				}
				else if (currentItem.GetNode() is SnapGroup group)
				{
					snapGroup = group;
				}
				else
				{
					LocationBase location = currentItem.GetNode() as LocationBase;
					if (location != null && location.SnapGroups.Count == 1)
						snapGroup = location.SnapGroups[0];
				}
			}
			return snapGroup;
		}

		/// <summary>
		/// Scans the sorted list among nodes with the same parent node, or among roots. It returns
		/// the sibling just before the current node, or the parent when the current node is first.
		/// Example: siblings A, B, C under P: current B gives A, and current A gives P. The first
		/// root gives null.
		/// </summary>
		internal StorageNode FindPreviousNode()
		{
			StorageNode previousItem = null;
			StorageNode currentItem = GetCurrentNode();
			if (currentItem != null)
			{
				foreach (StorageNode node in storageNodes)
				{
					if (node.GetParent() == null && currentItem.GetParent() == null || node.GetParent() != null && currentItem.GetParent() != null && node.GetParent().GetNode() == currentItem.GetParent().GetNode())
					{
						if (node.GetNode() == currentItem.GetNode())
						{
							if (previousItem != null)
							{
								break;
							}
							previousItem = currentItem.GetParent();
							break;
						}
						previousItem = node;
					}
				}
			}
			return previousItem;
		}

		/// <summary>
		/// Returns the row index, or -1 when the node's object has no row. A hidden row leads to
		/// SetExpanded on the target and a visibility pass before the row is selected.
		/// </summary>
		internal int EnsureNodeVisible(StorageNode target)
		{
			int index = GetTreeNodeIndex(target);
			if (index >= 0)
			{
				if (!Rows[index].Visible)
				{
					target.SetExpanded();
					ReCalculateVisibleTreeNodes(true);
				}
				SetCellSelectionState(index, -1);
			}
			return index;
		}

		internal int EnsureGroupVisible(LocationBase target)
		{
			// Each wrapper builds a new StorageNode only to look up the row keyed by the wrapped
			// object.
			return EnsureNodeVisible(new StorageNode(target));
		}

		internal int EnsureFolderVisible(SnapGroup target)
		{
			return EnsureNodeVisible(new StorageNode(target));
		}

		internal int EnsureSnapshotVisible(Snapshot target)
		{
			return EnsureNodeVisible(new StorageNode(target));
		}

		/// <summary>
		/// Returns -1 for null or for a node whose object has no entry in treeNodeMap.
		/// </summary>
		private int GetTreeNodeIndex(StorageNode target)
		{
			if ((target != null) && treeNodeMap.ContainsKey(target.GetNode()))
			{
				return treeNodeMap[target.GetNode()];
			}
			return -1;
		}

		internal void RefreshNameColumn()
		{
			// Called after any change to the rows or to the grid size, so the path column width
			// follows the current content.
			RecalculateColSize(columnIndexPath);
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			RefreshNameColumn();
		}

		internal void AddSelectionChangedHandler(EventHandler<NodeEventArgs> handler)
		{
			selectionChanged += handler;
		}

		internal void RemoveSelectionChangedHandler(EventHandler<NodeEventArgs> handler)
		{
			selectionChanged -= handler;
		}

		private void RaiseSelectionChanged(NodeEventArgs e) => selectionChanged?.Invoke(this, e);

		private void RaiseSelectionChanged(StorageNode e) => RaiseSelectionChanged(new NodeEventArgs(e));

		/// <summary>
		/// Repaints only the rows of running groups, so their lime background and values stay
		/// current; groups without a row are skipped.
		/// </summary>
		private void UpdateTimer(object sender, EventArgs e)
		{
			foreach (LocationBase location in rootGroups)
			{
				foreach (SnapGroup group in location.SnapGroups)
				{
					if (group.IsRunning)
					{
						int rowIndex = GetTreeNodeIndex(new StorageNode(group));
						if (rowIndex >= 0)
						{
							InvalidateRow(rowIndex);
						}
					}
				}
			}
		}

		internal void ApplyToolTipSettings()
		{
			// One setting drives the tooltips of both menus and of the grid cells.
			this.contextMenuCheck.ShowItemToolTips = this.contextMenuSnapshot.ShowItemToolTips = this.ShowCellToolTips = CacheManager.Settings.ShowToolTips;
			Invalidate();
		}
	}
}
