/*
 * Edits a list of ScheduleRule copies through a SnapshotGridView and a panel of time, frequency,
 * day and repeat controls. Selecting a row calls ShowRule, which fills the panel. Each panel
 * control's change event goes through Change, which writes into the shown rule and refreshes its
 * grid row. Add, Remove, Up and Down change the entries list and the grid together.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using a;
using App.Archiving;
using Core;
using DriveSnap.Providers;

namespace DriveSnap
{
    /// <summary>
    /// The list of a folder's schedule rules with Add, Remove, Up and Down, and below it the
    /// selected rule's start time, days and repeat. It edits copies, so the caller's rules stay as
    /// they were until it takes GetEntries().
    /// </summary>
    internal class SchedulesControl : UserControl
    {
        private SnapshotGridView grid;
        /// <summary>
        /// The control's own list of copies; GetEntries returns this same list, not a copy.
        /// </summary>
        private List<ScheduleRule> entries = new List<ScheduleRule>();
        // The rule the panel shows; null while the panel fills its controls, so that is no change.
        private ScheduleRule shown;
        /// <summary>
        /// Placed at y 153, six pixels under the 147-high grid, and 80 high, so it ends at 233
        /// inside the 235-high control; its bottom anchor keeps that gap as the control grows.
        /// </summary>
        private Panel editor = new Panel { Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right, Location = new Point(0, 153), Size = new Size(476, 80) };
        private DateTimePicker startTime = TimePicker(75, 0);
        /// <summary>
        /// The item order Daily, Weekly, Monthly must match the Recurrence array in the constructor
        /// and the indexes 0, 1 and 2 that ShowRule picks.
        /// </summary>
        private ComboBox frequency = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(165, 0), Size = new Size(100, 21), Items = { UiText.DailyKeyword(), UiText.WeeklyKeyword(), UiText.MonthlyKeyword() } };
        /// <summary>
        /// Holds DayOfWeek values for a weekly rule or the numbers 1 to 31 for a monthly one; it
        /// stays empty for a daily rule.
        /// </summary>
        private CheckedListBox days = new CheckedListBox { CheckOnClick = true, MultiColumn = true, Location = new Point(270, 0), Size = new Size(206, 80) };
        private CheckBox repeat = new CheckBox { Location = new Point(0, 28), Size = new Size(75, 20), Text = UiText.ScheduleRepeatCheckBox() };
        private DateTimePicker repeatEvery = TimePicker(75, 28);
        private DateTimePicker repeatUntil = TimePicker(75, 56);

        public SchedulesControl()
        {
            // Sized before the anchored children are added, so they keep their places in it.
            Size = new Size(476, 235);
            grid = new SnapshotGridView();
            // The grid fits its columns on every resize, so they must exist before it is sized.
            grid.SetupColumns();
            grid.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            // The buttons start at x 401, six pixels right of the 395-wide grid, and stay anchored
            // to the right edge with it.
            grid.Size = new Size(395, 147);
            grid.AllowUserToDeleteRows = grid.RowHeadersVisible = false;
            Button buttonAdd = new Button { Anchor = AnchorStyles.Top | AnchorStyles.Right, Location = new Point(401, 0), Size = new Size(75, 23), Text = UiText.AddButtonText() };
            Button buttonRemove = new Button { Anchor = AnchorStyles.Top | AnchorStyles.Right, Location = new Point(401, 29), Size = new Size(75, 23), Text = UiText.RemoveButtonText() };
            Button buttonUp = new Button { Anchor = AnchorStyles.Top | AnchorStyles.Right, Location = new Point(401, 58), Size = new Size(75, 23), Text = UiText.MoveUpButtonText() };
            Button buttonDown = new Button { Anchor = AnchorStyles.Top | AnchorStyles.Right, Location = new Point(401, 87), Size = new Size(75, 23), Text = UiText.MoveDownButtonText() };
            buttonAdd.Click += (s, e) => grid.AddItem(ScheduleRule.CreateDefault(entries), true);
            buttonRemove.Click += ButtonRemove_Click;
            buttonUp.Click += (s, e) => MoveSelected(ScheduleRule.MoveUp);
            buttonDown.Click += (s, e) => MoveSelected(ScheduleRule.MoveDown);
            grid.RuleSelected += (s, e) => ShowRule(e.GetScheduleRule());
            startTime.ValueChanged += (s, e) => Change(rule => rule.startTime = startTime.Value.TimeOfDay);
            frequency.SelectedIndexChanged += (s, e) => Change(rule =>
            {
                // A new Recurrence of the chosen kind replaces the old one, so the days ticked
                // before are dropped. ShowRule then rebuilds the day list, and when it returns
                // shown is the rule again, so Change still refreshes its row.
                rule.frequency = new Recurrence[] { new DailyRecurrence(), new WeeklyRecurrence(), new MonthlyRecurrence() }[frequency.SelectedIndex];
                ShowRule(rule);
            });
            // ItemCheck is raised before the item's state changes, so the new state comes from
            // e.NewValue.
            days.ItemCheck += (s, e) => Change(rule => CheckDay(rule, days.Items[e.Index], e.NewValue == CheckState.Checked));
            repeat.CheckedChanged += (s, e) => Change(rule => rule.repeatEnabled = repeat.Checked);
            repeatEvery.ValueChanged += (s, e) => Change(rule => rule.repeatEveryInterval = repeatEvery.Value.TimeOfDay);
            repeatUntil.ValueChanged += (s, e) => Change(rule => rule.repeatUntil = repeatUntil.Value.TimeOfDay);
            Label startLabel = new Label { Location = new Point(0, 3), Size = new Size(75, 13), Text = UiText.ScheduleStartTimeLabel() };
            Label untilLabel = new Label { Location = new Point(0, 59), Size = new Size(75, 13), Text = UiText.ScheduleRepeatUntilLabel() };
            editor.Controls.AddRange(new Control[] { startLabel, startTime, frequency, days, repeat, repeatEvery, untilLabel, repeatUntil });
            Controls.AddRange(new Control[] { grid, buttonAdd, buttonRemove, buttonUp, buttonDown, editor });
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

        private static DateTimePicker TimePicker(int x, int y)
        {
            // A time-only picker with up/down arrows: callers store DateTime.Today plus a TimeSpan
            // and read back only TimeOfDay, so 06:30 goes in as today at 06:30 and comes out as
            // 06:30.
            return new DateTimePicker { Format = DateTimePickerFormat.Time, ShowUpDown = true, Location = new Point(x, y), Size = new Size(85, 20) };
        }

        /// <summary>
        /// Shows the selected rule in the panel, the days of the month or week as its kind has them;
        /// no rule leaves the panel disabled.
        /// </summary>
        private void ShowRule(ScheduleRule rule)
        {
            shown = null;
            editor.Enabled = rule != null;
            if (rule != null)
            {
                startTime.Value = DateTime.Today + rule.startTime;
                // Index 0, daily, is the fallback for any recurrence that is neither weekly nor
                // monthly.
                frequency.SelectedIndex = rule.frequency is WeeklyRecurrence ? 1 : rule.frequency is MonthlyRecurrence ? 2 : 0;
                days.Items.Clear();
                // Narrower columns fit the 31 day numbers and wider ones the weekday names in the
                // 206-pixel list.
                days.ColumnWidth = rule.frequency is MonthlyRecurrence ? 35 : 70;
                // Each added item is ticked when the rule's day collection contains it.
                if (rule.frequency is WeeklyRecurrence weekly)
                    foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
                        days.Items.Add(day, weekly.days.Contains(day));
                if (rule.frequency is MonthlyRecurrence monthly)
                    for (int day = 1; day <= 31; day++)
                        days.Items.Add(day, monthly.days.Contains(day));
                repeat.Checked = rule.repeatEnabled;
                repeatEvery.Value = DateTime.Today + rule.repeatEveryInterval;
                repeatUntil.Value = DateTime.Today + rule.repeatUntil;
            }
            shown = rule;
        }

        /// <summary>
        /// Writes a change of the panel into the shown rule and its row.
        /// </summary>
        private void Change(Action<ScheduleRule> change)
        {
            if (shown != null)
            {
                change(shown);
                grid.UpdateItem(shown);
            }
        }

        private static void CheckDay(ScheduleRule rule, object day, bool on)
        {
            WeeklyRecurrence weekly = rule.frequency as WeeklyRecurrence;
            MonthlyRecurrence monthly = rule.frequency as MonthlyRecurrence;
            // Removal goes through the non-generic IList, so the boxed DayOfWeek or int from the
            // list is passed as it is; adding unboxes it for AddDay of the matching kind.
            if (!on)
                ((System.Collections.IList)weekly?.days ?? monthly.days).Remove(day);
            else if (weekly != null)
                weekly.AddDay((DayOfWeek)day);
            else
                monthly.AddDay((int)day);
        }

        private void ButtonRemove_Click(object sender, EventArgs e)
        {
            // Nothing selected removes nothing.
            ScheduleRule.Remove(entries, grid.GetSelectedItem());
            grid.RemoveCurrentRow();
        }

        private void MoveSelected(Action<List<ScheduleRule>, ScheduleRule> move)
        {
            ScheduleRule rule = grid.GetSelectedItem();
            if (rule != null)
            {
                // The list is reordered first, then the grid is reloaded from it and the moved
                // rule is selected again.
                move(entries, rule);
                grid.SetItems(entries);
                grid.SelectItem(rule);
            }
        }
    }
}
