/*
 * Carries one schedule rule as the payload of rule-selection events; it is set once at
 * construction and read back through the getter.
 */
using System;
using App.Archiving;

namespace Core
{
	#region ScheduleRuleEventArgs
    internal class ScheduleRuleEventArgs : EventArgs
    {
        private ScheduleRule rule;

        /// <summary>
        /// The rule may be null; the grid passes null when no row remains to select.
        /// </summary>
        internal ScheduleRuleEventArgs(ScheduleRule rule)
        {
            SetScheduleRule(rule);
        }

        internal ScheduleRule GetScheduleRule()
        {
            return rule;
        }

        private void SetScheduleRule(ScheduleRule rule)
        {
            this.rule = rule;
        }
    }
	#endregion
}
