using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using a;
using App.Archiving;
using Core;
using Xunit;

namespace DriveSnap.Tests
{
	/// <summary>
	/// Snapshots taken from the main window and by schedule, pruned by retention rule, deleted.
	/// </summary>
	public class SnapshotTests
	{
		[DllImport("libc")]
		private static extern int chmod(string path, int mode);

		[DllImport("libc")]
		private static extern int setfsuid(int uid);

		/// <summary>
		/// host/share/docs: a.txt (5), empty/, locked/d.txt (3) with locked unreadable (mode 000),
		/// sub/b.bin (7), sub/deeper/c.dat (11). Returns the docs folder.
		/// </summary>
		private static string MakeTree(TestHome home)
		{
			string docs = Path.Combine(home.Tree("host/share", "docs/a.txt:5", "docs/empty/", "docs/locked/d.txt:3", "docs/sub/b.bin:7", "docs/sub/deeper/c.dat:11"), "docs");
			chmod(Path.Combine(docs, "locked"), 0);
			return docs;
		}

		/// <summary>
		/// Right-clicks the node's row in the grid's path column and clicks the item of the
		/// context menu that this opens, as a user does.
		/// </summary>
		private static void ClickMenu(FileStorageGridView grid, object node, string item)
		{
			int row = grid.EnsureNodeVisible(node is Snapshot s ? new StorageNode(s) : node is SnapGroup g ? new StorageNode(g) : new StorageNode((LocationBase)node));
			const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;
			typeof(FileStorageGridView).GetMethod("OnCellMouseClick", Hidden).Invoke(grid, new object[] { new DataGridViewCellMouseEventArgs(2, row, 0, 0, new MouseEventArgs(MouseButtons.Right, 1, 0, 0, 0)) });
			ContextMenuStrip menu = (ContextMenuStrip)typeof(FileStorageGridView).GetField("contextMenuSnapshot", Hidden).GetValue(grid);
			ToolStripItem found = menu.Items.Cast<ToolStripItem>().Single(i => i.Text == item);
			menu.Close();
			found.PerformClick();
		}

		/// <summary>
		/// Lets the window's queued work run until done is true.
		/// </summary>
		private static void WaitFor(Func<bool> done, int seconds = 20)
		{
			for (DateTime end = DateTime.Now.AddSeconds(seconds); !done() && DateTime.Now < end;)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(50);
			}
			Assert.True(done());
		}

		/// <summary>
		/// The splash screen fades out on its own thread after the start, and TestHome.Dispose
		/// disposes the open forms: a test that opens no window waits for it to go.
		/// </summary>
		private static void WaitForSplash()
		{
			WaitFor(() => Application.OpenForms.Count == 0);
		}

		[Fact]
		public void UpdateOnALocationRowTakesASnapshotOfTheTreeThatSurvivesARestart()
		{
			using (TestHome home = new TestHome())
			{
				MakeTree(home);
				home.Start();
				SnapGroup group = home.Share("host/share", "docs").SnapGroups[0];
				using (MainForm main = new MainForm())
				{
					main.Show();
					ClickMenu(main.storageGrid, group.Location, UiText.fgcgvContextMenuSnapshotUpdateText);
					WaitFor(() => !group.IsRunning && main.storageGrid.RowCount == 3);
					// Tests run as root, which reads the locked folder too (see the walk test).
					int row = main.storageGrid.EnsureSnapshotVisible(Assert.Single(group.Snapshots));
					Assert.Equal(new[] { "4", "5", "26" + UiText.ByteSizeUnitB() }, new[] { 5, 6, 7 }.Select(c => main.storageGrid[c, row].FormattedValue));
					Assert.StartsWith(UiText.fxg(), main.Controls.OfType<StatusStrip>().Single().Items[0].Text);
				}
				home.Stop(true);

				home.Start();
				Snapshot loaded = CacheManager.Sources.Single().SnapGroups.Single().Snapshots.Single();
				Assert.Equal(new object[] { 5, 4, 26L }, new object[] { loaded.Stats.FolderCount, loaded.Stats.FileCount, loaded.Stats.TotalLength });
				FileSystemNode tree = loaded.Tree();
				Assert.Equal(new[] { "empty", "locked", "sub", "a.txt" }, tree.Children.Select(n => n.Name));
				Assert.Equal(new[] { 26L, 11L }, new[] { tree.Length, tree.FindChild("sub/deeper").Children.Single().Length });
				home.Stop(true);
			}
		}

		/// <summary>
		/// An unreadable folder is kept without its content and the walk goes on. Root reads every
		/// folder, so the walk runs with the file-system rights of user nobody (setfsuid acts on
		/// this thread only).
		/// </summary>
		[Fact]
		public void TheWalkKeepsAnUnreadableFolderEmptyAndGoesOn()
		{
			using (TestHome home = new TestHome())
			{
				string docs = MakeTree(home);
				home.Start();
				WaitForSplash();
				ScanStatistics stats = new ScanStatistics();
				bool cancel = false;
				FileSystemNode tree;
				setfsuid(65534);
				try
				{
					tree = new FileSystemNode(new DirectoryInfo(docs), ref cancel, stats);
				}
				finally
				{
					setfsuid(0);
				}
				Assert.Null(tree.FindChild("locked").Children);
				Assert.Single(tree.FindChild("sub/deeper").Children);
				Assert.Equal(new object[] { 5, 3, 23L }, new object[] { stats.FolderCount, stats.FileCount, stats.TotalLength });
				home.Stop(true);
			}
		}

		[Fact]
		public void AScheduleDueInTheNextMinuteTakesItsSnapshotWithoutAnyClickAndALaterUpdateIsManual()
		{
			using (TestHome home = new TestHome())
			{
				MakeTree(home);
				home.Start();
				SnapGroup group = home.Share("host/share", "docs").SnapGroups[0];
				DateTime due = DateTime.Now.AddSeconds(2);
				group.Schedules.Add(new ScheduleRule(due.TimeOfDay) { enabled = true });
				using (MainForm main = new MainForm())
				{
					main.Show();
					// The schedule timer looks every 30 s.
					WaitFor(() => group.Snapshots.Count == 1 && main.storageGrid.RowCount == 3, 45);
					Assert.Equal(due, group.LastRun);
					// A later Update is the user's own: its end is not told as a scheduled one.
					ToolStripItem status = main.Controls.OfType<StatusStrip>().Single().Items[0];
					status.Text = string.Empty;
					ClickMenu(main.storageGrid, group.Location, UiText.fgcgvContextMenuSnapshotUpdateText);
					WaitFor(() => group.Snapshots.Count == 2 && (status.Text.StartsWith(UiText.fxg()) || status.Text.StartsWith(UiText.fxh())));
					Assert.StartsWith(UiText.fxg(), status.Text);
				}
				home.Stop(true);
			}
		}

		[Fact]
		public void ACountRuleOfTwoKeepsTheTwoNewestOfThreeSnapshots()
		{
			using (TestHome home = new TestHome())
			{
				MakeTree(home);
				home.Start();
				SnapGroup group = home.Share("host/share", "docs").SnapGroups[0];
				group.RetentionRule = new CountSnapRetentionRule { MaxCount = 2 };
				group.ApplyRetentionRuleAfterSnap = true;
				Snapshot[] taken = Enumerable.Range(0, 3).Select(i => { TestHome.Snap(group); return group.LatestSnapshot(); }).ToArray();
				Assert.Equal(taken.Skip(1), group.Snapshots);
				Assert.Equal(new[] { false, true, true }, taken.Select(s => File.Exists(s.FilePath())));
				home.Stop(true);
			}
		}

		/// <summary>
		/// Snapshots 30, 20, 19 and 0 days old; the rule goes through its saved text, as a rule
		/// read back from the catalogue does.
		/// </summary>
		[Theory]
		[InlineData("All", 0, 0)]
		[InlineData("Count", 1, 3)]
		[InlineData("Count", 3, 1)]
		[InlineData("Time", 20, 2)]
		[InlineData("Time", 31, 0)]
		public void RetentionRulesPickTheSnapshotsToPrune(string kind, int limit, int pruned)
		{
			using (TestHome home = new TestHome())
			{
				home.Start();
				WaitForSplash();
				SnapGroup group = home.Share("host/share", "docs").SnapGroups[0];
				foreach (int days in new[] { 30, 20, 19, 0 })
				{
					group.Snapshots.Add(new Snapshot("timestamp" + KeyValueIO.keyValueBridge + PairParser.FormatFileTime(DateTime.Now.AddDays(-days))) { SnapGroup = group });
				}
				SnapRetentionRule rule = kind == "All" ? new AllSnapRetentionRule() : kind == "Count" ? new CountSnapRetentionRule { MaxCount = limit } : (SnapRetentionRule)new TimeSnapRetentionRule { MaxDays = limit };
				group.RetentionRule = rule.Clone();
				Assert.Equal(pruned, group.CountSnapshotsToPrune(true));
				home.Stop(true);
			}
		}

		[Theory]
		[InlineData(DialogResult.Yes, false)]
		[InlineData(DialogResult.No, true)]
		public void DeleteRemovesASnapshotAndItsFileOnlyAfterTheConfirmation(DialogResult answer, bool kept)
		{
			using (TestHome home = new TestHome())
			{
				MakeTree(home);
				home.Start();
				SnapGroup group = home.Share("host/share", "docs").SnapGroups[0];
				Snapshot snapshot = TestHome.Snap(group);
				using (MainForm main = new MainForm())
				{
					main.Show();
					TestHome.AnswerMessageBox(answer);
					ClickMenu(main.storageGrid, snapshot, UiText.general_Delete);
					Assert.Equal(kept, File.Exists(snapshot.FilePath()));
					Assert.Equal(kept, group.Snapshots.Contains(snapshot));
					Assert.Equal(kept ? 3 : 2, main.storageGrid.RowCount);
				}
				home.Stop(true);
			}
		}
	}
}
