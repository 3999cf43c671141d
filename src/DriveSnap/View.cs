using Core;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using a;
using App.Archiving;
using DriveSnap;

namespace DriveSnap
{
	/// <summary>
	/// Base window that restores its geometry on load, can ask before a user close, and hands its
	/// state to PreferenceStore when closed.
	/// </summary>
	public class View : Form
	{
		internal SessionState viewState;

		protected bool programClosing;

		/// <summary>
		/// The view's document (SearchOptions, DiffViewSettings or DupSelection), set by the opener
		/// before Show and saved as text with viewState.
		/// </summary>
		internal object Parameters;

		/// <summary>
		/// The view that opened this one, e.g. the expression search behind its help window.
		/// </summary>
		internal View Controller;

		private IContainer components;

		public View()
		{
			this.InitializeComponent();
			// The window takes the executable's own icon.
			base.Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath);
		}

		protected void LoadWindowGeometry()
		{
			if (this.viewState != null)
			{
				this.viewState.Geometry.ApplyTo(this);
			}
		}

		/// <summary>
		/// Needs viewState to be set; unlike LoadWindowGeometry, there is no null check.
		/// </summary>
		protected void SaveWindowGeometry(bool visible)
		{
			this.viewState.Geometry.RecordFrom(this, visible);
		}

		internal virtual void SaveState()
		{
			this.SaveWindowGeometry(true);
		}

		private void View_Load(object sender, EventArgs e)
		{
			this.LoadWindowGeometry();
			Messages.OnViewLoaded(this);
		}

		private void View_FormClosing(object sender, FormClosingEventArgs e)
		{
			// ForceClose skips the prompt. The prompt appears only when a subclass makes
			// ShouldConfirmClose return true, and declining it cancels the close.
			if (!this.programClosing && this.ShouldConfirmClose() && !Messages.DialogService.AskYesNo(this, UiText.hax(), false))
			{
				e.Cancel = true;
			}
		}

		private void View_FormClosed(object sender, FormClosedEventArgs e)
		{
			PreferenceStore.Register(this);
			// Only a user close clears viewState.OpenedView and passes the state to PreferenceStore.RememberClosed;
			// ForceClose skips both.
			if (!this.programClosing)
			{
				this.viewState.OpenedView = null;
				PreferenceStore.RememberClosed(this.viewState);
			}
		}

		internal void ForceClose()
		{
			// Set before Close, so FormClosing and FormClosed see it.
			this.programClosing = true;
			base.Close();
		}

		internal void Restore()
		{
			// Show comes first, so a hidden window reappears before being restored from minimized
			// and brought forward.
			base.Show();
			base.WindowState = FormWindowState.Normal;
			base.Focus();
			this.BringToFront();
		}

		internal virtual void SetBusy(bool busy)
		{
			FileUtil.SetWaitCursor(this, busy);
		}

		internal virtual void ApplyDefaults()
		{
			FileUtil.SetDarkTitleBar(this);
		}

		internal virtual void OnActivating()
		{
		}

		private void View_KeyDown(object sender, KeyEventArgs e)
		{
			FileUtil.HandleSharedKeys(this, e);
		}

		internal virtual void OnInitialize()
		{
		}

		private void View_Activated(object sender, EventArgs e)
		{
			PreferenceStore.MarkActivated(this.viewState);
		}

		internal virtual void ShowError(string message)
		{
			Messages.DialogService.ShowMessage(this.FindForm(), message, MessageBoxIcon.Hand, false);
		}

		/// <summary>
		/// Puts the snapshot selectors back on their snapshots after the catalogue changed.
		/// </summary>
		internal virtual void ResetSelector()
		{
		}

		/// <summary>
		/// Applies the changed program settings (tooltips, colours) to the view.
		/// </summary>
		internal virtual void UpdateToolTipState()
		{
		}

		internal virtual void RefreshView()
		{
		}

		internal virtual void RefreshViewCursor(bool forceRecalcLayout)
		{
		}

		/// <summary>
		/// Defaults to false, so the close prompt is off unless a subclass overrides this.
		/// </summary>
		internal virtual bool ShouldConfirmClose()
		{
			return false;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// KeyPreview lets View_KeyDown see keys before the focused child control does.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new Size(800, 450);
			base.KeyPreview = true;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = UiText.hay();
			this.Text = UiText.hay();
			base.Activated += new EventHandler(View_Activated);
			base.FormClosing += new FormClosingEventHandler(View_FormClosing);
			base.FormClosed += new FormClosedEventHandler(View_FormClosed);
			base.Load += new EventHandler(View_Load);
			base.KeyDown += new KeyEventHandler(View_KeyDown);
			this.ResumeLayout(false);
		}
	}
}
