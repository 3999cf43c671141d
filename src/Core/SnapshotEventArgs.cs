using System;
using App.Archiving;

namespace Core
{
	#region ScheduleRuleEventArgs
    /// <summary>
    /// Carries the selected item; it may be null, which both controls use to mean nothing is
    /// selected.
    /// </summary>
    internal class ScheduleRuleEventArgs : EventArgs
    {
        private ScheduleRule item;

        internal ScheduleRuleEventArgs(ScheduleRule hardlink)
        {
            // The item is set only at construction, so handlers all see the same value.
            SetSnapshotItem(hardlink);
        }

        internal ScheduleRule GetScheduleRule()
        {
            return item;
        }

        private void SetSnapshotItem(ScheduleRule e)
        {
            item = e;
        }
    }
	#endregion
}
