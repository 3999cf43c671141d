using System;
using App.Archiving;

namespace DriveSnap
{
	/// <summary>
	/// Main-window services for the views and dialogs: DialogService is the main window itself.
	/// </summary>
	internal static class Messages
	{
		internal static MainForm DialogService => MainForm.csm;

		/// <summary>
		/// Whether the main window is there to notify the user; until it exists, nothing is shown.
		/// </summary>
		internal static bool cwb()
		{
			return MainForm.cwb();
		}

		/// <summary>
		/// A view that loads takes the program's tooltip setting.
		/// </summary>
		internal static void cvh(View view)
		{
			view.UpdateToolTipState();
		}
	}
}
