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
	/// <summary>
	/// Each test opens the explorer from the main window on a snapshot of t: a/x.txt (3 B),
	/// b/c/w.doc, y.bin (10 B).
	/// </summary>
	public class ExplorerTests : IDisposable
	{
		private readonly TestHome home = new TestHome();
		private readonly MainForm main;
		private readonly Snapshot snapshot;
		private SnapExplorerView view;

		public ExplorerTests()
		{
			home.Tree("host/share", "t/a/x.txt:3", "t/b/c/w.doc", "t/y.bin:10");
			home.Start();
			snapshot = TestHome.Snap(home.Share("host/share", "t").SnapGroups[0]);
			main = new MainForm();
			main.Show();
			view = Open();
		}

		/// <summary>
		/// The main window closes as at the end of a run.
		/// </summary>
		public void Dispose()
		{
			main.Close();
			home.Stop(true);
			home.Dispose();
		}

		private static T Field<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
		}

		/// <summary>
		/// Opens the explorer on the snapshot with the catalogue grid's Open item.
		/// </summary>
		private SnapExplorerView Open()
		{
			Assert.True(main.storageGrid.EnsureSnapshotVisible(snapshot) >= 0);
			Field<ToolStripMenuItem>(main.storageGrid, "contextMenuSnapshotOpenExplorer").PerformClick();
			Application.DoEvents();
			return Assert.Single(Application.OpenForms.OfType<SnapExplorerView>());
		}

		private SnapshotControl Body => Field<SnapshotControl>(view, "snapshotControl1");

		private SnapNavControl Nav => Field<SnapNavControl>(Body, "navControl");

		private SnapFilesGridView FilesGrid => Field<SnapFilesGridView>(Body, "filesGrid");

		private SnapFilesSearchGridView SearchGrid => Field<SnapFilesSearchGridView>(Body, "searchGrid");

		/// <summary>
		/// Goes to a folder as typed in the path box.
		/// </summary>
		private void GoTo(string folder)
		{
			Field<TextBox>(Nav, "txtSearchPath").Text = Nav.GetCurrentPath() + Path.DirectorySeparatorChar + folder;
			Field<Button>(Nav, "btnSearch").PerformClick();
		}

		/// <summary>
		/// Applies a filter as typed, and waits for its name search.
		/// </summary>
		private void Filter(string text, SnapSearchType type = SnapSearchType.Normal)
		{
			Nav.SetSearchType(type);
			Field<TextBox>(Nav, "txtSearchFilter").Text = text;
			Field<Button>(Nav, "btnApplyFilter").PerformClick();
			Core.FileSearch search = Field<Core.FileSearch>(Body, "fileSearch");
			for (int i = 0; i < 100 && search.IsRunning; i++)
			{
				System.Threading.Thread.Sleep(20);
			}
			Application.DoEvents();
		}

		[Fact]
		public void OpenShowsTheFoldersAndTheFilesWithTheirSizesAndDates()
		{
			SnapExplorerTree tree = Field<SnapExplorerTree>(Body, "explorerTree");
			Assert.Equal(new[] { "a", "b" }, tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
			Assert.Equal(new[] { "a", "b", "y.bin" }, TestHome.Column(FilesGrid, 1));
			Assert.Equal(10L, FilesGrid[2, 2].Value);
			Assert.Equal(File.GetLastWriteTime(Path.Combine(home.Root, "host/share/t/y.bin")), (DateTime)FilesGrid[3, 2].Value, TimeSpan.FromSeconds(1));
		}

		[Fact]
		public void ATypedSubfolderPathGoesThereAndBackGoesBack()
		{
			GoTo("B" + Path.DirectorySeparatorChar + "C");
			Assert.Equal(new[] { "w.doc" }, TestHome.Column(FilesGrid, 1));
			Field<Button>(Nav, "btnGoBack").PerformClick();
			Assert.Equal(new[] { "a", "b", "y.bin" }, TestHome.Column(FilesGrid, 1));
		}

		[Theory]
		[InlineData(SnapSearchType.WildCards, "*.B?N", "y.bin")]
		[InlineData(SnapSearchType.WildCards, "x*", "x.txt")]
		[InlineData(SnapSearchType.Regex, @"^[xy]\.(txt|bin)$", "x.txt|y.bin")]
		[InlineData(SnapSearchType.Regex, "T$", "x.txt")]
		[InlineData(SnapSearchType.Normal, ".", "w.doc|x.txt|y.bin")]
		public void AFilterLeavesTheMatchingFiles(SnapSearchType type, string filter, string names)
		{
			Filter(filter, type);
			Assert.Equal(names.Split('|'), TestHome.Column(SearchGrid, 1).OrderBy(n => n));
		}

		[Fact]
		public void ABrokenRegularExpressionIsRefusedWithItsMessage()
		{
			string shown = null;
			TestHome.WhenShown(f => f.GetType().Name == "MessageBoxForm", f =>
			{
				shown = Field<string>(f, "msgbox_text");
				f.DialogResult = DialogResult.OK;
			});
			Filter("x(", SnapSearchType.Regex);
			// The message is the parser's own.
			ArgumentException error = Assert.ThrowsAny<ArgumentException>(() => new System.Text.RegularExpressions.Regex("x("));
			Assert.Contains(error.Message, shown);
			Assert.Equal(0, SearchGrid.RowCount);
		}

		[Fact]
		public void ANameSearchUnderAFolderListsTheMatchingFilesWithTheirFolders()
		{
			GoTo("a");
			Filter(".");
			Assert.Equal(new[] { "x.txt" }, TestHome.Column(SearchGrid, 1));
			Assert.EndsWith(Path.DirectorySeparatorChar + "a", TestHome.Column(SearchGrid, 6)[0]);
		}

		/// <summary>
		/// Takes a second snapshot with z.txt added while the explorer is open, and picks it in
		/// the explorer's selector.
		/// </summary>
		private Snapshot PickSecond()
		{
			home.Tree("host/share", "t/z.txt");
			Snapshot second = TestHome.Snap(snapshot.SnapGroup);
			Application.DoEvents();
			Assert.Equal(new[] { "a", "b", "y.bin" }, TestHome.Column(FilesGrid, 1));
			ComboBox snapshots = Field<ComboBox>(Field<SelectSnapshotControl>(view, "selectSnapshotControl1"), "snapshotCombo");
			snapshots.SelectedItem = snapshots.Items.Cast<object>().Single(item => Field<Snapshot>(item, "Snapshot") == second);
			return second;
		}

		[Fact]
		public void AnotherSnapshotPickedInTheSelectorIsShown()
		{
			Assert.Same(PickSecond(), view.SelectedSnapshot);
			Assert.Equal(new[] { "a", "b", "y.bin", "z.txt" }, TestHome.Column(FilesGrid, 1));
		}

		[Fact]
		public void GoingBackSelectsTheSnapshotInTheCatalogue()
		{
			main.storageGrid.EnsureGroupVisible(snapshot.SnapGroup.Location);
			Field<Button>(view, "button_RebuildCatalog").PerformClick();
			Assert.Same(snapshot, main.storageGrid.GetCurrentNode().GetNode());
		}

		[Fact]
		public void TheExplorerReopensOnTheSnapshotItShowed()
		{
			Snapshot second = PickSecond();
			view.Bounds = new System.Drawing.Rectangle(40, 30, 700, 480);
			main.Close();
			home.Stop();
			home.Start();
			using (MainForm again = new MainForm())
			{
				again.Show();
				Application.DoEvents();
				view = Assert.Single(Application.OpenForms.OfType<SnapExplorerView>(), v => !v.IsDisposed && v != view);
				Assert.Equal(second.Timestamp, view.SelectedSnapshot.Timestamp);
				Assert.Equal(new System.Drawing.Rectangle(40, 30, 700, 480), view.Bounds);
				Assert.Equal(new[] { "a", "b", "y.bin", "z.txt" }, TestHome.Column(FilesGrid, 1));
				again.Close();
			}
		}
	}
}
