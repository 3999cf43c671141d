using DriveSnap.Properties;
using System;
using System.Collections.Generic;

namespace DriveSnap
{
    /// <summary>
    /// An object that encapsulates a backup schedule with repeating options. A Schedule along with 
    /// a DateSchedule can also represent a NextBackupInstance if the enabled flag is not set. 
    /// A NextBackupInstance is a oneshot backup intended to run once as soon as possible. 
    /// </summary>
    /// <remarks>
    /// This serializes to a FIELD_SEP-separated set of name:value pairs. The DateSchedule is recursive in that 
    /// it may also contain field sep characters.
    /// </remarks>
    public class Schedule
    {
        protected const char FIELD_SEP = ';';
			
        /// <summary>
        /// If false, this NextBackupInstance was configured. 
        /// </summary>
        public bool enabled;

        /// <summary>
        /// The configured time for running the schedule. If a next backup instance, this is the next time to run it. 
        /// Interacts with the DateScheduleto determine which days of the week to run. 
        /// </summary>
        public TimeSpan startTime;

        /// <summary>
        /// If true, a scheduled backup will rerun repeatedly until the repeat-until-time if its not done. 
        /// </summary>
        public bool repeatEnabled;

        /// <summary>
        /// If true, scheduled operations will wake the computer to run.
        /// </summary>
        public bool wakeToRun = true;

        /// <summary>
        /// The time interval to run within the repeat until window. 
        /// </summary>
        public TimeSpan repeatEveryInterval = new TimeSpan(1, 0, 0);

        /// <summary>
        /// When repeating, this is the time to stop rerunning a backup.  
        /// </summary>
        public TimeSpan repeatUntil = new TimeSpan(23, 59, 0);

        /// <summary>
        /// Determines which days the schedule is run. Default is all days of the week. 
        /// </summary>
        public DateSchedule dateSchedule = new DaysOfWeek();

        /// <summary>
        /// New schedule. 
        /// </summary>
        /// <param name="startTime">The time of day to run. </param>
        public Schedule(TimeSpan startTime)
        {
            this.startTime = startTime;
        }
		
        /// <summary>
        /// Create a Schedule from configuration string. 
        /// </summary>
        /// <param name="fromConfigString">A configuration string to deserialize.</param>
        public Schedule(string fromConfigString)
        {
            // Fields absent from the string keep their initializer defaults, so a partial or older
            // config string still yields a usable schedule; unknown names are ignored, and a bad
            // bool or time value throws.
            string[] elements = fromConfigString.Split(FIELD_SEP);
            foreach (string s in elements)
            {
                string name, value;
                if (ConfigFuncs.ParseElement(s, out name, out value))
                {
                    // The dateSchedule value is the last field written and may itself contain
                    // FIELD_SEP, so it is read from its element to the end of the string.
                    if (name == StringConstants.schedule_enabled)
                        enabled = bool.Parse(value);
                    else if(name == StringConstants.schedule_wakeToRun)
                        wakeToRun = bool.Parse(value);
                    else if (name == StringConstants.schedule_today_startTime)
                        startTime = ConfigFuncs.ParseTimespan(value);
                    else if (name == StringConstants.schedule_repeat_enabled)
                        repeatEnabled = bool.Parse(value);
                    else if (name == StringConstants.schedule_repeat_every_interval)
                    {
                        repeatEveryInterval = ConfigFuncs.ParseTimespan(value);
                        // A zero interval would never advance the repeat, so it is read back as
                        // one hour, the same as the field default.
                        if (repeatEveryInterval == new TimeSpan(0, 0, 0))
                            repeatEveryInterval = new TimeSpan(1, 0, 0);
                    }
                    else if (name == StringConstants.schedule_repeat_until_time)
                        repeatUntil = ConfigFuncs.ParseTimespan(value);
                    else if (name == StringConstants.schedule_dateSchedule)
                    {
                        int first = Array.IndexOf(elements, s);
                        ConfigFuncs.ParseElement(string.Join(FIELD_SEP.ToString(), elements, first, elements.Length - first), out name, out value);
                        dateSchedule = DateSchedule.CreateFromConfigString(value);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Create a string describing this object that can be deserialized later from the constructor. 
        /// </summary>
        /// <returns></returns>
        public string ToConfigString()
        {
            // Field order here matches the parser, with dateSchedule last because its text can
            // contain FIELD_SEP and would otherwise swallow later fields.
            return "" +
                StringConstants.cfg_schedule_enabled + enabled.ToString() + StringConstants.cfg_FIELD_SEP +
                StringConstants.cfg_schedule_wakeToRun + wakeToRun.ToString() + StringConstants.cfg_FIELD_SEP +
                StringConstants.cfg_schedule_today_startTime + ConfigFuncs.Serialize(startTime) + StringConstants.cfg_FIELD_SEP +
                StringConstants.cfg_schedule_repeat_enabled + repeatEnabled.ToString() + StringConstants.cfg_FIELD_SEP +
                StringConstants.cfg_schedule_repeat_every_interval + ConfigFuncs.Serialize(repeatEveryInterval) + StringConstants.cfg_FIELD_SEP +
                StringConstants.cfg_schedule_repeat_until_time + ConfigFuncs.Serialize(repeatUntil) + StringConstants.cfg_FIELD_SEP +
                StringConstants.cfg_schedule_dateSchedule + dateSchedule.ToConfigString();
        }

        /// <summary>
        /// If this is a next backup instance schedule, that means that it is ignored (because enabled is false) 
        /// but it can still run once. This determines the next datetime when the schedule would expire. 
        /// </summary>
        /// <param name="now">The time now, usually DateTime.Now</param>
        /// <returns>The time when the schedule should be run.</returns>
        public DateTime GetNextExpiration(DateTime now)
        {
            // MaxValue means "no run found"; callers receive it unchanged when no day in the date
            // schedule ever matches.
            DateTime next = DateTime.MaxValue;
            DateTime nextScheduledDate = dateSchedule.GetNextScheduledDate(now.Date);
            if (nextScheduledDate == now.Date)
            {
                // Before today's start time, the next run is simply today at startTime.
                if (now.TimeOfDay < startTime)
                {
                    next = now.Date.Add(startTime);
                }
                else if (now.TimeOfDay < repeatUntil)
                {
                    // Past the start but before repeatUntil, only repeating schedules can still
                    // run today; otherwise it falls through to the next scheduled day.
                    if (repeatEnabled && repeatEveryInterval.TotalMinutes > 0)
                    {
                        var totalMinutesSinceMidnight = now.TimeOfDay.TotalMinutes;
                        var totalMinutesSinceScheduleStart = totalMinutesSinceMidnight - startTime.TotalMinutes;
                        var numberOfIntervals = totalMinutesSinceScheduleStart / repeatEveryInterval.TotalMinutes;
                        // An exact multiple means a run is due right now, so it skips to the
                        // following interval. Example: start 06:00, interval 60 min, now 08:00
                        // gives 2.0 intervals, so the next run is 3, at 09:00; now 08:30 gives
                        // 2.5, rounded up to 3, also 09:00.
                        var numberOfIntervalstoRun = Math.Ceiling(numberOfIntervals) == numberOfIntervals ? numberOfIntervals+1 : Math.Ceiling(numberOfIntervals);
                        var totalMinutesOfNextInterval = startTime.TotalMinutes + numberOfIntervalstoRun* repeatEveryInterval.TotalMinutes;
                        // A run landing exactly on repeatUntil is still allowed; anything later
                        // pushes to the next scheduled day.
                        if (totalMinutesOfNextInterval <= repeatUntil.TotalMinutes)
                        {
                            next = now.Date.AddMinutes(totalMinutesOfNextInterval);
                        }
                    }
                }
            }
            if (next == DateTime.MaxValue)
            {
                // Searches from tomorrow so today is never returned again once its runs are over.
                nextScheduledDate = dateSchedule.GetNextScheduledDate(now.Date.AddDays(1));
                // Guards Add(startTime), which would overflow if the date schedule returned its
                // MaxValue "never" date.
                if (nextScheduledDate < DateTime.MaxValue.Date)
                {
                    next = nextScheduledDate.Add(startTime);
                }
            }
            return next;
        }

        /// <summary>
        /// Make a deep copy of this Schedule. 
        /// </summary>
        /// <returns>A new Schedule with no references to the original (except calendar references which are immutable)</returns>
        public Schedule Copy()
        {
            // Round-trips through the config string, so any field that ToConfigString does not
            // write is lost in the copy.
            return new Schedule(ToConfigString());
        }
		
        #region static function to process List of Schedules

        /// <summary>
        /// works its way though a collection of Schedule objects, finds the next time one should run
        /// </summary>
        /// <param name="schedules">list of Schedules </param>
        /// <param name="now">should be DateTime.Now</param>
        /// <returns>The next time on the schedule</returns>
        public static DateTime GetNextScheduledTime(List<Schedule> schedules, DateTime now)
        {
            DateTime earliestTime = DateTime.MaxValue;
            if (schedules == null)
                return earliestTime;
            foreach (Schedule s in schedules)
            {
                // Disabled schedules (next backup instances) are skipped here; their time comes
                // only from calling GetNextExpiration directly.
                if (s.enabled)
                {
                    DateTime candidateTime = s.GetNextExpiration(now);
                    if (candidateTime < earliestTime)
                        earliestTime = candidateTime;
                }
            }
            return earliestTime;
        }

        /// <summary>
        /// Makes a deep copy of a list of Schedule objects. 
        /// </summary>
        /// <param name="schedules">A list of Schedule objects.</param>
        /// <returns></returns>
        public static List<Schedule> CopySchedules(List<Schedule> schedules)
        {
            List<Schedule> copy = new List<Schedule>();
            foreach(Schedule s in schedules)
            {
                copy.Add(new Schedule(s.ToConfigString()));
            }
            return copy;
        }

        /// <summary>
        /// Compares two lists of Schedule objects, true if they are equivalent. Internally done by serializing the objects and comparing the strings. 
        /// </summary>
        /// <param name="schedules1">One list of Schedule objects to compare with the other list.</param>
        /// <param name="schedules2">Another list of Schedule objects to compare with the other list.</param>
        /// <returns></returns>
        public static bool AreListsEqual(List<Schedule> schedules1, List<Schedule> schedules2)
        {
            // Two null lists count as equal; a null and a non-null list do not.
            if (schedules1 == null)
                return schedules2 == null;
            if (schedules2 == null)
                return schedules1 == null;
            if (schedules1.Count != schedules2.Count)
                return false;
            // Order matters: the same schedules in a different order compare as unequal.
            for (int count = 0; count < schedules1.Count; count++)
                if (schedules1[count].ToConfigString() != schedules2[count].ToConfigString())
                    return false;
            return true;
        }

        /// <summary>
        /// Removes a Schedule object from the list
        /// </summary>
        /// <param name="schedules">A list of Schedule objects</param>
        /// <param name="schedule">The Schedule object to delete. </param>
        static public void Remove(List<Schedule> schedules, Schedule schedule)
        {
            schedules.Remove(schedule);
        }

        /// <summary>
        /// Moves the Schedule object up one position in the list
        /// </summary>
        /// <param name="schedules">A list of Schedules</param>
        /// <param name="schedule">The Schedule object to move. </param>
        static public void MoveUp(List<Schedule> schedules, Schedule schedule)
        {
            int index = schedules.IndexOf(schedule);
            // The first item (index 0) and items not in the list (index -1) stay where they are.
            if (index > 0)
            {
                schedules.Remove(schedule);
                schedules.Insert(index - 1, schedule);
            }
        }

        /// <summary>
        /// Moves the Schedule object down one position in the list. 
        /// </summary>
        /// <param name="schedules">A list of Schedules.</param>
        /// <param name="schedule">The Schedule object to move. </param>
        static public void MoveDown(List<Schedule> schedules, Schedule schedule)
        {
            int index = schedules.IndexOf(schedule);
            // The last item and items not in the list stay where they are.
            if (index >= 0 && index < schedules.Count - 1)
            {
                schedules.Remove(schedule);
                schedules.Insert(index + 1, schedule);
            }
        }
        /// <summary>
        /// Creates and appends a new Schedule item to the given list of Schedule objects. 
        /// </summary>
        /// <param name="schedules">A list of Schedule objects. </param>
        /// <returns>The new Schedule object</returns>
        static public Schedule AddSchedule(List<Schedule> schedules)
        {
            Schedule newSchedule = new Schedule(new TimeSpan(6, 0, 0));	//6am sounds good
            return AddSchedule(schedules, newSchedule);
        }

        /// <summary>
        /// Appends an existing copy of Schedule to the end of the given list. Used by the One Shot dialog which has its own copy to make changes until 
        /// the user hits save. 
        /// </summary>
        /// <param name="schedules">A list of Schedule objects</param>
        /// <param name="schedule">A Schedule object to add</param>
        /// <returns>The same Schedule object that was added. </returns>
        static public Schedule AddSchedule(List<Schedule> schedules, Schedule schedule)
        {
            schedules.Add(schedule);
            return schedule;
        }
        #endregion
    }
}
