using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using a;
using App.Archiving;
using DriveSnap.Providers;
using Xunit;

namespace DriveSnap.Tests
{
	public class DuplicateTests
	{
		[DllImport("libc")]
		private static extern int creat(string path, int mode);

		[DllImport("libc")]
		private static extern int close(int file);

		/// <summary>
		/// Two folders "one" and "two" of a share: x.txt (3 B) in one/a, one/b, one/e (older write
		/// time) and two/c; x.txt of 5 B in one/d; y.txt (7 B) in one/a and two; and as many empty
		/// files of other names under one/many (made with libc: Mono's path mapping is too slow).
		/// </summary>
		private static FolderLocation Trees(TestHome home, int manyFiles = 0)
		{
			string top = home.Tree("host/share", "one/a/x.txt:3", "one/b/x.txt:3", "one/e/x.txt:3", "one/d/x.txt:5", "one/a/y.txt:7", "two/c/x.txt:3", "two/y.txt:7");
			for (int i = 0; i < manyFiles; i++)
			{
				string folder = Path.Combine(top, "one", "many", (i / 1000).ToString());
				if (i % 1000 == 0)
				{
					Directory.CreateDirectory(folder);
				}
				close(creat(Path.Combine(folder, i.ToString()), 420));
			}
			foreach (string file in Directory.GetFiles(top, "*.txt", SearchOption.AllDirectories))
			{
				File.SetLastWriteTime(file, file.Contains("/e/") ? new DateTime(2019, 1, 1) : new DateTime(2020, 1, 1));
			}
			home.Start();
			FolderLocation share = home.Share("host/share", "one", "two");
			Assert.NotNull(TestHome.Snap(share.SnapGroups[0]));
			Assert.NotNull(TestHome.Snap(share.SnapGroups[1]));
			return share;
		}

		/// <summary>
		/// Opens the duplicates view from the main window with every folder's latest snapshot
		/// included; the main window is closed at the end, so it leaves the snapshot events.
		/// </summary>
		private static void InView(Action<SnapDupView> act)
		{
			MainForm main = new MainForm();
			try
			{
				main.Show();
				((ToolStripMenuItem)main.MainMenuStrip.Items[1]).DropDownItems[1].PerformClick();
				Application.DoEvents();
				SnapDupView view = Application.OpenForms.OfType<SnapDupView>().Single();
				// A hovered cell's text would stand in the status line instead of the counts.
				Cursor.Position = new System.Drawing.Point(Screen.PrimaryScreen.Bounds.Right - 1, Screen.PrimaryScreen.Bounds.Bottom - 1);
				Find<CheckBox>(view, UiText.fld()).CheckState = CheckState.Checked;
				act(view);
			}
			finally
			{
				main.Close();
				main.Dispose();
			}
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
			string messages = string.Empty;
			EventHandler<EventArgs> changed = (s, e) => done = true;
			grid.AddChangedHandler(changed);
			using (CloseMessageBoxes(text => messages += text))
			{
				Find<Button>(view, UiText.NameBtnStart()).PerformClick();
				for (int i = 0; i < 3000 && !done; i++)
				{
					Application.DoEvents();
					System.Threading.Thread.Sleep(20);
				}
				Application.DoEvents();
			}
			grid.RemoveChangedHandler(changed);
			Assert.Equal(string.Empty, messages);
			Assert.True(done);
			return Rows(view);
		}

		/// <summary>
		/// Answers every message box shown until disposed, and passes on its text.
		/// </summary>
		private static Timer CloseMessageBoxes(Action<string> text)
		{
			Timer timer = new Timer { Interval = 100 };
			timer.Tick += (s, e) =>
			{
				foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.GetType().Name == "MessageBoxForm").ToList())
				{
					text((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
					box.DialogResult = DialogResult.OK;
				}
			};
			timer.Start();
			return timer;
		}

		private static string[] Rows(SnapDupView view)
		{
			SnapDupResultsGridView grid = Find<SnapDupResultsGridView>(view, UiText.NameSnapDupResultsGridView());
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
				InView(view => Assert.Equal(new[] { "x.txt", "  one/a/x.txt", "  one/b/x.txt", "  one/e/x.txt", "  two/c/x.txt", "y.txt", "  one/a/y.txt", "  two/y.txt" }, Search(view)));
				home.Stop(true);
			}
		}

		[Fact]
		public void WriteTimeSplitsTheCopyOffAndTheStatusCountsTheGroups()
		{
			using (TestHome home = new TestHome())
			{
				Trees(home);
				InView(view =>
				{
					Find<CheckBox>(view, UiText.NameChkReqMTime()).Checked = true;
					Assert.Equal(new[] { "x.txt", "  one/a/x.txt", "  one/b/x.txt", "  two/c/x.txt", "y.txt", "  one/a/y.txt", "  two/y.txt" }, Search(view));
					int groups, dupes;
					Find<SnapDupResultsGridView>(view, UiText.NameSnapDupResultsGridView()).GetNumGroupsAndDupes(out groups, out dupes);
					Assert.Equal(new[] { 2, 5 }, new[] { groups, dupes });
					Assert.Equal(string.Format(UiText.DupDirCountFmt2(), 2, 5), Find<TextBox>(view, UiText.NameStatusTextBox()).Text);
				});
				home.Stop(true);
			}
		}

		/// <summary>
		/// Double-clicks the subfolder cell of the folder's snapshot and, in the dialog that opens,
		/// tries each text in turn; returns the messages of the refusals.
		/// </summary>
		private static string NarrowTo(SnapDupView view, string folder, params string[] texts)
		{
			SnapDupInputGridView input = Find<SnapDupInputGridView>(view, UiText.flk());
			int row = Array.IndexOf(TestHome.Column(input, 3), folder);
			input.CurrentCell = input[4, row];
			string refusals = string.Empty;
			TestHome.WhenShown<SnapSubfolderDialog>(dialog =>
			{
				foreach (string text in texts)
				{
					Find<TextBox>(dialog, "TB_Subfolder_Name").Text = text;
					dialog.AcceptButton.PerformClick();
				}
			});
			using (CloseMessageBoxes(text => refusals += text))
			{
				typeof(SnapDupInputGridView).GetMethod("OnCellDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(input, new object[] { new DataGridViewCellEventArgs(4, row) });
			}
			return refusals;
		}

		[Fact]
		public void NarrowingToASubfolderLeavesOnlyItsFiles()
		{
			using (TestHome home = new TestHome())
			{
				Trees(home);
				InView(view =>
				{
					Assert.Equal(string.Empty, NarrowTo(view, "one", UiText.ezp() + UiText.fal() + "A" + UiText.fal()));
					Assert.Equal(new[] { "x.txt", "  one/a/x.txt", "  two/c/x.txt", "y.txt", "  one/a/y.txt", "  two/y.txt" }, Search(view));
				});
				home.Stop(true);
			}
		}

		[Fact]
		public void SubfolderDialogRefusesAFolderTheSnapshotDoesNotHold()
		{
			using (TestHome home = new TestHome())
			{
				Trees(home);
				InView(view =>
				{
					string refusals = NarrowTo(view, "two", UiText.ezp() + UiText.fal() + "a", "c", UiText.ezp() + UiText.fal() + "c");
					Assert.Contains(MainUIstrings.Contextual_Help.Snap_Subfolder_Dialog_Needs_Cap_Left, refusals);
					Assert.Contains(MainUIstrings.Contextual_Help.Snap_Subfolder_Dialog_Alert, refusals);
					Assert.Equal(UiText.ezp() + UiText.fal() + "c", TestHome.Column(Find<SnapDupInputGridView>(view, UiText.flk()), 4)[1]);
				});
				home.Stop(true);
			}
		}

		[Fact]
		public void ResultsAreSavedAsCsvAndShownAgainFromHistory()
		{
			using (TestHome home = new TestHome())
			{
				Trees(home);
				InView(view =>
				{
					string[] rows = Search(view);
					CheckBox history = Find<CheckBox>(view, UiText.NameChkShowHistory());
					history.Checked = false;
					Assert.Empty(TestHome.Column(Find<SnapDupResultsGridView>(view, UiText.NameSnapDupResultsGridView()), 0));
					history.Checked = true;
					Assert.Equal(rows, Rows(view));
					string csv = Path.Combine(home.Root, "dupes.csv");
					FileDialog save = (FileDialog)typeof(SnapDupView).GetField("saveFileDialog", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view);
					// The dialog starts in the last folder it showed: another test's, gone by now.
					save.InitialDirectory = home.Root;
					TestHome.WhenShown(f => f.GetType().Name == "DialogForm", f =>
					{
						((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(save)).Text = csv;
						((Button)typeof(FileDialog).GetField("openSaveButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(save)).PerformClick();
					});
					Find<Button>(view, UiText.NameBtnSaveAsCsv()).PerformClick();
					string[] lines = File.ReadAllLines(csv);
					Assert.Equal(9, lines.Length);
					Assert.StartsWith("x.txt" + UiText.CsvFieldSeparator(), lines[1]);
					Assert.StartsWith("a/x.txt" + UiText.CsvFieldSeparator(), lines[2]);
					Assert.StartsWith("y.txt" + UiText.CsvFieldSeparator(), lines[6]);
				});
				home.Stop(true);
			}
		}

		[Fact]
		public void LowMemoryLimitGivesTheSameGroupsThroughBlockIndexFiles()
		{
			using (TestHome home = new TestHome())
			{
				// Past a million values the block index spills to files; the lowest limit sorts
				// up to 1,310,720 files in memory.
				Trees(home, 1320000);
				CacheManager.Settings.MemoryLimit = 0;
				int blockFiles = 0;
				using (FileSystemWatcher watcher = new FileSystemWatcher(CacheManager.GetSnapshotFolder(), UiText.fuq()))
				{
					watcher.Created += (s, e) => blockFiles++;
					watcher.EnableRaisingEvents = true;
					InView(view => Assert.Equal(new[] { "x.txt", "  one/a/x.txt", "  one/b/x.txt", "  one/e/x.txt", "  two/c/x.txt", "y.txt", "  one/a/y.txt", "  two/y.txt" }, Search(view)));
				}
				Assert.Equal(2, blockFiles);
				Assert.Empty(Directory.GetFiles(CacheManager.GetSnapshotFolder(), UiText.fuq()));
				home.Stop(true);
			}
		}
	}
}
