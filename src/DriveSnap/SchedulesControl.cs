using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using a;
using App.Archiving;
using DriveSnap.Providers;

namespace DriveSnap
{
    /// <summary>
    /// The list of a folder's schedule rules with Add, Remove, Up and Down. It edits copies, so
    /// the caller's rules stay as they were until it takes GetEntries().
    /// </summary>
    internal class SchedulesControl : UserControl
    {
        private SnapshotGridView grid;
        private List<ScheduleRule> entries = new List<ScheduleRule>();

        public SchedulesControl()
        {
            // Sized before the anchored children are added, so they keep their places in it.
            Size = new Size(476, 235);
            grid = new SnapshotGridView();
            // The grid fits its columns on every resize, so they must exist before it is sized.
            grid.SetupColumns();
            grid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            grid.Size = new Size(395, 235);
            grid.AllowUserToDeleteRows = grid.RowHeadersVisible = false;
            Button buttonAdd = new Button { Anchor = AnchorStyles.Top | AnchorStyles.Right, Location = new Point(401, 0), Size = new Size(75, 23), Text = UiText.AddButtonText() };
            Button buttonRemove = new Button { Anchor = AnchorStyles.Top | AnchorStyles.Right, Location = new Point(401, 29), Size = new Size(75, 23), Text = UiText.RemoveButtonText() };
            Button buttonUp = new Button { Anchor = AnchorStyles.Top | AnchorStyles.Right, Location = new Point(401, 58), Size = new Size(75, 23), Text = UiText.MoveUpButtonText() };
            Button buttonDown = new Button { Anchor = AnchorStyles.Top | AnchorStyles.Right, Location = new Point(401, 87), Size = new Size(75, 23), Text = UiText.MoveDownButtonText() };
            buttonAdd.Click += (s, e) => grid.AddItem(ScheduleRule.CreateDefault(entries), true);
            buttonRemove.Click += ButtonRemove_Click;
            buttonUp.Click += (s, e) => MoveSelected(ScheduleRule.MoveUp);
            buttonDown.Click += (s, e) => MoveSelected(ScheduleRule.MoveDown);
            Controls.AddRange(new Control[] { grid, buttonAdd, buttonRemove, buttonUp, buttonDown });
        }

        internal void SetEntries(List<ScheduleRule> entries)
        {
            this.entries = ScheduleRule.CloneList(entries);
            grid.ApplySettings();
            grid.SetItems(this.entries);
        }

        internal List<ScheduleRule> GetEntries()
        {
            return entries;
        }

        private void ButtonRemove_Click(object sender, EventArgs e)
        {
            // Nothing selected removes nothing.
            ScheduleRule.Remove(entries, grid.GetSelectedItem());
            grid.RefreshCurrentRow();
        }

        private void MoveSelected(Action<List<ScheduleRule>, ScheduleRule> move)
        {
            ScheduleRule rule = grid.GetSelectedItem();
            if (rule != null)
            {
                move(entries, rule);
                grid.SetItems(entries);
                grid.SelectItem(rule);
            }
        }
    }
}
