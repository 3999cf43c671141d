/*
 * Shows one snapshot at a time and keeps a reference count on whichever snapshot is on view. On
 * load it finds the snapshot whose timestamp is stored in the view's SearchOptions, wires handlers
 * to the two child controls and passes the snapshot to the selector. Picking another snapshot in
 * the selector goes through SetViewedSnapshot, which moves the count from the old snapshot to the
 * new one, writes the new timestamp back into the options, retitles the form and hands the
 * snapshot to the content control. Closing releases the count and unhooks the three handlers added
 * on load.
 */
using System;
using System.Windows.Forms;
using App.Archiving;
using Core;
using DriveSnap.Providers;
using a;
using SnapshotEventArgs = App.Archiving.SnapshotEventArgs;

namespace DriveSnap
{
    public partial class SnapExplorerView : View
    {
        /// <summary>
        /// While this is non-null the view holds one reference count on it; SetViewedSnapshot and
        /// the FormClosed handler are where that count is released.
        /// </summary>
        internal Snapshot SelectedSnapshot;

        #region Construct, Dispose

        public SnapExplorerView()
        {
            InitializeComponent();
        }

        #endregion

        /// <summary>
        /// Uses an as-cast, so the result is null when Parameters is null or is not a
        /// SearchOptions.
        /// </summary>
        internal SearchOptions GetSnapshotState()
        {
            return this.Parameters as SearchOptions;
        }

        private void SetViewedSnapshot( Snapshot pSnapshot )
        {
            // The busy indicator covers the whole swap and is stopped as the last step.
            BusyScope busy = new BusyScope( this );
            // Counts change only when the snapshot really differs, so re-selecting the current
            // snapshot does not add a second reference; the steps below still run and refresh the
            // title and contents.
            if ( this.SelectedSnapshot != pSnapshot )
            {
                if ( this.SelectedSnapshot != null )
                {
                    // The old snapshot is released before the field is overwritten, because
                    // afterwards there is no reference left to release it through.
                    this.SelectedSnapshot.UpdateReferenceCount( false );
                }

                this.SelectedSnapshot = pSnapshot;
                if ( this.SelectedSnapshot != null )
                {
                    this.SelectedSnapshot.UpdateReferenceCount( true );
                }
            }

            // Storing the timestamp lets a later load find this snapshot again through
            // FindSnapshotByTime; DateTime.MinValue is written when nothing is selected.
            this.GetSnapshotState().driveTreeViewSnapTime = this.SelectedSnapshot != null ? this.SelectedSnapshot.Timestamp : DateTime.MinValue;

            UpdateStatus();

            snapshotControl1.SetSnapshot( this.SelectedSnapshot );

            // Forces a full collection right after the old snapshot's reference has been dropped
            // and the content control has been given the new one.
            System.GC.Collect();

            busy.Stop();
        }

        /// <summary>
        /// The title is built from the location's display name and the formatted timestamp; with no
        /// snapshot it falls back to a fixed title.
        /// </summary>
        private void UpdateStatus()
        {
            if ( SelectedSnapshot != null )
            {
                DateTime timestamp = SelectedSnapshot.Timestamp;
                var location = SelectedSnapshot.SnapGroup.Location;
                this.Text = UiText.fDeviceName + location.DisplayName() + UiText.fAt + DateTimeFormatter.FormatDate( timestamp );
            }
            else
            {
                this.Text = UiText.fDriveSnapExplorer;
            }
        }

        internal override void ResetSelector()
        {
            this.selectSnapshotControl1.RestoreSnapshotSelection();
        }

        private void SnapExplorerForm_Load( object sender, EventArgs e )
        {
            // The form stays hidden while handlers are wired and the selector is set, and is shown
            // again at the end of this method.
            this.Visible = false;

            if ( this.Parameters != null )
            {
                // Lookup is by timestamp only and is skipped when no parameters were passed,
                // leaving SelectedSnapshot as it was.
                this.SelectedSnapshot = CacheManager.FindSnapshotByTime( this.GetSnapshotState().driveTreeViewSnapTime );
            }

            if ( this.SelectedSnapshot != null )
            {
                // Takes the reference that SetViewedSnapshot or FormClosed later gives back.
                this.SelectedSnapshot.UpdateReferenceCount( true );
            }

            this.UpdateStatus();

            this.snapshotControl1.SetGridDisplayColumns( this.GetSnapshotState() );
            this.snapshotControl1.fileFilterChanged += this.SearchPath_FilterChanged;
            this.snapshotControl1.StatusTextChanged += this.snapshotControl1_StatusTextChanged;

            // The selection handler is attached before SetSelectedSnapshot; if that call raises
            // the selection event, the equality check in SetViewedSnapshot keeps the count from
            // rising a second time.
            this.selectSnapshotControl1.AddSnapshotSelected( this.f_SnapshotSelected );

            BusyScope busy = null;
            // The busy indicator is shown only above 10000 files and is scoped to the dialog
            // service rather than this form.
            if ( SelectedSnapshot != null && SelectedSnapshot.Stats.FileCount > 10000 )
                busy = new BusyScope( Messages.DialogService );

            this.selectSnapshotControl1.SetSelectedSnapshot( this.SelectedSnapshot );

            if ( busy != null )
                busy.Stop();

            this.UpdateToolTipState();

            this.ensureCanViewSnapshots();

            this.Visible = true;
        }

        private void snapshotControl1_StatusTextChanged( object sender, StringValue e )
        {
            this.SetStatusText( e.GetValue() );
        }

        internal void SetStatusText( string text )
        {
            this.statusLabel.Text = text;
        }

        private void SearchPath_FilterChanged( object sender, EventArgs e )
        {
            // A filter change is handled exactly as a Refresh click, so it goes through the same
            // availability check before reloading.
            this.button_Refresh.PerformClick();
        }

        private void f_SnapshotSelected( object sender, SnapshotEventArgs e )
        {
            this.SetViewedSnapshot( e.Snapshot() );
        }

        private void SnapExplorerForm_FormClosed( object sender, FormClosedEventArgs e )
        {
            // Releases the reference taken on load or by the last SetViewedSnapshot.
            if ( SelectedSnapshot != null )
            {
                SelectedSnapshot.UpdateReferenceCount( false );
            }

            // Each handler attached in the load handler is removed here.
            this.selectSnapshotControl1.RemoveSnapshotSelected( this.f_SnapshotSelected );
            this.snapshotControl1.fileFilterChanged -= this.SearchPath_FilterChanged;
            this.snapshotControl1.StatusTextChanged -= this.snapshotControl1_StatusTextChanged;

            this.snapshotControl1.ReleaseResources();

            System.GC.Collect();
        }

        internal override void UpdateToolTipState()
        {
            this.snapshotControl1.RefreshTooltips();
            this.toolTip1.Active = CacheManager.Settings.ShowToolTips;
        }

        private void ensureCanViewSnapshots()
        {
        }

        /// <summary>
        /// Runs the action, showing a busy indicator only when the snapshot has more than 1000
        /// files or more than 1000 folders; for example 800 files and 1200 folders still shows it.
        /// SelectedSnapshot must be set, since its Stats are read first.
        /// </summary>
        internal void InvokeAndCollect( MethodInvoker p_Action )
        {
            BusyScope busy = null;
            ScanStatistics stats = SelectedSnapshot.Stats;
            if ( stats.FileCount > 1000 || stats.FolderCount > 1000 )
            {
                busy = new BusyScope( this );
            }

            p_Action.Invoke();

            busy?.Stop();
        }

        internal override void RefreshView()
        {
            // Column widths are adjusted last, after contents are filled and the window redrawn,
            // because the width calculation depends on whether the vertical scrollbar is visible.
            InvokeAndCollect(()=>
            {
                snapshotControl1.FillExplorerContents();
                FileUtil.RedrawWindow( this );
                snapshotControl1.AdjustColWidths();
            });
        }

        internal override void RefreshViewCursor( bool p_ForceRecalcLayout )
        {
            InvokeAndCollect( () =>
            {
                snapshotControl1.FillExplorerContents();
                // Same steps as RefreshView, except the layout flag is passed through to the
                // redraw.
                FileUtil.RedrawWindow( this, p_ForceRecalcLayout );
                snapshotControl1.AdjustColWidths();
            } );
        }

        private void button_RebuildCatalog_Click( object sender, EventArgs e )
        {
            // Hides the current view before opening a StorageNode view for the selected snapshot.
            Messages.DialogService.HideActiveView();
            Messages.DialogService.ShowView( new StorageNode( this.SelectedSnapshot ) );
        }

        private void button_Refresh_Click( object sender, EventArgs e )
        {
            if ( SelectedSnapshot != null )
            {
                // The snapshot is reloaded only when its location reports available; otherwise
                // nothing happens.
                if ( SelectedSnapshot.SnapGroup.Location.WaitUntilAvailable( true, false ) )
                {
                    snapshotControl1.ReloadSnapshot();
                }
            }
            else
            {
                // With no snapshot selected, the button only gives a warning beep.
                CacheManager.PlayWarningBeep( false );
            }
        }

        internal void ApplyFilter( string filter )
        {
            // Filters are ignored while no snapshot is selected.
            if ( SelectedSnapshot != null )
            {
                snapshotControl1.ApplyFilter( filter );
            }
        }
    }
}
