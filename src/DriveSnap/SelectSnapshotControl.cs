using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using App.Archiving;
using a;

namespace DriveSnap
{
	#region Snapshot Selection
    // Snapshot selectors
    public class SelectSnapshotControl : UserControl
    {
        // The selected snapshot, and a flag that suppresses events during programmatic changes
        internal Snapshot SelectedSnapshot;
        /// <summary>
        /// While set, OnSnapshotChanged neither updates SelectedSnapshot nor raises
        /// SnapshotSelected.
        /// </summary>
        private bool suppressEvents = false;

        private System.ComponentModel.IContainer components;
        private SplitContainer splitContainer;
        private Label driveLabel;
        private AutoResizeComboBox driveCombo;
        private Label volumeLabel;
        private AutoResizeComboBox volumeCombo;
        private Label snapshotLabel;
        private AutoResizeComboBox snapshotCombo;

        public SelectSnapshotControl()
            : base()
        {
            InitializeComponent();
        }

        // Set the selected snapshot to the specified one
        internal void SetSelectedSnapshot(Snapshot snapshot)
        {
            SelectedSnapshot = snapshot;
            RestoreSnapshotSelection();
        }

        // This forces a refresh using our local snapshot.
        internal void RestoreSnapshotSelection()
        {
            // Suppress events during programmatic change
            suppressEvents = true;

            // Repopulate the drive combo, which cascades to volumes and snapshots
            PopulateDrives();

            // Clear the snapshot selection
            snapshotCombo.SelectedItem = null;

            // Resume events
            suppressEvents = false;

            // Explicit selection needed
            if (SelectedSnapshot != null)
            {
                // Find requested snapshot in the snapshot combo box and select it if found.
                bool found = false;
                // Snapshots are compared by reference, so only the same instance the combo was
                // filled from is found again.
                foreach (SnapshotComboItem snapshot in snapshotCombo.Items)
                {
                    if (snapshot.Snapshot == SelectedSnapshot) // No need to use .Equals                    
                    {
                        // Triggers SelectedIndexChanged event, OnSnapshotChanged
                        snapshotCombo.SelectedItem = snapshot;

                        found = true;
                        break;
                    }
                }

                // If the programmatic change fails, which occurs when there are no more snapshot,
                // cascade the failure to dependent widgets.
                if (!found)
                {
                    // The snapshot is no longer listed, so it is dropped; no event is raised for
                    // this.
                    SelectedSnapshot = null;
                }
            }
        }

        private void PopulateDrives()
        {
            // We are doing a programmatic selection
            driveCombo.Items.Clear();

            int selectedIndex = -1;
            // Drives are listed by display name, and the drive that owns SelectedSnapshot's group
            // is chosen when present.
            foreach (LocationBase location in CacheManager.Sources.OrderBy(v => v.DisplayName()))
            {
                int i = driveCombo.Items.Add(new DriveComboItem() { Drive = location });
                if (SelectedSnapshot != null && SelectedSnapshot.SnapGroup.Location == location)
                {
                    selectedIndex = i;
                }
            }

            // Startup case where nothing has been explicitly selected
            if (driveCombo.Items.Count > 0 && selectedIndex == -1)
            {
                selectedIndex = 0;
            }

            // Programmatically select default as the first item alphabetically
            if (selectedIndex >= 0)
            {
                // Setting SelectedIndex raises SelectedValueChanged, which cascades to
                // PopulateVolumes through OnDriveChanged.
                driveCombo.SelectedIndex = selectedIndex;
            }
            // Startup case where no drive can be explicitly selected
            else
            {
                // With no drives the cascade is started by hand, so the volume and snapshot lists
                // still get cleared.
                PopulateVolumes(null);
            }
        }

        // Handle changes to drive combo
        private void OnDriveChanged(object sender, EventArgs e)
        {
            PopulateVolumes(driveCombo.SelectedItem is DriveComboItem ? (driveCombo.SelectedItem as DriveComboItem).Drive : null);
        }

        // Handle changes to volume combo
        private void OnVolumeChanged(object sender, EventArgs e)
        {
            PopulateSnapshots(volumeCombo.SelectedItem is VolumeComboItem ? (volumeCombo.SelectedItem as VolumeComboItem).Volume : null);
        }

        // Update the volume combo for the given drive.
        private void PopulateVolumes(LocationBase location)
        {
            // Stop the processing of events while updating
            volumeCombo.Items.Clear();
            int selectedIndex = -1;

            // First use case
            if (location != null)
            {
                // Iterate over volumes and add each one to the volume combo
                foreach (SnapGroup group in location.SnapGroups.OrderBy(h => h.BasePath))
                {
                    // Add the volume to the combo and if it is the selected one, remember its index
                    int i = volumeCombo.Items.Add(new VolumeComboItem() { Volume = group });
                    // When the preferred volume is missing, index 0 is used below, so the snapshot
                    // list then comes from another group.
                    if (SelectedSnapshot != null && SelectedSnapshot.SnapGroup == group)
                    {
                        selectedIndex = i;
                    }
                }

                // Edge case recover - Default to first one on list if no initial selection possible
                if (volumeCombo.Items.Count > 0 && selectedIndex == -1)
                {
                    selectedIndex = 0;
                }

                if (selectedIndex >= 0)
                {
                    // Raises SelectedIndexChanged, which cascades to PopulateSnapshots through
                    // OnVolumeChanged.
                    volumeCombo.SelectedIndex = selectedIndex;
                }
                else
                {
                    // Edge case - No more volumes are available.
                    // Cascade changes to dependent widgets
                    PopulateSnapshots(null);
                }
            }
            else
            {
                // Second use case
                // Cascade changes to dependent widgets
                PopulateSnapshots(null);
            }
        }

        // Handle changes to the snapshot combo.
        private void OnSnapshotChanged(object sender, EventArgs e)
        {
            // Ignore programmatic changes
            if (!suppressEvents)
            {
                // Get the new selected snapshot
                SelectedSnapshot = snapshotCombo.SelectedItem is SnapshotComboItem ? (snapshotCombo.SelectedItem as SnapshotComboItem).Snapshot : null;
                // And notify widgets
                NotifySnapshotSelected(SelectedSnapshot);
            }
        }

        private void PopulateSnapshots(SnapGroup group)
        {
            // Update the snapshot combo for the new volume

            // Stop the processing of events while updating
            snapshotCombo.Items.Clear();
            int selectedIndex = -1;

            // First use case
            if (group != null)
            {
                // Iterate over snapshots and add each name to snapshots combo
                foreach (Snapshot snapshot in group.GetSnapshots().OrderByDescending(s => s.Timestamp))
                {
                    // Save the time to the combo and if it is the selected one, remember its index
                    int i = snapshotCombo.Items.Add(new SnapshotComboItem() { Snapshot = snapshot });
                    // Reference comparison; a matching snapshot keeps the current choice.
                    if (SelectedSnapshot == snapshot)
                    {
                        selectedIndex = i;
                    }
                }

                // Edge case recover
                // Default to the youngest one (first one) on list if no explicit selection possible
                if (snapshotCombo.Items.Count > 0 && selectedIndex == -1)
                {
                    // With no match the newest snapshot becomes SelectedSnapshot, so it is picked
                    // even when no event is raised.
                    SelectedSnapshot = group.GetSnapshots().OrderByDescending(s => s.Timestamp).First();
                    selectedIndex = 0;
                }

                // Programmatically select the matching snapshot, else the youngest one
                if (selectedIndex >= 0)
                {
                    // Triggers .SelectedIndexChanged, OnSnapshotChanged event.
                    snapshotCombo.SelectedIndex = selectedIndex;
                }
                else
                {
                    // Edge case - No more snapshots are available
                    ClearSnapshotSelection();
                }
            }
            else
            {
                // Second use case
                ClearSnapshotSelection();
            }
        }

        // Cascade changes to dependent widgets
        private void ClearSnapshotSelection()
        {
            // Listeners are told about the null selection even while suppressEvents is set, as
            // this path does not check the flag.
            SelectedSnapshot = null;
            NotifySnapshotSelected(null);
        }

        // An event to notify the main panel whenever we change snapshots.
        internal event EventHandler<SnapshotEventArgs> SnapshotSelected;

        internal void AddSnapshotSelected(EventHandler<SnapshotEventArgs> handler)
        {
            SnapshotSelected += handler;
        }

        internal void RemoveSnapshotSelected(EventHandler<SnapshotEventArgs> handler)
        {
            SnapshotSelected -= handler;
        }

        private void RaiseSnapshotSelected(SnapshotEventArgs e)
        {
            EventHandler<SnapshotEventArgs> handler = SnapshotSelected;
            if (handler != null) handler(this, e);
        }
        /// <summary>
        /// Wraps the snapshot, or null, in the event args and raises SnapshotSelected.
        /// </summary>
        private void NotifySnapshotSelected(Snapshot snapshot)
        {
            RaiseSnapshotSelected(new SnapshotEventArgs(snapshot));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.driveLabel = new System.Windows.Forms.Label();
            this.driveCombo = new DriveSnap.AutoResizeComboBox();
            this.volumeLabel = new System.Windows.Forms.Label();
            this.volumeCombo = new DriveSnap.AutoResizeComboBox();
            this.snapshotLabel = new System.Windows.Forms.Label();
            this.snapshotCombo = new DriveSnap.AutoResizeComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer
            // 
            this.splitContainer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer.IsSplitterFixed = true;
            this.splitContainer.Location = new System.Drawing.Point(-1, -1);
            this.splitContainer.Name = UiText.grz();
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.driveLabel);
            this.splitContainer.Panel1.Controls.Add(this.driveCombo);
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.volumeLabel);
            this.splitContainer.Panel2.Controls.Add(this.volumeCombo);
            this.splitContainer.Size = new System.Drawing.Size(363, 42);
            this.splitContainer.SplitterDistance = 178;
            this.splitContainer.TabIndex = 0;
            // 
            // driveLabel
            // 
            this.driveLabel.AutoSize = true;
            this.driveLabel.Location = new System.Drawing.Point(4, 2);
            this.driveLabel.Name = UiText.gsa();
            this.driveLabel.Size = new System.Drawing.Size(28, 13);
            this.driveLabel.TabIndex = 0;
            this.driveLabel.Text = UiText.gsb();
            // 
            // driveCombo
            // 
            this.driveCombo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.driveCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.driveCombo.FormattingEnabled = true;
            this.driveCombo.IntegralHeight = false;
            this.driveCombo.Location = new System.Drawing.Point(7, 18);
            this.driveCombo.MaxDropDownItems = 20;
            this.driveCombo.Name = UiText.gsc();
            this.driveCombo.Size = new System.Drawing.Size(166, 21);
            this.driveCombo.TabIndex = 1;
            this.driveCombo.SelectedValueChanged += new System.EventHandler(this.OnDriveChanged);
            // 
            // volumeLabel
            // 
            this.volumeLabel.AutoSize = true;
            this.volumeLabel.Location = new System.Drawing.Point(1, 2);
            this.volumeLabel.Name = UiText.gsd();
            this.volumeLabel.Size = new System.Drawing.Size(36, 13);
            this.volumeLabel.TabIndex = 0;
            this.volumeLabel.Text = UiText.gse();
            // 
            // volumeCombo
            // 
            this.volumeCombo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.volumeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.volumeCombo.FormattingEnabled = true;
            this.volumeCombo.IntegralHeight = false;
            this.volumeCombo.Location = new System.Drawing.Point(4, 18);
            this.volumeCombo.MaxDropDownItems = 20;
            this.volumeCombo.Name = UiText.gsf();
            this.volumeCombo.Size = new System.Drawing.Size(170, 21);
            this.volumeCombo.TabIndex = 1;
            this.volumeCombo.SelectedIndexChanged += new System.EventHandler(this.OnVolumeChanged);
            // 
            // snapshotLabel
            // 
            this.snapshotLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.snapshotLabel.AutoSize = true;
            this.snapshotLabel.Location = new System.Drawing.Point(365, 0);
            this.snapshotLabel.Name = UiText.gsg();
            this.snapshotLabel.Size = new System.Drawing.Size(102, 13);
            this.snapshotLabel.TabIndex = 1;
            this.snapshotLabel.Text = UiText.gsh();
            // 
            // snapshotCombo
            // 
            this.snapshotCombo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.snapshotCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.snapshotCombo.FormattingEnabled = true;
            this.snapshotCombo.IntegralHeight = false;
            this.snapshotCombo.Location = new System.Drawing.Point(368, 17);
            this.snapshotCombo.MaxDropDownItems = 20;
            this.snapshotCombo.Name = UiText.gsi();
            this.snapshotCombo.Size = new System.Drawing.Size(130, 21);
            this.snapshotCombo.TabIndex = 2;
            this.snapshotCombo.SelectedIndexChanged += new System.EventHandler(this.OnSnapshotChanged);
            // 
            // SelectSnapshotControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer);
            this.Controls.Add(this.snapshotLabel);
            this.Controls.Add(this.snapshotCombo);
            this.Name = UiText.gsj();
            this.Size = new System.Drawing.Size(503, 40);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel1.PerformLayout();
            this.splitContainer.Panel2.ResumeLayout(false);
            this.splitContainer.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #region ComboBox Classes
        class DriveComboItem
        {
            public LocationBase Drive;

            public override string ToString()
            {
                // The drop-down shows this text, so the drive list is sorted by the same name it
                // displays.
                return Drive.DisplayName();
            }
        }

        class VolumeComboItem
        {
            public SnapGroup Volume;

            public override string ToString()
            {
                return UiText.fal() + Volume.BasePath;
            }
        }

        class SnapshotComboItem
        {
            public Snapshot Snapshot;

            public override string ToString()
            {
                // Return copy for display in UI
                return Core.DateTimeFormatter.FormatDate(Snapshot.Timestamp);
            }
        }
        #endregion
    }
	#endregion
}
