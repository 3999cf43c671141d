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
		/// A snapshot of t: a/x.txt (3 B), b/, y.bin (10 B), shown in a main window.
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
		/// Opens the explorer on the snapshot through the grid's Open item.
		/// </summary>
		private static SnapExplorerView Open(MainForm main, Snapshot snapshot)
		{
			Assert.True(main.storageGrid.EnsureSnapshotVisible(snapshot) >= 0);
			Field<ToolStripMenuItem>(main.storageGrid, "contextMenuSnapshotOpenExplorer").PerformClick();
			Application.DoEvents();
			return Assert.Single(Application.OpenForms.OfType<SnapExplorerView>());
		}

		[Fact]
		public void OpenShowsTheFoldersAndTheSelectedFolderFiles()
		{
			using (TestHome home = new TestHome())
			{
				Snapshot snapshot = Start(home, out MainForm main);
				SnapExplorerView view = Open(main, snapshot);
				SnapshotControl body = Field<SnapshotControl>(view, "snapshotControl1");
				SnapExplorerTree tree = Field<SnapExplorerTree>(body, "explorerTree");
				SnapFilesGridView files = Field<SnapFilesGridView>(body, "filesGrid");
				Assert.Equal(new[] { "a", "b" }, tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
				Assert.Equal(new[] { "a", "b", "y.bin" }, TestHome.Column(files, 1));
				Assert.Equal("", TestHome.Column(files, 2)[2] + "#" + TestHome.Column(files, 3)[2]);
				home.Stop(true);
			}
		}
	}
}
