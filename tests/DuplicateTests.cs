using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using a;
using App.Archiving;
using DriveSnap.Providers;
using Xunit;

namespace DriveSnap.Tests
{
	public class DuplicateTests
	{
		/// <summary>
		/// Two folders "one" and "two" of a share: x.txt (3 B) in one/a, one/b, one/e (older write
		/// time) and two/c; x.txt of 5 B in one/d; y.txt (7 B) in one/a and two.
		/// </summary>
		private static FolderLocation Trees(TestHome home)
		{
			string top = home.Tree("host/share", "one/a/x.txt:3", "one/b/x.txt:3", "one/e/x.txt:3", "one/d/x.txt:5", "one/a/y.txt:7", "two/c/x.txt:3", "two/y.txt:7");
			foreach (string file in Directory.GetFiles(top, "*", SearchOption.AllDirectories))
			{
				File.SetLastWriteTime(file, file.Contains("/e/") ? new DateTime(2019, 1, 1) : new DateTime(2020, 1, 1));
			}
			home.Start();
			FolderLocation share = home.Share("host/share", "one", "two");
			Assert.NotNull(TestHome.Snap(share.SnapGroups[0]));
			Assert.NotNull(TestHome.Snap(share.SnapGroups[1]));
			return share;
		}

		private static SnapDupView OpenView(MainForm main)
		{
			main.Show();
			((ToolStripMenuItem)main.MainMenuStrip.Items[1]).DropDownItems[1].PerformClick();
			Application.DoEvents();
			SnapDupView view = Application.OpenForms.OfType<SnapDupView>().Single();
			Find<CheckBox>(view, UiText.fld()).CheckState = CheckState.Checked;
			return view;
		}

		private static T Find<T>(Control root, string name) where T : Control
		{
			return (T)root.Controls.Find(name, true).Single();
		}

		/// <summary>
		/// Starts the search and waits for the grid's results: "group" lines and "  folder/file" lines.
		/// </summary>
		private static string[] Search(SnapDupView view)
		{
			SnapDupResultsGridView grid = Find<SnapDupResultsGridView>(view, UiText.NameSnapDupResultsGridView());
			bool done = false;
			EventHandler<EventArgs> changed = (s, e) => done = true;
			grid.AddChangedHandler(changed);
			Find<Button>(view, UiText.NameBtnStart()).PerformClick();
			for (int i = 0; i < 500 && !done; i++)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(20);
			}
			grid.RemoveChangedHandler(changed);
			Assert.True(done);
			string[] names = TestHome.Column(grid, 0);
			string[] snaps = TestHome.Column(grid, 1);
			return names.Select((name, row) => snaps[row] == "" ? name : "  " + snaps[row].Split('/').Last() + "/" + name).ToArray();
		}

		[Fact]
		public void DuplicatesGroupFilesAcrossSnapshots()
		{
			using (TestHome home = new TestHome())
			{
				Trees(home);
				using (MainForm main = new MainForm())
				{
					SnapDupView view = OpenView(main);
					string[] rows = Search(view);
					Assert.Equal(new[] { "x.txt", "  one/a/x.txt", "  one/b/x.txt", "  one/e/x.txt", "  two/c/x.txt", "y.txt", "  one/a/y.txt", "  two/y.txt" }, rows);
				}
				home.Stop(true);
			}
		}
	}
}
