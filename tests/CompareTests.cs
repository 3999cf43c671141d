using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using App.Archiving;
using Core;
using DriveSnap.Providers;
using Xunit;

namespace DriveSnap.Tests
{
	public class CompareTests
	{
		/// <summary>
		/// Two snapshots of one folder, changed in between: gone.txt removed, grow.txt grown,
		/// keep.txt untouched, touched.txt given another write time, new.txt and newdir/ added.
		/// </summary>
		private static SnapGroup TwoSnapshots(TestHome home)
		{
			string data = Path.Combine(home.Tree("host/share", "data/keep.txt:3", "data/gone.txt:2", "data/grow.txt:3", "data/touched.txt:4", "data/sub/in.txt:1"), "data");
			home.Start();
			SnapGroup group = home.Share("host/share", "data").SnapGroups[0];
			Assert.NotNull(TestHome.Snap(group));
			File.Delete(Path.Combine(data, "gone.txt"));
			File.WriteAllBytes(Path.Combine(data, "grow.txt"), new byte[5]);
			File.SetLastWriteTime(Path.Combine(data, "touched.txt"), DateTime.Now.AddHours(-3));
			home.Tree("host/share", "data/new.txt:4", "data/newdir/");
			Assert.NotNull(TestHome.Snap(group));
			return group;
		}

		private static T Get<T>(object owner, string field)
		{
			return (T)owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
		}

		/// <summary>
		/// Opens the comparison from the main window's View menu, as the user does.
		/// </summary>
		private static SnapDiffView OpenCompare(MainForm main)
		{
			((ToolStripMenuItem)main.MainMenuStrip.Items[1]).DropDownItems[0].PerformClick();
			return Application.OpenForms.OfType<SnapDiffView>().Last();
		}

		/// <summary>
		/// Picks both snapshots, sets the filter and equality boxes, clicks Compare and waits.
		/// </summary>
		private static SnapFilesDiffGridView Compare(SnapDiffView view, Snapshot first, Snapshot second, bool all = true, bool writeTime = true)
		{
			Get<SelectSnapshotControl>(view, "firstSnapshotSelector").SetSelectedSnapshot(first);
			Get<SelectSnapshotControl>(view, "secondSnapshotSelector").SetSelectedSnapshot(second);
			if (all)
			{
				Get<CheckBox>(view, "identicalCheckBox").Checked = true;
			}
			Get<CheckBox>(view, "lastWriteTimeCheckBox").Checked = writeTime;
			Get<Button>(view, "compareButton").PerformClick();
			SnapFilesDiffGridView grid = Get<SnapFilesDiffGridView>(view, "diffGridView");
			for (int i = 0; i < 200 && grid.bnb(); i++)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(20);
			}
			Assert.False(grid.bnb());
			return grid;
		}

		/// <summary>
		/// The rows as "path mark".
		/// </summary>
		private static string[] Marks(SnapFilesDiffGridView grid)
		{
			return TestHome.Column(grid, 1).Zip(TestHome.Column(grid, 0), (path, mark) => path + " " + mark).OrderBy(row => row).ToArray();
		}

		[Fact]
		public void ComparingTwoSnapshotsMarksEveryFileAndCountsThem()
		{
			using (TestHome home = new TestHome())
			{
				SnapGroup group = TwoSnapshots(home);
				using (MainForm main = new MainForm())
				{
					main.Show();
					SnapDiffView view = OpenCompare(main);
					SnapFilesDiffGridView grid = Compare(view, group.Snapshots[0], group.Snapshots[1]);
					Assert.Equal(new[]
					{
						"gone.txt DiffStateFirstOnly", "grow.txt DiffStateDifferent", "keep.txt DiffStateIdentical",
						"new.txt DiffStateSecondOnly", "newdir DiffStateSecondOnly", "sub DiffStateIdentical",
						"sub/in.txt DiffStateIdentical", "touched.txt DiffStateDifferent",
					}, Marks(grid));
					int firstOnly, secondOnly, firstMoved, secondMoved, different, identical;
					grid.bmy(out firstOnly, out secondOnly, out firstMoved, out secondMoved, out different, out identical);
					Assert.Equal(new[] { 1, 2, 0, 0, 2, 3 }, new[] { firstOnly, secondOnly, firstMoved, secondMoved, different, identical });
				}
				home.Stop(true);
			}
		}
	}
}
