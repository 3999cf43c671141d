using App.Filtering;
using System;

namespace App.Archiving
{
	/// <summary>
	/// Event data carrying a volume.
	/// </summary>
	internal class SnapshotEventArgs2 : EventArgs
	{
		private readonly RemovableVolume snapshot;

		/// <summary>
		/// Constructor.
		/// </summary>
		internal SnapshotEventArgs2(RemovableVolume snapshot)
		{
			// The volume is stored as given and may be null.
			this.snapshot = snapshot;
		}

		/// <summary>
		/// Gets the volume.
		/// </summary>
		internal RemovableVolume GetSnapshot()
		{
			return snapshot;
		}
	}
}
