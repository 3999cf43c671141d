using System;
using System.Collections.Generic;
using Core;
using DriveSnap.Providers;
using a;

namespace App.Archiving
{
	/// <summary>
	/// Holds a schedule for a folder - a start time, optional repeats during the day
	/// and the frequency (daily, weekly or monthly) at which it runs
	/// </summary>
	internal class ScheduleRule
	{
		/// <summary>
		/// These are the string keywords for serialization
		/// </summary>
		const string g_enabledKeyword = "enabled";
		const string g_wakeToRunKeyword = "wakeToRun";
		const string g_startTimeKeyword = "startTime";
		const string g_repeatEnabledKeyword = "repeatEnabled";
		const string g_repeatEveryIntervalKeyword = "repeatEveryInterval";
		const string g_repeatUntilKeyword = "repeatUntil";
		const string g_frequencyKeyword = "frequency";

		/// <summary>
		/// Delimiter for serialization
		/// </summary>
		protected const char Separator = ';';

		/// <summary>
		/// If true, this schedule is active.  If false, this schedule does not run.
		/// </summary>
		internal bool enabled;

		/// <summary>
		/// If true, this schedule should wake the machine up to run.
		/// </summary>
		internal bool wakeToRun = true;

		/// <summary>
		/// The time the schedule starts for this day
		/// </summary>
		internal TimeSpan startTime;

		/// <summary>
		/// If true, this schedule should repeat.
		/// </summary>
		internal bool repeatEnabled;

		/// <summary>
		/// The interval between repeats.
		/// </summary>
		internal TimeSpan repeatEveryInterval = new TimeSpan(1, 0, 0);  // Default to one hour

		/// <summary>
		/// The time each day to stop repeating
		/// </summary>
		internal TimeSpan repeatUntil = new TimeSpan(23, 59, 0);

		/// <summary>
		/// The frequency at which this schedule should fire off
		/// </summary>
       	internal Recurrence frequency = new DailyRecurrence();

		/// <summary>
		/// Creates a schedule that starts at the given time of day
		/// </summary>
		/// <param name="timeForSchedule"></param>
		internal ScheduleRule(TimeSpan timeForSchedule)
		{
			startTime = timeForSchedule;
		}

		/// <summary>
		/// Loads a serialized string into this object 
		/// </summary>
		/// <param name="schedStringToParse"></param>
		internal ScheduleRule(string schedStringToParse)
		{
			// Store off our data
			char[] delimiters = new char[] { Separator };
			// Each separator-delimited piece is one key/value pair. Pieces that fail to split are
			// skipped, and keys that are missing keep their field defaults.
			foreach (string s in schedStringToParse.Split(delimiters))
			{
				string key, value;
				if (PairParser.SplitPair(s, out key, out value))
				{
					// Keys are matched exactly. An unknown key is ignored, but a bad value for a
					// known key throws from the parse call.
					if (key == g_enabledKeyword)
						enabled = bool.Parse(value);
					else if (key == g_wakeToRunKeyword)
						wakeToRun = bool.Parse(value);
					else if (key == g_startTimeKeyword)
						startTime = PairParser.ParseTimeSpanFromConfigurationString(value);
					else if (key == g_repeatEnabledKeyword)
						repeatEnabled = bool.Parse(value);
					else if (key == g_repeatEveryIntervalKeyword)
					{
						// A zero interval is replaced by one hour, so repeat arithmetic never
						// divides by zero.
						repeatEveryInterval = PairParser.ParseTimeSpanFromConfigurationString(value);

                        // Don't let intervals become 0 - can happen with old values
						if (repeatEveryInterval == new TimeSpan(0))
							repeatEveryInterval = new System.TimeSpan(1, 0, 0);
					}
					else if (key == g_repeatUntilKeyword)
						repeatUntil = PairParser.ParseTimeSpanFromConfigurationString(value);
                    else if (key == g_frequencyKeyword)
						frequency = Recurrence.Parse(value);
				}
			}
		}

		/// <summary>
		/// Produces the text that the string constructor reads back. Copy and SchedulesEqual both
		/// depend on this round trip keeping every field.
		/// </summary>
		internal string Serialize()
		{
			string str =
				g_enabledKeyword + DriveSnap.KeyValueIO.keyValueBridge + enabled.ToString() +
				Separator + g_wakeToRunKeyword + DriveSnap.KeyValueIO.keyValueBridge + wakeToRun.ToString() +
				Separator + g_startTimeKeyword + DriveSnap.KeyValueIO.keyValueBridge + PairParser.SerializeTimeSpan(startTime) +
				Separator + g_repeatEnabledKeyword + DriveSnap.KeyValueIO.keyValueBridge + repeatEnabled.ToString() +
				Separator + g_repeatEveryIntervalKeyword + DriveSnap.KeyValueIO.keyValueBridge + PairParser.SerializeTimeSpan(repeatEveryInterval) +
				Separator + g_repeatUntilKeyword + DriveSnap.KeyValueIO.keyValueBridge + PairParser.SerializeTimeSpan(repeatUntil) +
				Separator + g_frequencyKeyword + DriveSnap.KeyValueIO.keyValueBridge + frequency.Serialize();

			return str;
		}

		/// <summary>
		/// Determines the date/time of the next schedule after or equal to the date/time given
		/// </summary>
		/// <param name="dateAndTime"></param>
		/// <returns></returns>
		internal DateTime NextRunAfter(DateTime dateAndTime)
		{
			// The date and time we fire off
			DateTime fireOffTime = System.DateTime.MaxValue;

			// Is the current date OK?
			DateTime goodDate = frequency.NextOccurrence(dateAndTime.Date);
			// Only the date part matters here. If the frequency allows today, today's start time
			// or a repeat can still fire; otherwise the search moves to a later day.
			if (goodDate == dateAndTime.Date)
			{
				// Today is a good day.  Obviously, we won't run until the start time - see if the given time is before or after
				if (dateAndTime.TimeOfDay < startTime)
				{
					// We haven't run today and its before go time
					fireOffTime = dateAndTime.Date.Add(startTime);
				}
				else
				{
					// We're after startTime, see if repeats are enabled and we have a repeat window we'll run in
					if ((dateAndTime.TimeOfDay < repeatUntil) && repeatEnabled && (repeatEveryInterval.TotalMinutes > 0))
					{
						// OK.  If we repeat at the given intervals, during the repeat window, see if any of those times are acceptable
						double totalOffesetMinutes = (dateAndTime.TimeOfDay.TotalMinutes - startTime.TotalMinutes)/ repeatEveryInterval.TotalMinutes;

						// We need at least 1, so round up
						double multipleOfIntervalToAdd = Math.Ceiling(totalOffesetMinutes) == totalOffesetMinutes ? totalOffesetMinutes + 1 : Math.Ceiling(totalOffesetMinutes);

						// Get the total number of minutes since the start of the day
						double minutesToAdd = startTime.TotalMinutes + multipleOfIntervalToAdd * repeatEveryInterval.TotalMinutes;

						// Is the time we're trying to insert before the end of the day of the last repeat?
						if (minutesToAdd <= repeatUntil.TotalMinutes)
						{
							// Make the value that we fire off - this is at the multiple of repeatEveryInterval from when we started
							// It should fall before the repeat end and be after the startTime - we already know its after now
							fireOffTime = dateAndTime.Date.AddMinutes(minutesToAdd);
						}
                    }
				}
			}

			// If we haven't found a time to fire off this schedule this day - get the next good day we will fire off
			if (fireOffTime == System.DateTime.MaxValue)
			{
				// A frequency with no reachable day returns MaxValue, so the result stays
				// MaxValue, meaning never.
				if (frequency.NextOccurrence(dateAndTime.Date.AddDays(1)) < System.DateTime.MaxValue.Date)
					fireOffTime = frequency.NextOccurrence(dateAndTime.Date.AddDays(1)).Add(startTime);
			}

			// Repeat example: start 6:00, every 60 minutes, now 8:30. The offset is 2.5 intervals,
			// which rounds up to 3, giving 9:00. At exactly 8:00 the offset is a whole 2, which
			// becomes 3, so the result is always strictly after a repeat the given time sits on. A
			// result past repeatUntil falls through to the next good day at startTime.
			return fireOffTime;
		}

		/// <summary>
		/// Returns a deep copy of this schedule
		/// </summary>
		/// <returns></returns>
		internal ScheduleRule Copy()
		{
			// A copy made by round-tripping the text shares no objects with the original,
			// including the frequency.
			string ourselves = Serialize();
			return new ScheduleRule(ourselves);
		}

		/// <summary>
		/// Determines the next date a schedule will be fired off after the date and time given
		/// </summary>
		/// <param name="schedules"></param>
		/// <param name="dateAndTime"></param>
		/// <returns></returns>
		internal static DateTime NextRunTime(List<ScheduleRule> schedules, DateTime dateAndTime)
		{
			// First save who's the best date
			DateTime minDate = System.DateTime.MaxValue;
			// A null list gives MaxValue, the same as a list with no enabled schedules.
			if (schedules == null)
				return minDate;

			// Check all our schedules
			foreach (ScheduleRule ourSchedule in schedules)
			{
				// Disabled schedules never affect the result.
				if (ourSchedule.enabled)
				{
					// The earliest time across all enabled schedules wins. On a tie the first one
					// found is kept.
					DateTime nextFireOff = ourSchedule.NextRunAfter(dateAndTime);
					if (nextFireOff < minDate)
						minDate = nextFireOff;
				}
			}

			return minDate;
		}

		/// <summary>
		/// Makes a list of schedules where each individual schedule is a copy of those in the list
		/// passed in.
		/// </summary>
		/// <param name="schedulesToCopy"></param>
		/// <returns></returns>
		internal static List<ScheduleRule> CloneList(List<ScheduleRule> schedulesToCopy)
		{
			// Copy our list
			List<ScheduleRule> newList = new List<ScheduleRule>();
			// Each item is rebuilt from its text, so editing the clones leaves the originals
			// untouched. A null list throws here.
			foreach (ScheduleRule ourSchedule in schedulesToCopy)
				newList.Add(new ScheduleRule(ourSchedule.Serialize()));
			
			return newList;
		}

        /// <summary>
        /// Determines if two schedule lists hold the same schedules in the same order
        /// </summary>
        /// <param name="schedules1"></param>
        /// <param name="schedules2"></param>
        /// <returns></returns>
        internal static bool SchedulesEqual(List<ScheduleRule> schedules1, List<ScheduleRule> schedules2)
        {
            // Trivial cases first
            if (schedules1 == null)
                return schedules2 == null;
            // At this point schedules1 is known to be non-null, so a null schedules2 means the
            // lists differ.
            if (schedules2 == null)
                return schedules1 == null;

            // Count has to match
            if (schedules1.Count != schedules2.Count)
                return false;

            // Counts match - now check them all
            for (int i = 0; i < schedules1.Count; ++i)
                if (schedules1[i].Serialize() != schedules2[i].Serialize())
                    return false;

            // All match
            return true;
        }

		/// <summary>
		/// Removes the given schedule from the schedule list
		/// </summary>
		/// <param name="schedules"></param>
		/// <param name="itemToRemove"></param>
		internal static void Remove(List<ScheduleRule> schedules, ScheduleRule itemToRemove)
		{
			// Removal uses the list's equality, which for this class is reference identity; an
			// item not in the list is ignored.
			schedules.Remove(itemToRemove);
		}

		/// <summary>
		/// Moves the given schedule up one slot in the schedule list
		/// </summary>
		/// <param name="schedules"></param>
		/// <param name="itemToMove"></param>
		internal static void MoveUp(List<ScheduleRule> schedules, ScheduleRule itemToMove)
		{
			int indexOfItem = schedules.IndexOf(itemToMove);
			// The first item or an absent item (index -1) is left where it is.
			if (indexOfItem > 0)
			{
				// The removed item sat at indexOfItem, so inserting at indexOfItem - 1 swaps it
				// with its upper neighbour.
				schedules.Remove(itemToMove);
				schedules.Insert(indexOfItem - 1, itemToMove);
			}
		}

		/// <summary>
		/// Moves the given schedule down one slot in the schedule list
		/// </summary>
		/// <param name="schedules"></param>
		/// <param name="itemToMove"></param>
		internal static void MoveDown(List<ScheduleRule> schedules, ScheduleRule itemToMove)
		{
			int indexOfItem = schedules.IndexOf(itemToMove);
			// The last item or an absent item is left where it is. After the removal the list is
			// one shorter, so inserting at indexOfItem + 1 stays in range.
			if (indexOfItem >= 0 && (indexOfItem < (schedules.Count - 1)))
			{
				schedules.Remove(itemToMove);
				schedules.Insert(indexOfItem + 1, itemToMove);
			}
		}

		/// <summary>
		/// Adds a new default schedule to the list
		/// </summary>
		/// <param name="schedules"></param>
		internal static ScheduleRule CreateDefault(List<ScheduleRule> schedules)
		{
			// The new default is disabled, daily and starts at 6:00, because those are the field
			// defaults.
			ScheduleRule dss = new ScheduleRule(new TimeSpan(6, 0, 0));  // 6am
			return Add(schedules, dss); 
		}

		/// <summary>
		/// Adds the given schedule to the list
		/// </summary>
		/// <param name="schedules"></param>
		/// <param name="newSchedule"></param>
		internal static ScheduleRule Add(List<ScheduleRule> schedules, ScheduleRule newSchedule)
		{
			// Add the schedule to the list
			schedules.Add(newSchedule);

			// Return it to the caller
			return newSchedule;
		}
	}
}
