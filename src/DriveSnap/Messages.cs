using System;
using App.Archiving;

namespace DriveSnap
{
	/// <summary>
	/// Main-window services for the views and dialogs: DialogService is the main window itself.
	/// </summary>
	internal static class Messages
	{
		internal static MainForm DialogService => MainForm.Instance;

		/// <summary>
		/// Whether a beep is held back besides the Sounds setting: nothing holds one back.
		/// </summary>
		internal static bool IsBeepSuppressed()
		{
			return false;
		}

		/// <summary>
		/// A view that loads: each view applies the program's settings (UpdateToolTipState) itself at
		/// the end of its own Load, once its legends are bound; View_Load runs before that.
		/// </summary>
		internal static void OnViewLoaded(View view)
		{
		}
	}
}
