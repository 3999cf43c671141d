/*
 * Nested suspend count: true adds one, false removes one but never below zero; suspended while
 * above zero.
 */
namespace Core
{
	internal class SuspendCounter
	{
		private int count;

		internal void SetSuspended(bool suspended)
		{
			if (suspended)
			{
				this.count++;
				return;
			}
			int remaining = this.count - 1;
			this.count = remaining;
			if (remaining < 0)
			{
				this.count = 0;
			}
		}

		internal bool IsSuspended()
		{
			return this.count > 0;
		}
	}
}
