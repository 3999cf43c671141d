/*
 * Tests the snapshot explorer window: its folder tree and file list, typed paths, the back and up
 * buttons, name filters of the three search types, switching snapshots, and reopening after a
 * restart. xUnit builds a new instance for each test. The constructor builds share folder t, takes
 * one snapshot, shows a main window and opens the explorer from the catalogue; Dispose tears all
 * of this down. The control properties read the view's fields by name each time they are used, so
 * they follow view when a test replaces it.
 */
using System;
using System.IO;
using System.Linq;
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
		/// <summary>
		/// Not readonly, because TheExplorerReopensOnTheSnapshotAndTheSearchTypeItShowed replaces
		/// it with the reopened window.
		/// </summary>
		private SnapExplorerView view;

		public ExplorerTests()
		{
			home.Tree("host/share", "t/a/x.txt:3", "t/b/c/w.doc", "t/y.bin:10");
			home.Start();
			// Takes the snapshot from the first group of share folder t. PickSecond later adds a
			// second snapshot to this same group.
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
			// The main window closes before the home stops, the same order the reopen test uses.
			main.Close();
			home.Stop(true);
			home.Dispose();
		}

		/// <summary>
		/// Opens the explorer on the snapshot with the catalogue grid's Open item.
		/// </summary>
		private SnapExplorerView Open()
		{
			// A negative result fails here, before the context menu item is clicked.
			Assert.True(main.storageGrid.EnsureSnapshotVisible(snapshot) >= 0);
			TestHome.Field<ToolStripMenuItem>(main.storageGrid, "contextMenuSnapshotOpenExplorer").PerformClick();
			// DoEvents lets the new explorer form appear in OpenForms. Assert.Single fails on none
			// or on a second explorer.
			Application.DoEvents();
			return Assert.Single(Application.OpenForms.OfType<SnapExplorerView>());
		}

		private SnapshotControl Body => TestHome.Field<SnapshotControl>(view, "snapshotControl1");

		private SnapNavControl Nav => TestHome.Field<SnapNavControl>(Body, "navControl");

		private SnapFilesGridView FilesGrid => TestHome.Field<SnapFilesGridView>(Body, "filesGrid");

		private SnapFilesSearchGridView SearchGrid => TestHome.Field<SnapFilesSearchGridView>(Body, "searchGrid");

		/// <summary>
		/// Goes to a folder as typed in the path box.
		/// </summary>
		private void GoTo(string folder)
		{
			// Typed paths are built from the current path. From the root, "a" becomes the current
			// path plus a separator plus a.
			TestHome.Field<TextBox>(Nav, "txtSearchPath").Text = Nav.GetCurrentPath() + Path.DirectorySeparatorChar + folder;
			TestHome.Field<Button>(Nav, "btnSearch").PerformClick();
		}

		private CheckBox Wildcards => TestHome.Field<CheckBox>(Nav, "cbWildcards");

		private CheckBox RegEx => TestHome.Field<CheckBox>(Nav, "cbRegEx");

		/// <summary>
		/// Picks the search type with its check box, applies a filter as typed, and waits for its
		/// name search.
		/// </summary>
		private void Filter(string text, SnapSearchType type = SnapSearchType.Normal)
		{
			// The two boxes are set so they exclude each other, and Normal clears both.
			Wildcards.Checked = type == SnapSearchType.WildCards;
			RegEx.Checked = type == SnapSearchType.Regex;
			TestHome.Field<TextBox>(Nav, "txtSearchFilter").Text = text;
			TestHome.Field<Button>(Nav, "btnApplyFilter").PerformClick();
			Core.FileSearch search = TestHome.Field<Core.FileSearch>(Body, "fileSearch");
			// Waits at most 100 × 20 ms, about 2 s, without pumping messages, then pumps once
			// before the grid is read. A search still running after that is not asserted here.
			for (int i = 0; i < 100 && search.IsRunning; i++)
			{
				System.Threading.Thread.Sleep(20);
			}
			Application.DoEvents();
		}

		private void DoubleClick(string name)
		{
			// Double-clicks column 2 of the row whose column 1 holds the name. A name not in the
			// list gives row -1.
			TestHome.DoubleClick(FilesGrid, 2, Array.IndexOf(TestHome.Column(FilesGrid, 1), name));
		}

		[Fact]
		public void ADoubleClickedFolderOfTheFileListIsOpenedAndUpGoesBack()
		{
			DoubleClick("b");
			DoubleClick("c");
			// b and then c have been opened, so the list shows c's single file. Up returns to b,
			// which holds only c.
			Assert.Equal(new[] { "w.doc" }, TestHome.Column(FilesGrid, 1));
			TestHome.Field<Button>(Nav, "btnGoUp").PerformClick();
			Assert.Equal(new[] { "c" }, TestHome.Column(FilesGrid, 1));
		}

		[Fact]
		public void OpenShowsTheFoldersAndTheFilesWithTheirSizesAndDates()
		{
			SnapExplorerTree tree = TestHome.Field<SnapExplorerTree>(Body, "explorerTree");
			// Only folders appear in the tree, so y.bin is absent there. The grid lists it as row
			// 2, with its size of 10 bytes in column 2.
			Assert.Equal(new[] { "a", "b" }, tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
			Assert.Equal(new[] { "a", "b", "y.bin" }, TestHome.Column(FilesGrid, 1));
			Assert.Equal(10L, FilesGrid[2, 2].Value);
			// The write time may differ by up to one second between the file and the grid.
			Assert.Equal(File.GetLastWriteTime(Path.Combine(home.Root, "host/share/t/y.bin")), (DateTime)FilesGrid[3, 2].Value, TimeSpan.FromSeconds(1));
		}

		[Fact]
		public void ATypedSubfolderPathGoesThereAndBackGoesBack()
		{
			// The path is typed in upper case while the folders are b and c, so reaching w.doc
			// shows that typed paths ignore case.
			GoTo("B" + Path.DirectorySeparatorChar + "C");
			Assert.Equal(new[] { "w.doc" }, TestHome.Column(FilesGrid, 1));
			TestHome.Field<Button>(Nav, "btnGoBack").PerformClick();
			Assert.Equal(new[] { "a", "b", "y.bin" }, TestHome.Column(FilesGrid, 1));
		}

		/// <summary>
		/// Matching ignores case: *.B?N finds y.bin and T$ finds x.txt. The search covers
		/// subfolders, since the Normal filter "." also finds w.doc under b/c.
		/// </summary>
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
			// The help panel shows only for the Regex type.
			Assert.Equal(type == SnapSearchType.Regex, TestHome.Field<Panel>(Nav, "regexHelpPanel").Visible);
		}

		[Fact]
		public void ABrokenRegularExpressionIsRefusedWithItsMessage()
		{
			string shown = null;
			// Registered before Filter, because the box opens while the filter is being applied.
			TestHome.WhenShown(f => f.GetType().Name == "MessageBoxForm", f =>
			{
				shown = TestHome.Field<string>(f, "msgbox_text");
				f.DialogResult = DialogResult.OK;
			});
			Filter("x(", SnapSearchType.Regex);
			// The message is the parser's own.
			ArgumentException error = Assert.ThrowsAny<ArgumentException>(() => new System.Text.RegularExpressions.Regex("x("));
			// The box text must contain the parser's own message for the same pattern, and no rows
			// are listed.
			Assert.Contains(error.Message, shown);
			Assert.Equal(0, SearchGrid.RowCount);
		}

		[Fact]
		public void ANameSearchUnderAFolderListsTheMatchingFilesWithTheirFolders()
		{
			GoTo("a");
			Filter(".");
			// With a as the current folder only x.txt matches, and its column 6, the folder, ends
			// with a.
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
			// The new snapshot goes into the first one's group while the explorer stays on the
			// first, as the file list without z.txt below shows.
			Snapshot second = TestHome.Snap(snapshot.SnapGroup);
			Application.DoEvents();
			Assert.Equal(new[] { "a", "b", "y.bin" }, TestHome.Column(FilesGrid, 1));
			ComboBox snapshots = TestHome.Field<ComboBox>(TestHome.Field<SelectSnapshotControl>(view, "selectSnapshotControl1"), "snapshotCombo");
			// Combo items are matched by their Snapshot field by reference, so only the object
			// Snap returned is picked.
			snapshots.SelectedItem = snapshots.Items.Cast<object>().Single(item => TestHome.Field<Snapshot>(item, "Snapshot") == second);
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
			// The group is made visible in the catalogue first; button_RebuildCatalog must then
			// select this explorer's snapshot there.
			main.storageGrid.EnsureGroupVisible(snapshot.SnapGroup.Location);
			TestHome.Field<Button>(view, "button_RebuildCatalog").PerformClick();
			Assert.Same(snapshot, main.storageGrid.GetCurrentNode().GetNode());
		}

		[Fact]
		public void TheExplorerReopensOnTheSnapshotAndTheSearchTypeItShowed()
		{
			Snapshot second = PickSecond();
			RegEx.Checked = true;
			view.Bounds = new System.Drawing.Rectangle(40, 30, 700, 480);
			// The main window closes while the explorer is on the second snapshot, with regex
			// search and the set bounds. After Stop and Start, a new main window must reopen it in
			// that state.
			main.Close();
			home.Stop();
			home.Start();
			using (MainForm again = new MainForm())
			{
				again.Show();
				Application.DoEvents();
				// The reopened window is the one that is neither disposed nor the old view; Single
				// fails if none or two reopen.
				view = Assert.Single(Application.OpenForms.OfType<SnapExplorerView>(), v => !v.IsDisposed && v != view);
				// Compared by Timestamp rather than by reference across the restart.
				Assert.Equal(second.Timestamp, view.SelectedSnapshot.Timestamp);
				Assert.Equal(new System.Drawing.Rectangle(40, 30, 700, 480), view.Bounds);
				Assert.Equal(new[] { "a", "b", "y.bin", "z.txt" }, TestHome.Column(FilesGrid, 1));
				Assert.True(RegEx.Checked && !Wildcards.Checked);
				Assert.Equal(SnapSearchType.Regex, Nav.GetSearchType());
				again.Close();
			}
		}
	}
}
