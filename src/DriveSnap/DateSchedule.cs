using DriveSnap.Properties;
using System;

namespace DriveSnap
{
	/// <summary>
	/// An abstract class that determines if a certain calendar date is in a list of dates. 
	/// </summary>
	/// <remarks>Concrete subclasses include DaysOfWeek and DaysOfMonth</remarks>
	public abstract class DateSchedule
	{
        /// <summary>
        /// Check if the given calendar date should be included in the list of dates. 
        /// </summary>
        /// <param name="date">Any calendar date to check.</param>
        /// <returns>true if the given date is included in the schedule.</returns>
        public abstract bool IsDateScheduled(DateTime date);
        /// <summary>
        /// Find the Next date in the list of dates after the given calendar date. 
        /// </summary>
        /// <param name="now">Any calendar date. </param>
        /// <returns>The next date in the list after the given calendar date.</returns>
        public abstract DateTime GetNextScheduledDate(DateTime now);
        /// <summary>
        /// Takes a day count and returns an int; the meaning of both is fixed by each subclass.
        /// </summary>
        public abstract int DaysInSchedule(int days);
        public abstract string ToDaysString();
        public abstract string ToFrequencyString();
        public abstract string ToConfigString();

		/// <summary>
		/// Look at the beginning of the given string and build a DateSchedule object of the correct subclass. 
		/// </summary>
		/// <param name="serialized">A string with the object's values serialized in it.</param>
		/// <returns>An initialized DateSchedule object.</returns>
		public static DateSchedule CreateFromConfigString(string serialized)
		{
			DateSchedule ds = null;
            // The exact everyday string is checked first, which suggests it may also begin with
            // the days-of-week prefix and would otherwise go through the list parser.
            if(serialized == StringConstants.dateschedule_daysofweek_everyday)
            {
                ds = new DaysOfWeek();
            }
			else if (serialized.StartsWith(StringConstants.dateschedule_daysofweek))
			{
				serialized = serialized.Substring(StringConstants.dateschedule_daysofweek.Length).Trim();
				string[] elements = serialized.Split(',');
                var dow = new DaysOfWeek();
                ds = dow;
				foreach(string element in elements)
				{
					// Blank entries from trailing or doubled commas are skipped; day names must
					// match DayOfWeek names, or Enum.Parse throws.
					if (!string.IsNullOrWhiteSpace(element))
						dow.daysOfWeek.Add((DayOfWeek)Enum.Parse(typeof(DayOfWeek), element));
				}
			}
			else if (serialized.StartsWith(StringConstants.dateschedule_daysofmonth))
			{
				serialized = serialized.Substring(StringConstants.dateschedule_daysofmonth.Length).Trim();
				string[] elements = serialized.Split(',');
                var dom = new DaysOfMonth();
                ds = dom;
				foreach (string element in elements)
				{
					// Blank entries are skipped; a non-numeric entry throws from int.Parse, and
					// the value range is not checked here.
					if (!string.IsNullOrWhiteSpace(element))
						dom.daysOfMonth.Add(int.Parse(element));
				}
			}
			else
            {
                // An unknown prefix throws rather than falling back to a default schedule.
                throw new ApplicationException(string.Format(StringConstants.error_dateschedule_invalid, serialized));
            }
			return ds;
		}

	}
}
