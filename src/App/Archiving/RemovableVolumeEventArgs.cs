using App.Filtering;
using System;

namespace App.Archiving
{
	/// <summary>
	/// Event data carrying a volume.
	/// </summary>
	internal class RemovableVolumeEventArgs : EventArgs
	{
		private readonly RemovableVolume volume;

		/// <summary>
		/// Constructor.
		/// </summary>
		internal RemovableVolumeEventArgs(RemovableVolume volume)
		{
			// The volume is stored as given and may be null.
			this.volume = volume;
		}

		/// <summary>
		/// Gets the volume.
		/// </summary>
		internal RemovableVolume Volume()
		{
			return volume;
		}
	}
}
