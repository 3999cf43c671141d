using System;
using System.Collections.Generic;
using Core;
using DriveSnap.Providers;
using a;

namespace Core
{
	/// <summary>
	/// An abstract class to determine the days a schedule can run
	/// </summary>
	internal abstract class Recurrence
	{
		/// <summary>
		/// Possible types
		/// </summary>
		protected const string DailyLabel = "Daily";
		protected const string WeeklyLabel = "Weekly";
		protected const string MonthlyLabel = "Monthly";

		/// <summary>
		/// Determines if we run on a given day
		/// </summary>
		/// <param name="day"></param>
		/// <returns></returns>
		internal abstract bool Matches(DateTime day);

		/// <summary>
		/// Returns the next day after date passed in - or the same day, if they pass that in
		/// What day we'll run on, or MaxValue for don't ever run
		/// </summary>
		internal abstract DateTime NextOccurrence(DateTime day);

		/// <summary>
		/// Determines how many times we'll run in the n days given
		/// </summary>
		/// <param name="numDays"></param>
		/// <returns></returns>
		internal abstract int CountFrom(int numDays);

		/// <summary>
		/// Returns the list of values we'll run on
		/// </summary>
		/// <returns></returns>
		internal abstract string Describe();

		/// <summary>
		/// Returns a prefix used to determine the class we should instantiate
		/// </summary>
		/// <returns></returns>
		internal abstract string GetPrefix();

		/// <summary>
		/// Returns the serialized form of this frequency
		/// </summary>
		/// <returns></returns>
		internal abstract string Serialize();

		/// <summary>
		/// Gets an instance of us given a string
		/// </summary>
		/// <param name="text"></param>
		/// <returns></returns>
		internal static Recurrence Parse(string text)
		{
			// What type do we instantiate?
			Recurrence dssFreq = null;

			// Daily schedule
			if (text == UiText.DailyKeyword())
			{
				// Daily must match the keyword exactly, while weekly and monthly only need to
				// start with their keyword.
				dssFreq = new DailyRecurrence();
			}
			else if (text.StartsWith(UiText.WeeklyKeyword()))
			{
				// Remove prefix
				text = text.Substring(UiText.WeeklyKeyword().Length).Trim();

				// Save off the days
				WeeklyRecurrence dssWeekly = new WeeklyRecurrence();
				// Blank entries, such as those from a trailing comma or an empty list, are
				// skipped. Parsing does not remove duplicates, unlike AddDay.
				dssFreq = dssWeekly;

				// Determine the values we run on
				string[] strDays = text.Split(new char[] { ',' });

				// Create our days 
				foreach (string str in strDays)
					if (!string.IsNullOrWhiteSpace(str))
						dssWeekly.days.Add(PairParser.ParseEnumFromConfigurationString<DayOfWeek>(str));
			}
			else if (text.StartsWith(UiText.MonthlyKeyword()))
			{
				// Remove prefix
				text = text.Substring(UiText.MonthlyKeyword().Length).Trim();

				// Save off the days
				MonthlyRecurrence dssMonthly = new MonthlyRecurrence();
				// An entry that is not an integer throws. Day numbers are not range-checked here.
				dssFreq = dssMonthly;

				// Determine the values we run on
				string[] strDays = text.Split(new char[] { ',' });

				// Create our days 
				foreach (string str in strDays)
					if (!string.IsNullOrWhiteSpace(str))
						dssMonthly.days.Add(int.Parse(str));
			}
			else
			{
				// Unknown type
				throw new System.ApplicationException(string.Format(UiText.ScheduleUnknownType(), text));
			}

			// Return our instance
			return dssFreq;
		}
	}
}

namespace DriveSnap.Providers
{
	/// <summary>
	/// Daily schedules
	/// </summary>
	internal class DailyRecurrence : Recurrence
	{
		internal override bool Matches(DateTime day)
		{
			return true;
		}

		internal override DateTime NextOccurrence(DateTime day)
		{
			// Every day qualifies, so the time of day is dropped and the same date is returned.
			return day.Date;
		}

		internal override int CountFrom(int numDays)
		{
			// Always run
			return numDays;
		}

		internal override string Describe()
		{
			// Always run
			return string.Empty;
		}

		internal override string GetPrefix()
		{
			return UiText.DailyKeyword();
		}

		internal override string Serialize()
		{
			// nothing special: daily
			return UiText.DailyKeyword();
		}
	}

	/// <summary>
	/// Weekly schedules
	/// </summary>
	internal class WeeklyRecurrence : Recurrence
	{
		internal override bool Matches(DateTime day)
		{
			return days.Contains(day.DayOfWeek);
		}

		internal override DateTime NextOccurrence(DateTime day)
		{
			// Seven days cover every weekday, so a non-empty list always finds a date; an empty
			// list gives MaxValue.
			for (int i = 0; i < 7; ++i)
			{
				DateTime runOnTest = day.Date.AddDays(i);
				if (days.Contains(runOnTest.DayOfWeek))
					return runOnTest;
			}

			// No luck within a week - seems weird
			return System.DateTime.MaxValue;
		}

		internal override int CountFrom(int numDays)
		{
			int retVal = 0;
			for (int i = 0; i < numDays; ++i)
			{
				// The count starts from today's date, not from a date passed in.
				DateTime runOnTest = System.DateTime.Now.Date.AddDays(i);
				if (days.Contains(runOnTest.DayOfWeek))
					++retVal;
			}

			return retVal;
		}

		/// <summary>
		/// Unlike Parse, AddDay keeps the day list free of duplicates.
		/// </summary>
		internal void AddDay(DayOfWeek dow)
		{
			if (!days.Contains(dow))
				days.Add(dow);
		}

		internal override string Describe()
		{
			string runOnOutput = UiText.EmptyString();
			foreach (DayOfWeek dayOfTheWeek in days)
			{
				if (!string.IsNullOrEmpty(runOnOutput))
					runOnOutput += UiText.ListDelimiter();
				runOnOutput += dayOfTheWeek.ToString();
			}

			return runOnOutput;
		}

		internal override string GetPrefix()
		{
			return UiText.WeeklyKeyword();
		}

		internal override string Serialize()
		{
			// Days are written in list order, joined by the list delimiter, after the run-on
			// prefix.
			return UiText.WeeklyKeyword() + Describe();
		}

		internal List<DayOfWeek> days = new List<DayOfWeek>();
	}

	/// <summary>
	/// Monthly schedules
	/// </summary>
	internal class MonthlyRecurrence : Recurrence
	{
		internal override bool Matches(DateTime day)
		{
			return days.Contains(day.Day);
		}

		internal override DateTime NextOccurrence(DateTime day)
		{
			// The scan covers 31 calendar days from the given date. A day number that does not
			// occur within that span, such as 31 counted from the start of February, returns
			// MaxValue.
			for (int i = 0; i < 31; ++i)
			{
				DateTime runOnTest = day.Date.AddDays(i);
				// Only the day of the month is compared, so 31 matches only in months that have a
				// 31st.
				if (days.Contains(runOnTest.Day))
					return runOnTest;
			}

			// No luck within a month - seems weird
			return System.DateTime.MaxValue;
		}

		internal override int CountFrom(int numDays)
		{
			int retVal = 0;
			for (int i = 0; i < numDays; ++i)
			{
				DateTime runOnTest = System.DateTime.Now.Date.AddDays(i);
				if (days.Contains(runOnTest.Day))
					++retVal;
			}

			return retVal;
		}

		/// <summary>
		/// Keeps the day list free of duplicates; the day number is not range-checked.
		/// </summary>
		internal void AddDay(int dayToRunOn)
		{
			if (!days.Contains(dayToRunOn))
				days.Add(dayToRunOn);
		}

		internal override string Describe()
		{
			string runOnOutput = UiText.EmptyString();
			foreach (int dayOfTheMonth in days)
			{
				if (!string.IsNullOrEmpty(runOnOutput))
					runOnOutput += UiText.ListDelimiter();
				runOnOutput += dayOfTheMonth.ToString();
			}

			return runOnOutput;
		}

		internal override string GetPrefix()
		{
			return UiText.MonthlyKeyword();
		}

		internal override string Serialize()
		{
			return UiText.MonthlyKeyword() + Describe();
		}

		internal List<int> days = new List<int>();
	}
}
