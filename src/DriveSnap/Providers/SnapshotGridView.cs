using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using App.Archiving;
using ScheduleRuleEventArgs = Core.ScheduleRuleEventArgs;
using a;

namespace DriveSnap.Providers
{
	#region SnapshotGridView
    // A specialization of the GridView that lists schedule rules.
    internal class SnapshotGridView : DriveSnap.BetterGridView
    {
        /// <summary>
        /// Column indexes returned by AddColumn during SetupColumns; they stay unset until SetupColumns
        /// runs, and every cell access below depends on them.
        /// </summary>
        internal int FirstFlagColumn;
        internal int SecondFlagColumn;
        internal int ValueColumn;
        internal int DescriptionColumn;
        internal int DetailColumn;

        /// <summary>
        /// Raised around programmatic row selection and removal so OnSelectionChanged does not fire
        /// RuleSelected a second time.
        /// </summary>
        private bool suppressSelectionEvents;
        /// <summary>
        /// Raised while UpdateRowCells writes cells, so OnCellValueChanged does not treat those
        /// writes as user edits.
        /// </summary>
        private bool suppressValueEvents;

        public SnapshotGridView()
            : base()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();

            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }

        // An event to notify the main panel whenever we change which rule is selected.
        internal event EventHandler<ScheduleRuleEventArgs> RuleSelected;

        protected void RaiseRuleSelected(ScheduleRuleEventArgs e)
        {
            // Copy the delegate first so a handler unsubscribing between the null test and the
            // call cannot cause a null invocation.
            EventHandler<ScheduleRuleEventArgs> handler = RuleSelected;
            if (handler != null) handler(this, e);
        }

        // Notify listeners of the given rule
        private void RaiseRuleSelected(ScheduleRule rule)
        {
            // A null rule is wrapped as well, so listeners receive args whose item is null when
            // nothing is selected.
            RaiseRuleSelected(new ScheduleRuleEventArgs(rule));
        }

        // Setup the GridView
        internal void SetupColumns()
        {
            // General
            BackgroundColor = Color.Honeydew;
            // Header wrapping stays off and the horizontal bar hidden because RedrawGrid fits the
            // columns to the width instead.
            ColumnHeadersDefaultCellStyle.WrapMode = DataGridViewTriState.False;
            HorizontalScrollBar.Visible = false;
            SelectionMode = DataGridViewSelectionMode.CellSelect;
            StandardTab = true;

            // Clear
            Rows.Clear();
            // Rows are cleared before columns, so no row is left holding cells for columns that no
            // longer exist.
            Columns.Clear();

            // Add the columns
            FirstFlagColumn = AddColumn(UiText.gpl(), 60, UiText.hoc(), true);

            SecondFlagColumn = AddColumn(UiText.ggl(), 60, UiText.hod(), true);
            ValueColumn = AddColumn(UiText.grh(), 60, UiText.hoe(), DataGridViewContentAlignment.MiddleCenter);
            DescriptionColumn = AddColumn(UiText.hof(), 200, UiText.hog(), DataGridViewContentAlignment.MiddleLeft);
            DetailColumn = AddColumn(UiText.hoh(), 200, UiText.hoi());

            // Adjust some columns
            ApplySortParams();

            // Reposition the columns
            RedrawGrid();
        }

        internal void RemoveCurrentRow()
        {
            // Remove the rule of the current row (if any)
            if (CurrentRow != null &&
                CurrentRow.Index >= 0 &&
                CurrentRow.Tag != null)
            {
                // A Tag that is not a ScheduleRule becomes null here, and RemoveItem then matches
                // no row and returns false.
                RemoveItem(CurrentRow.Tag as ScheduleRule);
            }
        }

        internal void NoOpHandler()
        {
        }

        // Called when resizing to recalculate the best fit for the columns
        internal void RedrawGrid()
        {
            // Only DetailColumn is passed, so it is the column sized to the space the others
            // leave.
            RecalculateColSize(DetailColumn);

            // Update all
            Invalidate();
            Update();
        }

        /// <summary>
        /// Every resize calls RedrawGrid so the detail column keeps filling the visible width.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            // Reposition the columns
            RedrawGrid();
        }

        // This is our own ItemSource, unsorted.
        internal List<ScheduleRule> GetAllItems()
        {
            List<ScheduleRule> result = new List<ScheduleRule>();

            foreach (DataGridViewRow row in Rows)
            {
                if (row.Tag != null)
                {
                    // Rows whose Tag is null, such as rows added but not yet tagged, are skipped,
                    // so the list can hold fewer entries than Rows.Count.
                    result.Add(row.Tag as ScheduleRule);                    
                }
            }

            return result;
        }

        /// <summary>
        /// The rule goes into the Tag before UpdateRowCells runs, because UpdateRowCells reads the
        /// rule back from the Tag; selectRow picks whether the new row is also selected and announced.
        /// </summary>
        internal void AddItem(ScheduleRule rule, bool selectRow)
        {
            // Add the rule to the end of the grid
            int rowIndex = Rows.Add();
            Rows[rowIndex].Tag = rule;
            Rows[rowIndex].Height = 20;     // Default row height

            // Update the row
            UpdateRowCells(rowIndex);

            if (selectRow)
            {
                SelectRow(rowIndex);
            }
        }

        /// <summary>
        /// Rows are matched by reference, so a different rule object with equal data is not found;
        /// returns true only when a row was removed.
        /// </summary>
        internal bool RemoveItem(ScheduleRule rule)
        {

            bool result = false;
            foreach (DataGridViewRow row in Rows)
            {
                if (row.Tag == rule)
                {
                    // Flag
                    result = true;

                    // Flag so we avoid doing a SelectionChanged event
                    suppressSelectionEvents = true;

                    // Removing the current row makes the grid change the selection itself, and
                    // that event is suppressed here because SelectRow or the null event below
                    // announces the result once.
                    Rows.Remove(row);

                    suppressSelectionEvents = false;

                    // In case this was the last row, select a new one.
                    if (Rows.Count > 0)
                    {
                        SelectRow(0);
                    }
                    else
                    {
                        RaiseRuleSelected(new ScheduleRuleEventArgs(null));
                    }

                    // Leaving the loop here stops the foreach from going on after the collection
                    // it walks has changed.
                    break;
                }
            }

            return result;
        }

        internal void SelectItem(ScheduleRule rule)
        {
            // Find the grid row with this rule
            DataGridViewRow row = FindRowFor(rule);
            // If we found it, select it.
            if (row != null)
            {
                SelectRow(row.Index);
            }
        }

        /// <summary>
        /// Only negative indexes are refused; an index at or past Rows.Count throws. Rows without a
        /// rule are neither selected nor announced.
        /// </summary>
        internal void SelectRow(int rowIndex)
        {
            // Check the index is within range
            if (rowIndex >= 0)
            {
                // Attempt to get the tag (object associated with grid row) as a rule
                ScheduleRule rule = Rows[rowIndex].Tag as ScheduleRule;
                // If successful, send the information to the main form.
                if (rule != null)
                {
                    // The base selection call raises SelectionChanged, which is muted so listeners
                    // get exactly one event from the call below.
                    suppressSelectionEvents = true;

                    // Select the first cell in the row
                    base.SelectCell(rowIndex, 0, true);

                    suppressSelectionEvents = false;

                    RaiseRuleSelected(rule);
                }
            }
        }

        /// <summary>
        /// Negative indexes and rows without a rule are ignored; an index past the end throws.
        /// </summary>
        internal void UpdateRowCells(int rowIndex)
        {
            // Check the important rows are within range.
            if (rowIndex >= 0)
            {
                // Attempt to get the tag object as a rule
                ScheduleRule rule = Rows[rowIndex].Tag as ScheduleRule;
                if (rule != null)
                {
                    // Every cell write below raises CellValueChanged, and without this flag each
                    // one would be written back to the rule and announced.
                    suppressValueEvents = true;

                    // Add grid items
                    SetCellValue(rowIndex, FirstFlagColumn, rule.enabled);
                    SetCellValue(rowIndex, SecondFlagColumn, rule.wakeToRun);
                    SetCellValue(rowIndex, ValueColumn, rule.startTime.ToString(UiText.gzb()));

                    // Describe the repeat settings in the tooltip
                    Rows[rowIndex].Cells[ValueColumn].ToolTipText =
                        ((rule.repeatEnabled)
                        ? UiText.hoj() + rule.repeatEveryInterval.ToString(UiText.gzb()) + UiText.hok() + rule.repeatUntil.ToString(UiText.gzb()) + UiText.ezp()
                        : string.Empty);

                    // Description, with a suffix when repeating
                    string description = rule.frequency.GetPrefix();
                    // The suffix marks repeating rules in the description; the repeat details
                    // appear only in the value column tooltip.
                    if (rule.repeatEnabled)
                        description += UiText.hol();
                    SetCellValue(rowIndex, DescriptionColumn, description);

                    SetCellValue(rowIndex, DetailColumn, rule.frequency.Describe());

                    suppressValueEvents = false;
                }
            }
        }

        internal void UpdateItem(ScheduleRule rule)
        {
            // Attempt to find the grid row that has this rule
            DataGridViewRow row = FindRowFor(rule);

            // If we find it, update it.
            if (row != null)
            {
                UpdateRowCells(row.Index);
            }
        }

        /// <summary>
        /// An empty list still raises RuleSelected with a null rule, so listeners clear
        /// whatever they showed for the previous list.
        /// </summary>
        internal void SetItems(List<ScheduleRule> rules)
        {
            // AddItem is called with false so only the single SelectRow(0) below raises an event,
            // not one per row.
            Rows.Clear();
            foreach (ScheduleRule rule in rules)
            {
                AddItem(rule, false);
            }
            RedrawGrid();

            if (Rows.Count > 0)
            {
                SelectRow(0);
            }
            else
            {
                RaiseRuleSelected(null as ScheduleRule);
            }
        }

        /// <summary>
        /// The base OnSelectionChanged is not called here, so SelectionChanged handlers are not
        /// raised through this override; a null current rule raises nothing.
        /// </summary>
        protected override void OnSelectionChanged(EventArgs e)
        {
            // If this isn't a programmatic change, we notify the main form.
            if (!suppressSelectionEvents)
            {
                ScheduleRule current = GetSelectedItem();
                if (current != null)
                {
                    RaiseRuleSelected(current);
                }
            }
        }

        internal ScheduleRule GetSelectedItem()
        {
            // Attempt to get the object associated with this row as a rule
            ScheduleRule result = null;
            if (CurrentRow != null)
            {
                result = CurrentRow.Tag as ScheduleRule;
            }

            return result;
        }

        /// <summary>
        /// Returns the first row whose Tag is this same object, or null when there is none.
        /// </summary>
        internal DataGridViewRow FindRowFor(ScheduleRule rule)
        {
            // Find the grid row associated with this object
            DataGridViewRow result = null;
            foreach (DataGridViewRow row in Rows)
            {
                if (// This test compare indexes, not data, but that's what we want
                    row.Tag == rule)
                {
                    result = row;
                    break;
                }
            }

            return result;
        }

        protected override void OnCellValueChanged(DataGridViewCellEventArgs e)
        {
            // ignore programmatic updates
            if (!suppressValueEvents)
            {
                // Propagate CheckBox changes to the underlying rule and notify listeners.
                if (e.ColumnIndex == FirstFlagColumn || e.ColumnIndex == SecondFlagColumn)
                {
                    // Both check boxes are read back from the current row on any change to either
                    // one, and a rule that changed in both fields raises two events.
                    if (CurrentRow != null)
                    {
                        ScheduleRule rule = CurrentRow.Tag as ScheduleRule;
                        if (rule != null)
                        {
                            bool isChecked;

                            // Get new value
                            isChecked = base.IsCellChecked(CurrentRow, FirstFlagColumn);
                            // If new value is different from old value
                            if (isChecked != rule.enabled)
                            {
                                // Update underlying object
                                rule.enabled = isChecked;
                                // The rule object is edited in place, so everything else holding
                                // the same rule sees the new value.
                                RaiseRuleSelected(rule);
                            }

                            // Get new value
                            isChecked = base.IsCellChecked(CurrentRow, SecondFlagColumn);
                            // If new value is different from old value
                            if (isChecked != rule.wakeToRun)
                            {
                                // Update underlying object
                                rule.wakeToRun = isChecked;
                                RaiseRuleSelected(rule);
                            }
                        }
                    }
                }
            }

            // Let base class process the event
            base.OnCellValueChanged(e);
        }

        internal void ApplySettings()
        {
            // Tooltips, including the repeat description, appear only when this cached setting is
            // on.
            ShowCellToolTips = CacheManager.Settings.ShowToolTips;
        }
    }
	#endregion
}
