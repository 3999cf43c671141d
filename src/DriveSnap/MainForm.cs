using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using a;
using App.Archiving;
using Core;

namespace DriveSnap
{
	/// <summary>
	/// The main window: the catalogue of locations, folders and snapshots, the commands that open
	/// every other screen, the status line and the notification balloon.
	/// </summary>
	internal class MainForm : Form
	{
		/// <summary>
		/// The one main window; read from worker threads, so cvh and cvi marshal to the UI thread.
		/// </summary>
		internal static MainForm csm;

		internal readonly FileStorageGridView storageGrid;

		private readonly MenuStrip mainMenu;

		private readonly ToolStripStatusLabel statusLabel;

		private readonly NotifyIcon notifyIcon;

		internal MainForm()
		{
			this.Text = Generic.Name_Product;
			this.ClientSize = new Size(900, 560);
			this.mainMenu = new MenuStrip();
			ToolStripMenuItem fileMenu = new ToolStripMenuItem(UiText.MainMenuFile());
			fileMenu.DropDownItems.Add(UiText.MainMenuExit(), null, (s, e) => this.Close());
			this.mainMenu.Items.Add(fileMenu);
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
			this.storageGrid.ReloadAll();
			CacheManager.AddChangedListener(this.MessagePublished);
			this.Shown += (s, e) => SplashScreen.CloseSplash();
			csm = this;
		}

		/// <summary>
		/// Whether the notification balloon may show: only once the main window exists.
		/// </summary>
		internal static bool cwb()
		{
			return csm != null && !csm.IsDisposed;
		}

		/// <summary>
		/// Asks yes or no, for example whether to retry after connecting a device.
		/// </summary>
		internal bool cvh(Form owner, string text)
		{
			if (this.InvokeRequired)
			{
				return (bool)this.Invoke(new Func<Form, string, bool>(this.cvh), owner, text);
			}
			return MessageBox.Show(owner, text, this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
		}

		internal bool cvh(View owner, string text, bool unused)
		{
			return this.cvh((Form)owner, text);
		}

		/// <summary>
		/// Shows the tray balloon.
		/// </summary>
		internal void cvi(string text, ToolTipIcon icon, bool unused)
		{
			if (this.InvokeRequired)
			{
				this.BeginInvoke(new Action<string, ToolTipIcon, bool>(this.cvi), text, icon, unused);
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

		internal void cvh(IWin32Window owner, string text, MessageBoxIcon icon, bool unused)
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

		internal void cwi()
		{
			this.HideActiveView();
		}

		/// <summary>
		/// Selects a location, folder or snapshot in the catalogue.
		/// </summary>
		internal void ShowView(DriveTextFormatter node)
		{
			this.storageGrid.EnsureNodeVisible(node);
			this.Activate();
		}

		internal void cvh(DriveTextFormatter node)
		{
			this.ShowView(node);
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
				dialog.ShowDialog(this);
			}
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
			CacheManager.RemoveChangedListener(this.MessagePublished);
			this.notifyIcon.Dispose();
			base.OnFormClosed(e);
		}
	}
}
