/*
 * Runs one end-to-end test over three start-stop cycles: it builds a share with two folders, takes
 * snapshots and saves settings, then checks the main window's storage grid, then checks that a
 * fresh start reloads the catalogue with its groups, snapshot counts and files on disk.
 */
using System.IO;
using System.Linq;
using App.Archiving;
using DriveSnap.Providers;
using Xunit;

namespace DriveSnap.Tests
{
	public class StartTests
	{
		[Fact]
		public void CatalogueIsSavedShownInTheMainWindowAndReadBack()
		{
			using (TestHome home = new TestHome())
			{
				home.Tree("host/share", "docs/a.txt:5", "pics/b.png:7");
				home.Start();
				FolderLocation share = home.Share("host/share", "docs", "pics");
				// Snapping the first group twice gives it two snapshots, which the later count
				// check of 2 and 1 relies on.
				Assert.NotNull(TestHome.Snap(share.SnapGroups[0]));
				Assert.NotNull(TestHome.Snap(share.SnapGroups[0]));
				Assert.NotNull(TestHome.Snap(share.SnapGroups[1]));
				CacheManager.SaveSettings();
				home.Stop(true);

				home.Start();
				using (MainForm main = new MainForm())
				{
					main.Show();
					main.storageGrid.CheckAllRows(true);
					string[] names = TestHome.Column(main.storageGrid, 2);
					Assert.Equal(6, names.Length);
					Assert.EndsWith("host/share", names[0]);
					Assert.EndsWith("docs", names[1]);
					Assert.EndsWith("pics", names[4]);
					Assert.Equal(new[] { "", "1", "1", "1", "1", "1" }, TestHome.Column(main.storageGrid, 6));
					Assert.True(main.storageGrid.Rows.Cast<System.Windows.Forms.DataGridViewRow>().All(r => r.Visible));
					main.Close();
				}
				home.Stop();

				home.Start();
				// Assert.Single fails unless exactly one source was read back.
				LocationBase loaded = Assert.Single(CacheManager.Sources);
				Assert.Equal(new[] { "docs", "pics" }, loaded.SnapGroups.Select(g => g.BasePath));
				Assert.Equal(new[] { 2, 1 }, loaded.SnapGroups.Select(g => g.Snapshots.Count));
				Assert.All(loaded.SnapGroups.SelectMany(g => g.Snapshots), s => Assert.True(File.Exists(s.FilePath())));
				home.Stop(true);
			}
		}
	}
}
