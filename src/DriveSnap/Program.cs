using System;
using System.Windows.Forms;
using App.Archiving;

namespace DriveSnap
{
	internal static class Program
	{
		/// <summary>
		/// Initialize comes first; the licence is checked after it, so its refusal is journaled.
		/// Shutdown always runs, because the work queue's threads are foreground threads.
		/// </summary>
		[STAThread]
		private static int Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			bool started = false;
			try
			{
				CacheManager.Initialize();
				CacheManager.LogLicenseInfo(CacheManager.LoadLicense());
				started = true;
				Application.Run(new MainForm());
				return 0;
			}
			catch (ApplicationException ex)
			{
				SplashScreen.CloseSplash();
				MessageBox.Show(ex.Message, Generic.Name_Product, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return 1;
			}
			finally
			{
				CacheManager.Shutdown(!started);
			}
		}
	}
}
