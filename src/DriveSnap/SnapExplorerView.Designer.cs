namespace DriveSnap
{
    partial class SnapExplorerView
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.button_RebuildCatalog = new System.Windows.Forms.Button();
            this.button_Refresh = new System.Windows.Forms.Button();
            this.statusPanel = new System.Windows.Forms.Panel();
            this.statusLabel = new Core.StatusLabel();
            this.snapshotControl1 = new DriveSnap.SnapshotControl();
            this.selectSnapshotControl1 = new DriveSnap.SelectSnapshotControl();
            this.statusPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // button_RebuildCatalog
            // 
            this.button_RebuildCatalog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_RebuildCatalog.AutoSize = true;
            this.button_RebuildCatalog.Location = new System.Drawing.Point(511, 20);
            this.button_RebuildCatalog.Name = "button_RebuildCatalog";
            this.button_RebuildCatalog.Size = new System.Drawing.Size(82, 23);
            this.button_RebuildCatalog.TabIndex = 2;
            this.button_RebuildCatalog.Text = "Catalog All...";
            this.toolTip1.SetToolTip(this.button_RebuildCatalog, "Creates a new catalog for the selected snapshot.  Useful if you previously chose" +
        " Selective catalog and need to update for Incremental searches.");
            this.button_RebuildCatalog.UseVisualStyleBackColor = true;
            this.button_RebuildCatalog.Click += new System.EventHandler(this.button_RebuildCatalog_Click);
            // 
            // button_Refresh
            // 
            this.button_Refresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button_Refresh.AutoSize = true;
            this.button_Refresh.Location = new System.Drawing.Point(451, 20);
            this.button_Refresh.Name = "button_Refresh";
            this.button_Refresh.Size = new System.Drawing.Size(54, 23);
            this.button_Refresh.TabIndex = 1;
            this.button_Refresh.Text = "Refresh";
            this.toolTip1.SetToolTip(this.button_Refresh, "Loads the current snapshot.  Useful for refreshing view while indexing catalog.");
            this.button_Refresh.UseVisualStyleBackColor = true;
            this.button_Refresh.Click += new System.EventHandler(this.button_Refresh_Click);
            // 
            // statusPanel
            // 
            this.statusPanel.Controls.Add(this.statusLabel);
            this.statusPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.statusPanel.Location = new System.Drawing.Point(0, 418);
            this.statusPanel.Name = "panel1";
            this.statusPanel.Size = new System.Drawing.Size(597, 27);
            this.statusPanel.TabIndex = 4;
            // 
            // statusLabel
            // 
            this.statusLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.statusLabel.AutoEllipsis = true;
            this.statusLabel.Location = new System.Drawing.Point(7, 3);
            this.statusLabel.Name = "statusStrip1";
            this.statusLabel.Size = new System.Drawing.Size(584, 21);
            this.statusLabel.TabIndex = 0;
            this.statusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // snapshotControl1
            // 
            this.snapshotControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.snapshotControl1.Location = new System.Drawing.Point(4, 49);
            this.snapshotControl1.Name = "snapshotControl1";
            this.snapshotControl1.Size = new System.Drawing.Size(589, 367);
            this.snapshotControl1.TabIndex = 3;
            // 
            // selectSnapshotControl1
            // 
            this.selectSnapshotControl1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.selectSnapshotControl1.Location = new System.Drawing.Point(1, 5);
            this.selectSnapshotControl1.Name = "selectSnapshotControl1";
            this.selectSnapshotControl1.Size = new System.Drawing.Size(444, 39);
            this.selectSnapshotControl1.TabIndex = 0;
            // 
            // SnapExplorerView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(597, 445);
            this.Controls.Add(this.statusPanel);
            this.Controls.Add(this.snapshotControl1);
            this.Controls.Add(this.button_Refresh);
            this.Controls.Add(this.selectSnapshotControl1);
            this.Controls.Add(this.button_RebuildCatalog);
            this.MinimumSize = new System.Drawing.Size(500, 400);
            this.Name = "SnapExplorerView";
            this.Text = "Drive Snap Explorer";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.SnapExplorerForm_FormClosed);
            this.Load += new System.EventHandler(this.SnapExplorerForm_Load);
            this.statusPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Button button_RebuildCatalog;
        private DriveSnap.SelectSnapshotControl selectSnapshotControl1;
        private System.Windows.Forms.Button button_Refresh;
        private DriveSnap.SnapshotControl snapshotControl1;
        private System.Windows.Forms.Panel statusPanel;
        private Core.StatusLabel statusLabel;
    }
}
