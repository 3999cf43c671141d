using System;

namespace DriveSnap
{
	/// <summary>
	/// Arguments for the ScheduleChanged EventHandler. The values are readonly, but provide enough information to 
	/// read the existing schedule and construct a new adjusted schedule. 
	/// </summary>
	public class ScheduleChangedEventArgs : EventArgs
	{
		readonly TimeSpan startTime;
		readonly bool repeatEnabled;
		readonly TimeSpan repeatEveryInterval;
		readonly TimeSpan repeatUntil;
		/// <summary>
		/// Only the reference is kept, so this shares the DateSchedule with whoever raised the
		/// event.
		/// </summary>
		readonly DateSchedule dateSchedule;
		readonly bool enabled;
		readonly bool wakeToRun;

		/// <summary>
		/// Carries the same fields as Schedule, so a handler can build a new Schedule from it
		/// without holding the original.
		/// </summary>
		public ScheduleChangedEventArgs(TimeSpan startTime, bool repeatEnabled, TimeSpan repeatEveryInterval, TimeSpan repeatUntil, DateSchedule dateSchedule, bool enabled, bool wakeToRun)
		{
			this.startTime = startTime;
			this.repeatEnabled = repeatEnabled;
			this.repeatEveryInterval = repeatEveryInterval;
			this.repeatUntil = repeatUntil;
			this.dateSchedule = dateSchedule;
			this.enabled = enabled;
			this.wakeToRun = wakeToRun;
		}

		public TimeSpan StartTime => startTime;  
		public bool RepeatEnabled => repeatEnabled; 
		public TimeSpan RepeatEveryInterval => repeatEveryInterval; 
		public TimeSpan RepeatUntil => repeatUntil; 
		public DateSchedule DateSchedule => dateSchedule; 
		public bool Enabled => enabled; 
		public bool WakeToRun => wakeToRun; 
	}
}
