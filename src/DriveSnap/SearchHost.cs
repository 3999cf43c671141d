/*
 * Runs one expression search at a time over the snapshots through a ScanJob and shows its matches
 * while the job is still running. Starting replaces any earlier job, binds the new job's match
 * list to the grid, and turns on the buttons and the refresh timer. The job raises its events on
 * its own thread, so both handlers marshal onto the UI thread with BeginInvoke. Closing the window
 * stops the timer and the job.
 */
using System;
using System.Windows.Forms;
using a;
using App.Archiving;
using Core;

namespace DriveSnap
{
    /// <summary>
    /// Searches all snapshots with an expression (ScanJob) and lists the matches as they come.
    /// </summary>
    internal class SearchHost : View
    {
        private TextBox expressionBox;
        private CheckBox ignoreCaseCheckBox;
        private CheckBox latestOnlyCheckBox;
        private Button startButton;
        private Button stopButton;
        private Button helpButton;
        private FlowLayoutPanel inputPanel;
        private FileExpressionSearchGridView resultsGrid;
        private StatusLabel statusLabel;
        private Timer refreshTimer;
        /// <summary>
        /// The current search, null until the first start. A replaced job keeps its handlers, so
        /// its late finish event is filtered out by comparing the sender with this field.
        /// </summary>
        private ScanJob job;
        /// <summary>
        /// The current job's match list, which the job fills and the grid is bound to. The grid
        /// only learns of new rows when the timer resyncs its count.
        /// </summary>
        private SyncList<FileListItem> found;

        public SearchHost()
        {
            this.expressionBox = new TextBox { Dock = DockStyle.Top, AutoCompleteMode = AutoCompleteMode.Suggest, AutoCompleteSource = AutoCompleteSource.CustomSource };
            this.expressionBox.AutoCompleteCustomSource = CacheManager.SearchHistories[(int)SnapSearchType.Normal];
            this.ignoreCaseCheckBox = new CheckBox { Text = UiText.ExpressionIgnoreCase(), AutoSize = true, Checked = true };
            this.latestOnlyCheckBox = new CheckBox { Text = UiText.ExpressionLatestOnly(), AutoSize = true };
            this.startButton = new Button { Text = UiText.ExpressionStart(), AutoSize = true };
            this.stopButton = new Button { Text = UiText.ExpressionStop(), AutoSize = true, Enabled = false };
            this.helpButton = new Button { Text = UiText.ExpressionHelp(), AutoSize = true };
            this.inputPanel = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            this.inputPanel.Controls.AddRange(new Control[] { this.ignoreCaseCheckBox, this.latestOnlyCheckBox, this.startButton, this.stopButton, this.helpButton });
            this.resultsGrid = new FileExpressionSearchGridView { Dock = DockStyle.Fill, AllowUserToDeleteRows = false, RowHeadersVisible = false };
            this.statusLabel = new StatusLabel { Dock = DockStyle.Bottom };
            this.refreshTimer = new Timer { Interval = 500 };
            // Docked controls are laid out from the last added to the first. So the expression box
            // ends above the input panel, the status label sits at the bottom, and the grid, added
            // first, fills what is left.
            this.Controls.Add(this.resultsGrid);
            this.Controls.Add(this.inputPanel);
            this.Controls.Add(this.expressionBox);
            this.Controls.Add(this.statusLabel);
            this.Text = UiText.ExpressionSearchTitle();
            this.MaximizeBox = true;
            this.MinimizeBox = true;
            this.ClientSize = new System.Drawing.Size(1000, 500);
            this.resultsGrid.ResetEntries();
            this.AcceptButton = this.startButton;
            this.startButton.Click += this.startButton_Click;
            this.stopButton.Click += this.stopButton_Click;
            this.helpButton.Click += this.helpButton_Click;
            this.resultsGrid.EntryOpened += this.resultsGrid_EntryOpened;
            this.refreshTimer.Tick += this.refreshTimer_Tick;
            this.Load += this.SearchHost_Load;
            this.FormClosed += this.SearchHost_FormClosed;
        }

        /// <summary>
        /// The grid sizes its columns from its width, so it is set up once the window is laid out.
        /// </summary>
        private void SearchHost_Load(object sender, EventArgs e)
        {
            this.resultsGrid.ConfigureGrid();
        }

        /// <summary>
        /// A new job per search: a finished ScanJob drops its match list.
        /// </summary>
        private void startButton_Click(object sender, EventArgs e)
        {
            // The old job is told to stop before its reference is dropped. Its error events still
            // reach the dialog, but its finish event no longer matches this.job.
            this.job?.TerminateProcess();
            this.job = new ScanJob();
            this.job.ErrorPublished += this.Job_ErrorPublished;
            this.job.ProcessFinished += this.Job_ProcessFinished;
            this.found = this.job.matches;
            CacheManager.AddSearchHistory(this.expressionBox.Text.Trim(), SnapSearchType.Normal);
            this.job.Start(this.expressionBox.Text.Trim(), this.ignoreCaseCheckBox.Checked, this.latestOnlyCheckBox.Checked);
            this.resultsGrid.BindEntries(this.found);
            // Uses the job's own state, so if Start has already ended the run, the buttons and the
            // timer stay idle.
            this.SetRunning(this.job.IsRunning);
        }

        private void stopButton_Click(object sender, EventArgs e)
        {
            // This button is enabled only while a job runs, so job is set here. Buttons and timer
            // are not touched here; they reset when the job's finish event arrives.
            this.job.TerminateProcess();
        }

        private void helpButton_Click(object sender, EventArgs e)
        {
            new SearchHelpView { Controller = this }.Show(this);
        }

        /// <summary>
        /// Shows an opened result's file on its drive, as the duplicates view does.
        /// </summary>
        private void resultsGrid_EntryOpened(object sender, FileListItemEventArgs e)
        {
            SnapDupView.LocateItem(e.Item());
        }

        private void SetRunning(bool running)
        {
            this.startButton.Enabled = !running;
            this.stopButton.Enabled = running;
            this.refreshTimer.Enabled = running;
        }

        private void refreshTimer_Tick(object sender, EventArgs e)
        {
            this.resultsGrid.SyncRowCount();
            this.statusLabel.Text = TextFormatter.FormatCount(UiText.ExpressionSearchCount(), this.resultsGrid.RowCount);
        }

        /// <summary>
        /// Raised on the job's thread.
        /// </summary>
        private void Job_ProcessFinished(object sender, EventArgs e)
        {
            // BeginInvoke queues the update on the UI thread without blocking the job's thread.
            this.BeginInvoke(new MethodInvoker(() =>
            {
                // A stopped earlier job reports too; only the current one ends the run.
                if (sender == this.job)
                {
                    this.SetRunning(false);
                    // The timer is already stopped, so one last manual refresh picks up matches
                    // added after its final tick.
                    this.refreshTimer_Tick(this, EventArgs.Empty);
                }
            }));
        }

        private void Job_ErrorPublished(object sender, LogEventArgs e)
        {
            this.BeginInvoke(new MethodInvoker(() => this.ShowError(e.GetText())));
        }

        private void SearchHost_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The timer is stopped first so no refresh runs against a closing form, then the
            // running job, if any, is terminated.
            this.refreshTimer.Stop();
            this.job?.TerminateProcess();
        }
    }
}
