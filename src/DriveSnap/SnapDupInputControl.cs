/*
 * Hosts the input grid for a duplicate search, together with a three-state include-all box, a
 * latest-only box and a summary label, and keeps a DupSelection in step with them. Each change in
 * the grid's included rows reaches OnGridIncludedChanged, which writes the included items' display
 * keys into the selection and refreshes the summary and the include-all state. RefreshGrid builds
 * the grid's columns and subscribes to IncludedChanged; DetachGridChanged removes that
 * subscription.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using a;
using App.Archiving;
using App.Filtering;
using Core;

namespace DriveSnap
{
    public class SnapDupInputControl : UserControl
    {
        private DupSelection selection;
        private bool updatingCheckState;
        private IContainer components;
        private SnapDupInputGridView grid;
        private CheckBox includeAllCheckBox;
        private ToolTip toolTip;
        private CheckBox latestOnlyCheckBox;
        private Label summaryLabel;

        internal DupSelection GetSelection()
        {
            return selection;
        }

        /// <summary>
        /// Setting Checked fires OnLatestOnlyChanged, which rebuilds the rows itself, so the early
        /// return avoids a second rebuild; when the box already matches, the rows are rebuilt here.
        /// </summary>
        internal void SetSelection(DupSelection value)
        {
            selection = value;
            if (latestOnlyCheckBox.Checked != selection.LatestOnly)
            {
                latestOnlyCheckBox.Checked = selection.LatestOnly;
                return;
            }
            grid.RebuildRows(latestOnlyCheckBox.Checked, true, true);
        }

        /// <summary>
        /// Keys come only from included items, in the order of the grid's included list.
        /// </summary>
        internal List<string> GetItemKeys()
        {
            List<string> keys = new List<string>();
            foreach (SnapItem item in GetItems())
            {
                keys.Add(item.GetDisplayKey());
            }
            return keys;
        }

        internal void SetItemKeys(List<string> value)
        {
            grid.SetIncludedKeys(value);
        }

        internal List<SnapItem> GetItems()
        {
            return grid.GetIncludedItems();
        }

        public SnapDupInputControl()
        {
            InitializeComponent();
        }

        internal void RefreshGrid()
        {
            grid.BuildColumns();
            grid.IncludedChanged += new EventHandler(OnGridIncludedChanged);
        }

        internal void DetachGridChanged()
        {
            grid.IncludedChanged -= new EventHandler(OnGridIncludedChanged);
        }

        private void OnGridIncludedChanged(object sender, EventArgs e)
        {
            GetSelection().InputDriveKeys = GetItemKeys();
            UpdateSummary();
        }

        /// <summary>
        /// Compares the included count with the number of distinct snap groups in the grid: 3 of 3
        /// gives Checked, 2 of 3 gives Indeterminate, and 0 gives Unchecked with the label hidden.
        /// </summary>
        private void UpdateSummary()
        {
            int includedCount = grid.GetIncludedTotal();
            bool allIncluded = (includedCount <= 0 ? false : includedCount == grid.GetVolumeCount());
            bool noneIncluded = includedCount == 0;
            // The flag stops OnIncludeAllChanged from treating this programmatic change as a user
            // click.
            updatingCheckState = true;
            includeAllCheckBox.CheckState = (allIncluded ? CheckState.Checked : (!noneIncluded ? CheckState.Indeterminate : CheckState.Unchecked));
            updatingCheckState = false;
            if (includedCount <= 0)
            {
                summaryLabel.Text = string.Empty;
                summaryLabel.Visible = false;
                return;
            }
            summaryLabel.Text = string.Concat(TextFormatter.FormatCount(UiText.flb(), includedCount), UiText.flc());
            summaryLabel.Visible = true;
        }

        /// <summary>
        /// Stores the choice in the selection before rebuilding, so the grid lists only each
        /// group's newest snapshot or all of them.
        /// </summary>
        private void OnLatestOnlyChanged(object sender, EventArgs e)
        {
            selection.LatestOnly = latestOnlyCheckBox.Checked;
            grid.RebuildRows(latestOnlyCheckBox.Checked, true, true);
        }

        private void OnIncludeAllChanged(object sender, EventArgs e)
        {
            if (!updatingCheckState)
            {
                // A user click on a three-state box can land on Indeterminate; it is turned into
                // Unchecked, which raises this handler again and clears all includes.
                if (includeAllCheckBox.CheckState == CheckState.Indeterminate)
                {
                    includeAllCheckBox.CheckState = CheckState.Unchecked;
                }
                if (includeAllCheckBox.CheckState == CheckState.Checked)
                {
                    grid.SetAllIncluded(true);
                    return;
                }
                if (includeAllCheckBox.CheckState == CheckState.Unchecked)
                {
                    grid.SetAllIncluded(false);
                }
            }
        }

        internal void ApplyInclude()
        {
            grid.RebuildRows(latestOnlyCheckBox.Checked, true, true);
        }

        internal void ApplyToolTips()
        {
            bool showToolTips = CacheManager.Settings.ShowToolTips;
            grid.ShowCellToolTips = showToolTips;
            toolTip.Active = showToolTips;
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
            DataGridViewCellStyle headerCellStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle defaultCellStyle = new DataGridViewCellStyle();
            components = new Container();
            includeAllCheckBox = new CheckBox();
            toolTip = new ToolTip(components);
            latestOnlyCheckBox = new CheckBox();
            summaryLabel = new Label();
            grid = new SnapDupInputGridView();
            ((ISupportInitialize)grid).BeginInit();
            SuspendLayout();
            includeAllCheckBox.AutoSize = true;
            includeAllCheckBox.Location = new Point(3, 3);
            includeAllCheckBox.Name = UiText.fld();
            includeAllCheckBox.Size = new Size(74, 17);
            includeAllCheckBox.TabIndex = 0;
            includeAllCheckBox.Text = UiText.fbd();
            includeAllCheckBox.ThreeState = true;
            toolTip.SetToolTip(includeAllCheckBox, UiText.fle());
            includeAllCheckBox.UseVisualStyleBackColor = true;
            includeAllCheckBox.CheckStateChanged += new EventHandler(OnIncludeAllChanged);
            latestOnlyCheckBox.AutoSize = true;
            latestOnlyCheckBox.Location = new Point(83, 3);
            latestOnlyCheckBox.Name = UiText.flf();
            latestOnlyCheckBox.Size = new Size(134, 17);
            latestOnlyCheckBox.TabIndex = 1;
            latestOnlyCheckBox.Text = UiText.flg();
            toolTip.SetToolTip(latestOnlyCheckBox, UiText.flh());
            latestOnlyCheckBox.UseVisualStyleBackColor = true;
            latestOnlyCheckBox.CheckedChanged += new EventHandler(OnLatestOnlyChanged);
            summaryLabel.AutoSize = true;
            summaryLabel.ForeColor = SystemColors.HotTrack;
            summaryLabel.Location = new Point(223, 4);
            summaryLabel.Name = UiText.fli();
            summaryLabel.Size = new Size(137, 13);
            summaryLabel.TabIndex = 2;
            summaryLabel.Text = UiText.flj();
            summaryLabel.Visible = false;
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            grid.AllowUserToResizeRows = false;
            grid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            grid.BackgroundColor = SystemColors.Control;
            grid.CellBorderStyle = DataGridViewCellBorderStyle.None;
            headerCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            headerCellStyle.BackColor = SystemColors.Control;
            headerCellStyle.Font = new Font(UiText.fbf(), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            headerCellStyle.ForeColor = SystemColors.WindowText;
            headerCellStyle.SelectionBackColor = SystemColors.Highlight;
            headerCellStyle.SelectionForeColor = SystemColors.HighlightText;
            headerCellStyle.WrapMode = DataGridViewTriState.False;
            grid.ColumnHeadersDefaultCellStyle = headerCellStyle;
            grid.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            defaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            defaultCellStyle.BackColor = SystemColors.Control;
            defaultCellStyle.Font = new Font(UiText.fbf(), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            defaultCellStyle.ForeColor = SystemColors.ControlText;
            defaultCellStyle.SelectionBackColor = SystemColors.Highlight;
            defaultCellStyle.SelectionForeColor = SystemColors.HighlightText;
            defaultCellStyle.WrapMode = DataGridViewTriState.False;
            grid.DefaultCellStyle = defaultCellStyle;
            grid.Location = new Point(0, 26);
            grid.MultiSelect = false;
            grid.Name = UiText.flk();
            grid.RowHeadersVisible = false;
            grid.SelectionMode = DataGridViewSelectionMode.CellSelect;
            grid.Size = new Size(473, 139);
            grid.StandardTab = true;
            grid.TabIndex = 3;
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(summaryLabel);
            Controls.Add(latestOnlyCheckBox);
            Controls.Add(includeAllCheckBox);
            Controls.Add(grid);
            Name = UiText.fll();
            Size = new Size(473, 167);
            ((ISupportInitialize)grid).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
