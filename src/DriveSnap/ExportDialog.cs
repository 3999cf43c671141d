/*
 * Builds the export form: a grid of catalogue sources to tick, a path box, Browse, Start and Stop
 * buttons, and a message box. Start hands the ticked items and the path to an ExportJob. The job's
 * message, error and finished handlers reach the controls only through BeginInvoke, and both Stop
 * and closing the form call TerminateProcess.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using a;
using App.Archiving;
using Core;

namespace DriveSnap
{
	/// <summary>
	/// Exports the ticked locations, folders and snapshots of the catalogue into one archive file,
	/// and shows the job's messages. The job raises its events on its own thread.
	/// </summary>
	internal class ExportDialog : Form
	{
		internal readonly SelectFileStorageGridView grid = new SelectFileStorageGridView { Dock = DockStyle.Fill };

		internal readonly TextBox pathBox = new TextBox { Dock = DockStyle.Fill };

		internal readonly Button startButton = new Button { Text = UiText.ExportStart(), Dock = DockStyle.Right };

		internal readonly Button stopButton = new Button { Text = UiText.ExportStop(), Dock = DockStyle.Right, Enabled = false };

		internal readonly TextBox messages = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Bottom, Height = 90 };

		private readonly ExportJob job = new ExportJob();

		internal ExportDialog()
		{
			this.Text = UiText.ExportTitle();
			this.ClientSize = new Size(640, 440);
			this.StartPosition = FormStartPosition.CenterParent;
			this.ShowInTaskbar = false;
			Button browseButton = new Button { Text = UiText.ExportBrowse(), Dock = DockStyle.Right };
			Panel bar = new Panel { Dock = DockStyle.Bottom, Height = 24 };
			// Within the bar, WinForms docks the last-added control first, so Stop sits at the
			// right edge, then Start, then Browse, and the path box fills what is left.
			bar.Controls.Add(this.pathBox);
			bar.Controls.Add(browseButton);
			bar.Controls.Add(this.startButton);
			bar.Controls.Add(this.stopButton);
			this.grid.ConfigureGrid();
			this.grid.SetVolumes(CacheManager.Sources);
			this.Controls.Add(this.grid);
			// The same docking order puts the messages at the very bottom, the bar above them, and
			// lets the grid fill the rest.
			this.Controls.Add(bar);
			this.Controls.Add(this.messages);
			browseButton.Click += this.Browse;
			this.startButton.Click += this.StartExport;
			this.stopButton.Click += (s, e) => this.job.TerminateProcess();
			this.job.MessagePublished += this.Publish;
			this.job.ErrorPublished += this.Publish;
			// Raised on the job's thread, so the buttons are switched back through BeginInvoke.
			this.job.ProcessFinished += (s, e) => this.BeginInvoke(new Action(() => this.SetRunning(false)));
		}

		private void Browse(object sender, EventArgs e)
		{
			using (SaveFileDialog dialog = new SaveFileDialog { FileName = this.pathBox.Text })
			{
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					this.pathBox.Text = dialog.FileName;
				}
			}
		}

		private void StartExport(object sender, EventArgs e)
		{
			this.messages.Clear();
			// Start is disabled and Stop enabled before the job starts; ProcessFinished turns them
			// back.
			this.SetRunning(true);
			this.job.Start(this.grid.GetCheckedItemData(), this.pathBox.Text);
		}

		private void SetRunning(bool running)
		{
			this.startButton.Enabled = !running;
			this.stopButton.Enabled = running;
		}

		private void Publish(object sender, LogEventArgs e)
		{
			// Serves both messages and errors; each becomes one line, appended on the UI thread.
			this.BeginInvoke(new Action(() => this.messages.AppendText(e.GetText() + Environment.NewLine)));
		}

		/// <summary>
		/// A closed dialog stops its job first, since the job reports to it.
		/// </summary>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			this.job.TerminateProcess();
			base.OnFormClosing(e);
		}
	}
}
