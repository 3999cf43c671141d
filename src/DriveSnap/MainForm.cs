using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using a;
using App.Archiving;
using Core;
using DriveSnap.Providers;

namespace DriveSnap
{
	/// <summary>
	/// The main window: the catalogue of locations, folders and snapshots, the commands that open
	/// every other screen, the status line and the notification balloon.
	/// </summary>
	internal class MainForm : Form
	{
		/// <summary>
		/// The one main window; read from worker threads, so AskYesNo and ShowBalloon marshal to the UI thread.
		/// </summary>
		internal static MainForm Instance;

		internal readonly FileStorageGridView storageGrid;

		private readonly MenuStrip mainMenu;

		private readonly ToolStripStatusLabel statusLabel;

		private readonly NotifyIcon notifyIcon;

		/// <summary>
		/// The views that open again at start-up when they were open at the end, each made from
		/// its saved document.
		/// </summary>
		private static readonly Dictionary<string, Func<string, View>> Reopened = new Dictionary<string, Func<string, View>>
		{
			{ nameof(SnapExplorerView), document => new SnapExplorerView { Parameters = new SearchOptions(document) } },
		};

		internal MainForm()
		{
			this.Text = Generic.Name_Product;
			this.ClientSize = new Size(900, 560);
			this.mainMenu = new MenuStrip();
			ToolStripMenuItem fileMenu = new ToolStripMenuItem(UiText.MainMenuFile());
			fileMenu.DropDownItems.Add(UiText.MainMenuAddShare(), null, this.AddShare);
			fileMenu.DropDownItems.Add(UiText.MainMenuAddFolder(), null, this.AddFolder);
			fileMenu.DropDownItems.Add(UiText.MainMenuRename(), null, this.RenameLocation);
			fileMenu.DropDownItems.Add(UiText.MainMenuExport(), null, this.Export);
			fileMenu.DropDownItems.Add(new ToolStripSeparator());
			fileMenu.DropDownItems.Add(UiText.MainMenuExit(), null, (s, e) => this.Close());
			ToolStripMenuItem viewMenu = new ToolStripMenuItem(UiText.MainMenuView());
			viewMenu.DropDownItems.Add(UiText.MainMenuCompare(), null, (s, e) => this.OpenView(new SnapDiffView()));
			viewMenu.DropDownItems.Add(UiText.MainMenuDuplicates(), null, (s, e) => this.OpenView(new SnapDupView { Parameters = new DupSelection() }));
			viewMenu.DropDownItems.Add(UiText.MainMenuSearch(), null, (s, e) => this.OpenView(new SearchHost()));
			this.mainMenu.Items.Add(fileMenu);
			this.mainMenu.Items.Add(viewMenu);
			this.storageGrid = new FileStorageGridView { Dock = DockStyle.Fill };
			StatusStrip statusStrip = new StatusStrip();
			this.statusLabel = new ToolStripStatusLabel { Spring = true, TextAlign = ContentAlignment.MiddleLeft };
			statusStrip.Items.Add(this.statusLabel);
			this.Controls.Add(this.storageGrid);
			this.Controls.Add(statusStrip);
			this.Controls.Add(this.mainMenu);
			this.MainMenuStrip = this.mainMenu;
			this.notifyIcon = new NotifyIcon { Text = Generic.Name_Product, Icon = this.Icon, Visible = true };
			this.storageGrid.ConfigureGrid();
			this.storageGrid.ApplyToolTipSettings();
			this.storageGrid.ReloadAll();
			this.storageGrid.AddNodeSelectedHandler(this.OpenSelected);
			this.storageGrid.AddSnapshotOpenedHandler((s, e) => this.OpenExplorer(e.Snapshot()));
			this.storageGrid.AddRescanRequestedHandler(this.RescanSelected);
			this.storageGrid.AddCopyPathRequestedHandler(this.CopySelectedPath);
			this.storageGrid.AddDeleteRequestedHandler(this.DeleteSelected);
			this.storageGrid.AddPropertiesRequestedHandler(this.EditSelected);
			this.storageGrid.AddRefreshRequestedHandler((s, e) => this.storageGrid.ReloadAll(false));
			ScheduleService.SnapStarted += this.SnapStarted;
			ScheduleService.SnapCompleted += this.SnapCompleted;
			CacheManager.AddMessageListener(this.MessagePublished);
			this.Shown += (s, e) =>
			{
				SplashScreen.CloseSplash();
				foreach (SessionState state in PreferenceStore.GetReopenStates().Where(saved => Reopened.ContainsKey(saved.TypeName)))
				{
					View view = Reopened[state.TypeName](state.Document);
					view.viewState = state;
					this.OpenView(view);
				}
			};
			Instance = this;
		}

		/// <summary>
		/// Whether the notification balloon may show: only once the main window exists.
		/// </summary>
		internal static bool CanShowBalloon()
		{
			return Instance != null && !Instance.IsDisposed;
		}

		/// <summary>
		/// Asks yes or no, for example whether to retry after connecting a device.
		/// </summary>
		internal bool AskYesNo(Form owner, string text)
		{
			if (this.InvokeRequired)
			{
				return (bool)this.Invoke(new Func<Form, string, bool>(this.AskYesNo), owner, text);
			}
			return MessageBox.Show(owner, text, this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
		}

		internal bool AskYesNo(View owner, string text, bool unused)
		{
			return this.AskYesNo((Form)owner, text);
		}

		/// <summary>
		/// Shows the tray balloon.
		/// </summary>
		internal void ShowBalloon(string text, ToolTipIcon icon, bool unused)
		{
			if (this.InvokeRequired)
			{
				this.BeginInvoke(new Action<string, ToolTipIcon, bool>(this.ShowBalloon), text, icon, unused);
				return;
			}
			this.notifyIcon.ShowBalloonTip(5000, this.Text, text, icon);
		}

		internal void ShowMessage(IWin32Window owner, string text, MessageBoxIcon icon, bool unused)
		{
			MessageBox.Show(owner, text, this.Text, MessageBoxButtons.OK, icon);
		}

		internal void Show(IWin32Window owner, string text, MessageBoxIcon icon, bool unused)
		{
			this.ShowMessage(owner, text, icon, unused);
		}

		internal void Alert(IWin32Window owner, string text, MessageBoxIcon icon, bool unused)
		{
			this.ShowMessage(owner, text, icon, unused);
		}

		/// <summary>
		/// Hides the active view and brings the catalogue forward.
		/// </summary>
		internal void HideActiveView()
		{
			Form active = Form.ActiveForm;
			if (active is View)
			{
				active.Hide();
			}
			this.Activate();
		}

		/// <summary>
		/// Selects a location, folder or snapshot in the catalogue.
		/// </summary>
		internal void ShowView(StorageNode node)
		{
			this.storageGrid.EnsureNodeVisible(node);
			this.Activate();
		}

		/// <summary>
		/// Shows or hides the search bar of the open help windows.
		/// </summary>
		internal Action ToggleHelpSearch => () =>
		{
			foreach (SearchHelpView help in Application.OpenForms.OfType<SearchHelpView>().ToList())
			{
				help.ToggleSearch();
			}
		};

		internal void ShowOptions()
		{
			using (OptionsDialog dialog = new OptionsDialog())
			{
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					// The changed settings take effect in the open windows.
					foreach (View view in Application.OpenForms.OfType<View>().ToList())
					{
						view.UpdateToolTipState();
					}
					this.storageGrid.ApplyToolTipSettings();
				}
			}
		}

		/// <summary>
		/// Registers a view with the view manager, which hands it its remembered state, and shows it.
		/// </summary>
		internal void OpenView(View view)
		{
			PreferenceStore.Register(view);
			view.Show();
		}

		internal void OpenExplorer(Snapshot snapshot)
		{
			this.OpenView(new SnapExplorerView { Parameters = new SearchOptions { driveTreeViewSnapTime = snapshot.Timestamp } });
		}

		private object SelectedNode => this.storageGrid.GetCurrentNode()?.GetNode();

		/// <summary>
		/// The location of the selected row, or of the folder or snapshot on it.
		/// </summary>
		private LocationBase SelectedLocation => this.SelectedNode as LocationBase ?? (this.SelectedNode as SnapGroup)?.Location ?? (this.SelectedNode as Snapshot)?.SnapGroup.Location;

		/// <summary>
		/// Saves the catalogue and shows it again after a change, also in the open views' selectors.
		/// </summary>
		private void CatalogueChanged()
		{
			CacheManager.SaveSettings();
			this.storageGrid.ReloadAll(false);
			foreach (View view in PreferenceStore.GetInstances<View>())
			{
				view.ResetSelector();
			}
		}

		private void OpenSelected(object sender, EventArgs e)
		{
			if (this.SelectedNode is Snapshot snapshot)
			{
				this.OpenExplorer(snapshot);
			}
		}

		/// <summary>
		/// Takes a snapshot of every folder of the selected location.
		/// </summary>
		private void RescanSelected(object sender, EventArgs e)
		{
			if (this.SelectedNode is LocationBase location)
			{
				foreach (SnapGroup group in location.SnapGroups)
				{
					ScheduleService.Enqueue(group);
				}
			}
		}

		private void CopySelectedPath(object sender, EventArgs e)
		{
			StorageNode node = this.storageGrid.GetCurrentNode();
			if (node != null)
			{
				Clipboard.SetText(node.GetPath());
			}
		}

		private void DeleteSelected(object sender, EventArgs e)
		{
			StorageNode node = this.storageGrid.GetCurrentNode();
			if (node == null || !this.AskYesNo(this, UiText.MainDeleteConfirm() + node.GetName()))
			{
				return;
			}
			object item = node.GetNode();
			bool deleted = item is Snapshot snapshot ? snapshot.TryDelete() : item is SnapGroup group ? group.Delete() : ((LocationBase)item).Delete();
			if (!deleted)
			{
				this.ShowMessage(this, UiText.MainDeleteFailed() + node.GetName(), MessageBoxIcon.Error, false);
			}
			this.CatalogueChanged();
		}

		/// <summary>
		/// The properties of a share or a folder are its edit dialogs.
		/// </summary>
		private void EditSelected(object sender, EventArgs e)
		{
			Form dialog = this.SelectedNode is FolderLocation share ? new EditNetworkShareDialog { Share = share } : this.SelectedNode is SnapGroup group ? new EditFolderDialog { folderSettings = group } : (Form)null;
			if (dialog != null && dialog.ShowDialog(this) == DialogResult.OK)
			{
				this.CatalogueChanged();
			}
			dialog?.Dispose();
		}

		private void AddShare(object sender, EventArgs e)
		{
			using (AddNetworkShareDialog dialog = new AddNetworkShareDialog())
			{
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					this.CatalogueChanged();
				}
			}
		}

		private void AddFolder(object sender, EventArgs e)
		{
			if (this.SelectedLocation == null)
			{
				return;
			}
			using (AddFolderDialog dialog = new AddFolderDialog { Target = this.SelectedLocation })
			{
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					this.CatalogueChanged();
				}
			}
		}

		private void RenameLocation(object sender, EventArgs e)
		{
			LocationBase location = this.SelectedLocation;
			if (location == null)
			{
				return;
			}
			using (RenameDialog dialog = new RenameDialog { CurrentName = location.DisplayName() })
			{
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					location.Name = dialog.NewName;
					this.CatalogueChanged();
				}
			}
		}

		private void Export(object sender, EventArgs e)
		{
			using (ExportDialog dialog = new ExportDialog())
			{
				dialog.ShowDialog(this);
			}
		}

		/// <summary>
		/// A running folder is marked in the grid; when its snapshot ends, the catalogue is saved,
		/// since a snapshot file that it does not name is deleted at the next start.
		/// </summary>
		private void SnapStarted(object sender, SnapEventArgs e)
		{
			this.BeginInvoke(new Action(() => this.storageGrid.HighlightNode(e.Group)));
		}

		private void SnapCompleted(object sender, SnapEventArgs e)
		{
			this.BeginInvoke(new Action(() =>
			{
				this.storageGrid.HighlightNode(e.Group);
				this.CatalogueChanged();
			}));
		}

		private void MessagePublished(object sender, LogEventArgs e)
		{
			if (this.InvokeRequired)
			{
				this.BeginInvoke(new EventHandler<LogEventArgs>(this.MessagePublished), sender, e);
				return;
			}
			this.statusLabel.Text = e.GetText();
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			// Closed by the program, the open views keep their states and documents as open ones.
			foreach (View view in PreferenceStore.GetInstances<View>())
			{
				view.ForceClose();
			}
			base.OnFormClosed(e);
		}

		/// <summary>
		/// Closing the window disposes it too; a window disposed without closing (as the tests do)
		/// must not leave its handlers on the static events either.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				CacheManager.RemoveMessageListener(this.MessagePublished);
				ScheduleService.SnapStarted -= this.SnapStarted;
				ScheduleService.SnapCompleted -= this.SnapCompleted;
				this.notifyIcon.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
