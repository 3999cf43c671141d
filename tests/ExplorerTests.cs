using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using App.Archiving;
using DriveSnap.Providers;
using Xunit;

namespace DriveSnap.Tests
{
	public class ExplorerTests
	{
		/// <summary>
		/// A snapshot of t: a/x.txt (3 B), b/, y.bin (10 B), and the main window.
		/// </summary>
		private static Snapshot Start(TestHome home, out MainForm main)
		{
			home.Tree("host/share", "t/a/x.txt:3", "t/b/", "t/y.bin:10");
			home.Start();
			Snapshot snapshot = TestHome.Snap(home.Share("host/share", "t").SnapGroups[0]);
			main = new MainForm();
			main.Show();
			return snapshot;
		}

		private static T Field<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
		}

		/// <summary>
		/// Opens the explorer on the snapshot with the catalogue grid's Open item.
		/// </summary>
		private static SnapExplorerView Open(MainForm main, Snapshot snapshot)
		{
			Assert.True(main.storageGrid.EnsureSnapshotVisible(snapshot) >= 0);
			Field<ToolStripMenuItem>(main.storageGrid, "contextMenuSnapshotOpenExplorer").PerformClick();
			Application.DoEvents();
			return Assert.Single(Application.OpenForms.OfType<SnapExplorerView>());
		}

		private static SnapshotControl Body(SnapExplorerView view) => Field<SnapshotControl>(view, "snapshotControl1");

		private static SnapNavControl Nav(SnapExplorerView view) => Field<SnapNavControl>(Body(view), "navControl");

		private static string[] Files(SnapExplorerView view) => TestHome.Column(Field<SnapFilesGridView>(Body(view), "filesGrid"), 1);

		/// <summary>
		/// Types a filter and applies it, then waits for the name search; returns the names found.
		/// </summary>
		private static string[] Filter(SnapExplorerView view, string text, SnapSearchType type = SnapSearchType.Normal, int folderColumn = 1)
		{
			SnapNavControl nav = Nav(view);
			nav.SetSearchType(type);
			Field<TextBox>(nav, "txtSearchFilter").Text = text;
			Field<Button>(nav, "btnApplyFilter").PerformClick();
			Core.FileSearch search = Field<Core.FileSearch>(Body(view), "fileSearch");
			for (int i = 0; i < 100 && search.IsRunning; i++)
			{
				System.Threading.Thread.Sleep(20);
			}
			Application.DoEvents();
			return TestHome.Column(Field<SnapFilesSearchGridView>(Body(view), "searchGrid"), folderColumn);
		}

		[Fact]
		public void OpenShowsTheFoldersAndTheFilesWithTheirSizesAndDates()
		{
			using (TestHome home = new TestHome())
			{
				Snapshot snapshot = Start(home, out MainForm main);
				SnapExplorerView view = Open(main, snapshot);
				SnapExplorerTree tree = Field<SnapExplorerTree>(Body(view), "explorerTree");
				SnapFilesGridView files = Field<SnapFilesGridView>(Body(view), "filesGrid");
				Assert.Equal(new[] { "a", "b" }, tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
				Assert.Equal(new[] { "a", "b", "y.bin" }, TestHome.Column(files, 1));
				Assert.Equal(10L, files[2, 2].Value);
				Assert.Equal(File.GetLastWriteTime(Path.Combine(home.Root, "host/share/t/y.bin")), (DateTime)files[3, 2].Value, TimeSpan.FromSeconds(1));
				main.Close();
				home.Stop(true);
			}
		}

		[Fact]
		public void ATypedSubfolderPathGoesThereAndBackGoesBack()
		{
			using (TestHome home = new TestHome())
			{
				Snapshot snapshot = Start(home, out MainForm main);
				SnapExplorerView view = Open(main, snapshot);
				SnapNavControl nav = Nav(view);
				Field<TextBox>(nav, "txtSearchPath").Text = nav.GetCurrentPath() + Path.DirectorySeparatorChar + "A";
				Field<Button>(nav, "btnSearch").PerformClick();
				Assert.Equal(new[] { "x.txt" }, Files(view));
				Field<Button>(nav, "btnGoBack").PerformClick();
				Assert.Equal(new[] { "a", "b", "y.bin" }, Files(view));
				main.Close();
				home.Stop(true);
			}
		}
	}
}
