namespace Core
{
	internal class SuspendCounter
	{
		private int count;

		/// <summary>
		/// Suspends nest: each true must be matched by a false. Extra falls clamp at zero, so no
		/// debt builds up.
		/// </summary>
		internal void SetSuspended(bool suspended)
		{
			if (suspended)
			{
				this.count++;
				return;
			}
			SuspendCounter counter = this;
			int num = counter.count - 1;
			counter.count = num;
			if (num < 0)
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
