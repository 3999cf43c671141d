/*
 * Drives the snapshot comparison window through its own controls, as a user would, and checks its
 * rows, state counts, filters, column and colour settings, CSV export and links back to the
 * catalogue. Each test builds a share folder under a TestHome and takes two snapshots around a
 * fixed set of changes in TwoSnapshots. It then works inside the main window through InMainWindow.
 * Controls are reached by their field names with TestHome.Field, so renaming a field breaks these
 * tests. Clicks that open a message box or dialog block until it closes, so those boxes are
 * answered from a timer or a WhenShown handler. Tests of saved settings stop and restart the home
 * before checking.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using App.Archiving;
using Core;
using Xunit;

namespace DriveSnap.Tests
{
	public class CompareTests
	{
		/// <summary>
		/// Two snapshots of one folder, changed in between: gone.txt removed, grow.txt grown,
		/// keep.txt untouched, touched.txt given another write time, locked.txt made read-only,
		/// new.txt and newdir/ added.
		/// </summary>
		private static SnapGroup TwoSnapshots(TestHome home)
		{
			// The number after a colon is the file's size in bytes, so grow.txt goes from 3 to 5
			// bytes below. touched.txt and locked.txt keep their sizes and differ only in write
			// time and attributes. Tree gives the share's folder, hence the added "data".
			string data = Path.Combine(home.Tree("host/share", "data/keep.txt:3", "data/gone.txt:2", "data/grow.txt:3", "data/touched.txt:4", "data/locked.txt:2", "data/sub/in.txt:1"), "data");
			// Start must come before Share and Snap. TheCsvHoldsOneLinePerRow calls Tree before
			// this method, so its big.bin is part of both snapshots.
			home.Start();
			SnapGroup group = home.Share("host/share", "data").SnapGroups[0];
			// A null from Snap fails the test here rather than later, inside the comparison.
			Assert.NotNull(TestHome.Snap(group));
			File.Delete(Path.Combine(data, "gone.txt"));
			File.WriteAllBytes(Path.Combine(data, "grow.txt"), new byte[5]);
			// Three hours back changes only the write time, not size or content, so only a
			// write-time comparison can tell touched.txt apart.
			File.SetLastWriteTime(Path.Combine(data, "touched.txt"), DateTime.Now.AddHours(-3));
			// Read-only changes only the attributes, which the default comparison ignores, so
			// locked.txt is expected identical unless attributesCheckBox is set.
			File.SetAttributes(Path.Combine(data, "locked.txt"), FileAttributes.ReadOnly);
			// Tree also adds to an existing share. newdir has nothing after its slash and shows as
			// a row of its own.
			home.Tree("host/share", "data/new.txt:4", "data/newdir/");
			Assert.NotNull(TestHome.Snap(group));
			return group;
		}

		/// <summary>
		/// Clicks the button and answers the message boxes it shows; returns the last message, or
		/// null when none was shown.
		/// </summary>
		private static string Click(Button button)
		{
			// Stays null when no box was visible at any tick. When several boxes are shown, each
			// one overwrites it, so the last one wins.
			string shown = null;
			// This is a Windows Forms timer, whose Tick runs on the UI thread only while messages
			// are pumped. A modal message box pumps them, so the handler runs while PerformClick
			// is still blocked inside the box.
			Timer timer = new Timer { Interval = 100 };
			timer.Tick += (sender, e) =>
			{
				// The box is found by its type name among the open forms, and its text is read
				// from the msgbox_text field by name.
				Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(form => form.Visible && form.GetType().Name == "MessageBoxForm");
				if (box != null)
				{
					shown = TestHome.Field<string>(box, "msgbox_text");
					// Setting DialogResult on a modal form closes it, and that lets the click
					// return.
					box.DialogResult = DialogResult.OK;
				}
			};
			timer.Start();
			try
			{
				button.PerformClick();
			}
			finally
			{
				// Disposed in finally, so a throwing click leaves no timer behind to answer boxes
				// shown by later code.
				timer.Dispose();
			}
			return shown;
		}

		/// <summary>
		/// Opens the comparison from the main window's View menu, as the user does.
		/// </summary>
		private static SnapDiffView OpenCompare(MainForm main)
		{
			((ToolStripMenuItem)main.MainMenuStrip.Items[1]).DropDownItems[0].PerformClick();
			// The menu path is positional: the second top-level item and its first entry. Last()
			// takes the newest view, so two calls in a row give two different windows.
			return Application.OpenForms.OfType<SnapDiffView>().Last();
		}

		/// <summary>
		/// Picks both snapshots, sets the filter and equality boxes, clicks Compare and waits.
		/// </summary>
		private static SnapFilesDiffGridView Compare(SnapDiffView view, Snapshot first, Snapshot second, bool all = true, bool writeTime = true)
		{
			TestHome.Field<SelectSnapshotControl>(view, "firstSnapshotSelector").SetSelectedSnapshot(first);
			TestHome.Field<SelectSnapshotControl>(view, "secondSnapshotSelector").SetSelectedSnapshot(second);
			if (all)
			{
				// Set only when all is true; with false the box is left as the view opened it.
				TestHome.Field<CheckBox>(view, "identicalCheckBox").Checked = true;
			}
			TestHome.Field<CheckBox>(view, "lastWriteTimeCheckBox").Checked = writeTime;
			// The comparison must start without any message box; a box here means the click was
			// refused.
			Assert.Null(Click(TestHome.Field<Button>(view, "compareButton")));
			SnapFilesDiffGridView grid = TestHome.Field<SnapFilesDiffGridView>(view, "diffGridView");
			// Waits at most 200 × 20 ms, about 4 s, and pumps messages each round so the UI thread
			// is not held while the comparison runs. The assert after the loop fails a comparison
			// that is still running.
			for (int i = 0; i < 200 && grid.IsComparing(); i++)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(20);
			}
			Assert.False(grid.IsComparing());
			return grid;
		}

		/// <summary>
		/// The rows as "path mark".
		/// </summary>
		private static string[] Marks(SnapFilesDiffGridView grid)
		{
			// Column 1 holds the path and column 0 the state mark, giving for example "gone.txt
			// DiffStateFirstOnly". Pairing them row by row and sorting makes the result
			// independent of the grid's row order.
			return TestHome.Column(grid, 1).Zip(TestHome.Column(grid, 0), (path, mark) => path + " " + mark).OrderBy(row => row).ToArray();
		}

		[Fact]
		public void ComparingTwoSnapshotsMarksEveryFileAndCountsThem()
		{
			using (TestHome home = new TestHome())
			{
				SnapGroup group = TwoSnapshots(home);
				TestHome.InMainWindow(main =>
				{
					SnapDiffView view = OpenCompare(main);
					SnapFilesDiffGridView grid = Compare(view, group.Snapshots[0], group.Snapshots[1]);
					// touched.txt differs only in write time, which Compare checks by default.
					// locked.txt differs only in attributes, which are not checked, so it stays
					// identical. The folders sub and newdir are rows of their own.
					Assert.Equal(new[]
					{
						"gone.txt DiffStateFirstOnly", "grow.txt DiffStateDifferent", "keep.txt DiffStateIdentical",
						"locked.txt DiffStateIdentical", "new.txt DiffStateSecondOnly", "newdir DiffStateSecondOnly", "sub DiffStateIdentical",
						"sub/in.txt DiffStateIdentical", "touched.txt DiffStateDifferent",
					}, Marks(grid));
					int firstOnly, secondOnly, firstMoved, secondMoved, different, identical;
					grid.CountByState(out firstOnly, out secondOnly, out firstMoved, out secondMoved, out different, out identical);
					// The order is firstOnly, secondOnly, firstMoved, secondMoved, different,
					// identical. The 1 is gone.txt; the 2 are new.txt and newdir; the next 2 are
					// grow.txt and touched.txt; the 4 are keep.txt, locked.txt, sub and
					// sub/in.txt. Nothing counts as moved.
					Assert.Equal(new[] { 1, 2, 0, 0, 2, 4 }, new[] { firstOnly, secondOnly, firstMoved, secondMoved, different, identical });
				});
				home.Stop(true);
			}
		}

		/// <summary>
		/// The first-only and second-only boxes are cleared and the identical box is left unset, so
		/// only different rows remain. grow.txt changed size and always shows; touched.txt joins
		/// only when write time counts, and locked.txt only when attributes count.
		/// </summary>
		[Theory]
		[InlineData(false, false, "grow.txt")]
		[InlineData(true, false, "grow.txt touched.txt")]
		[InlineData(false, true, "grow.txt locked.txt")]
		public void DifferentOnlyLeavesTheChangedFilesAndWriteTimeAndAttributesCount(bool writeTime, bool attributes, string expected)
		{
			using (TestHome home = new TestHome())
			{
				SnapGroup group = TwoSnapshots(home);
				TestHome.InMainWindow(main =>
				{
					SnapDiffView view = OpenCompare(main);
					TestHome.Field<CheckBox>(view, "firstOnlyCheckBox").Checked = false;
					TestHome.Field<CheckBox>(view, "secondOnlyCheckBox").Checked = false;
					TestHome.Field<CheckBox>(view, "attributesCheckBox").Checked = attributes;
					SnapFilesDiffGridView grid = Compare(view, group.Snapshots[0], group.Snapshots[1], false, writeTime);
					Assert.Equal(expected, string.Join(" ", TestHome.Column(grid, 1).OrderBy(path => path)));
				});
				home.Stop(true);
			}
		}

		[Fact]
		public void NameFilterLeavesTheMatchingRowsAndRefusesABrokenRegex()
		{
			using (TestHome home = new TestHome())
			{
				SnapGroup group = TwoSnapshots(home);
				TestHome.InMainWindow(main =>
				{
					SnapDiffView view = OpenCompare(main);
					SnapFilesDiffGridView grid = Compare(view, group.Snapshots[0], group.Snapshots[1]);
					TestHome.Field<CheckBox>(view, "searchCheckBox").Checked = true;
					FileNameSearchControl search = TestHome.Field<FileNameSearchControl>(view, "searchControl");
					// With the name filter on, "row" keeps only grow.txt among the compared paths.
					// Clicking button_Clear is what applies the filter here.
					TestHome.Field<CueTextBox>(search, "cueTextBox_Search").Text = "row";
					TestHome.Field<Button>(search, "button_Clear").PerformClick();
					Assert.Equal(new[] { "grow.txt" }, TestHome.Column(grid, 1));

					TestHome.Field<CheckBox>(search, "checkBox_RegEx").Checked = true;
					TestHome.Field<CueTextBox>(search, "cueTextBox_Search").Text = "(";
					// An unparsable pattern such as "(" shows a message box and leaves the
					// previous filter's rows in place, so the grid still holds grow.txt.
					Assert.Contains("SearchWrongRegExText", Click(TestHome.Field<Button>(search, "button_Clear")));
					Assert.Equal(new[] { "grow.txt" }, TestHome.Column(grid, 1));
				});
				home.Stop(true);
			}
		}

		[Fact]
		public void AHiddenColumnStaysHiddenAfterARestart()
		{
			using (TestHome home = new TestHome())
			{
				home.Start();
				TestHome.InMainWindow(main =>
				{
					SnapDiffView view = OpenCompare(main);
					((Button)TestHome.Field<FileColumnsButton>(view, "fileColumnsButton").Controls[0]).PerformClick();
					// The popup opens as a form of its own; Single fails if it did not open or
					// opened twice.
					FileColumnsPopup popup = Application.OpenForms.OfType<FileColumnsPopup>().Single();
					CheckedListBox list = TestHome.Field<CheckedListBox>(popup, "checkedListBox1");
					list.SelectedIndex = 4;
					list.SetItemChecked(4, false);
					// The expected set, columns 6 and 11, is what the grid shows after item 4 is
					// unchecked. The second session must show the same set.
					Assert.Equal(new[] { 6, 11 }, Hidden(TestHome.Field<SnapFilesDiffGridView>(view, "diffGridView")));
					view.Close();
					home.Stop();
				});

				// This Start is followed by a fresh main window, so the hidden columns there can
				// only come from what the first session stored.
				home.Start();
				TestHome.InMainWindow(main =>
				{
					SnapDiffView view = OpenCompare(main);
					Assert.Equal(new[] { 6, 11 }, Hidden(TestHome.Field<SnapFilesDiffGridView>(view, "diffGridView")));
				});
				home.Stop(true);
			}
		}

		private static int[] Hidden(DataGridView grid)
		{
			// Indexes come in column order, so the asserts compare against ascending arrays.
			return grid.Columns.Cast<DataGridViewColumn>().Where(column => !column.Visible).Select(column => column.Index).ToArray();
		}

		/// <summary>
		/// The colour painted in the middle of a grid row.
		/// </summary>
		private static Color RowColor(DataGridView grid, int row)
		{
			// The whole grid is drawn into a bitmap of the control's size, so only rows on screen
			// can be sampled. For a row that is not displayed, GetCellDisplayRectangle gives an
			// empty rectangle, and the x of -3 makes GetPixel throw.
			using (Bitmap bitmap = new Bitmap(grid.Width, grid.Height))
			{
				grid.DrawToBitmap(bitmap, new Rectangle(0, 0, grid.Width, grid.Height));
				Rectangle cell = grid.GetCellDisplayRectangle(1, row, false);
				// Samples 3 px left of the cell's right edge at mid height. For example, a cell at
				// x 100, width 200, y 40, height 22 is read at (297, 51).
				return bitmap.GetPixel(cell.X + cell.Width - 3, cell.Y + cell.Height / 2);
			}
		}

		[Fact]
		public void AColourPickedForFirstOnlyRepaintsEveryComparisonAndIsSaved()
		{
			using (TestHome home = new TestHome())
			{
				SnapGroup group = TwoSnapshots(home);
				TestHome.InMainWindow(main =>
				{
					SnapDiffView one = OpenCompare(main);
					SnapDiffView two = OpenCompare(main);
					SnapFilesDiffGridView[] grids = { Compare(one, group.Snapshots[0], group.Snapshots[1]), Compare(two, group.Snapshots[0], group.Snapshots[1]) };
					// The row of gone.txt is looked up in the first grid only and used for both
					// grids, so both must list rows in the same order.
					int gone = Array.IndexOf(TestHome.Column(grids[0], 1), "gone.txt");
					// Registered before the menu click, so it is in place when the colour dialog
					// opens modally; it picks red and confirms.
					TestHome.WhenShown<NamedColorDialog>(dialog =>
					{
						dialog.Color = Color.Red;
						dialog.DialogResult = DialogResult.OK;
					});
					Label swatch = (Label)TestHome.Field<ColorLegendControl>(one, "firstColorLegend").Controls[0];
					swatch.ContextMenuStrip.Items[0].PerformClick();
					// A colour changed in one view must reach the other view's legend and the
					// painted rows of both grids.
					Assert.Equal(Color.Red.ToArgb(), TestHome.Field<ColorLegendControl>(two, "firstColorLegend").LegendColor.ToArgb());
					Assert.All(grids, grid => Assert.Equal(Color.Red.ToArgb(), RowColor(grid, gone).ToArgb()));
				});
				home.Stop(true);
				// After a restart the colour is read from CacheManager.Settings, so it must have
				// been stored, not only held by the open windows.
				home.Start();
				Assert.Equal(Color.Red.ToArgb(), CacheManager.Settings.FirstColor.color.ToArgb());
				home.Stop(true);
			}
		}

		[Fact]
		public void TheCsvHoldsOneLinePerRow()
		{
			using (TestHome home = new TestHome())
			{
				// big.bin is written before TwoSnapshots, so it is in both snapshots and becomes
				// an identical row with a size of 1000 bytes.
				home.Tree("host/share", "data/big.bin:1000");
				SnapGroup group = TwoSnapshots(home);
				TestHome.InMainWindow(main =>
				{
					SnapDiffView view = OpenCompare(main);
					SnapFilesDiffGridView grid = Compare(view, group.Snapshots[0], group.Snapshots[1]);
					string csv = Path.Combine(home.Root, "rows.csv");
					// The save dialog is driven through its own controls: DialogForm is matched by
					// type name, the path is typed into fileNameComboBox, and openSaveButton is
					// pressed. This is needed because exportButton blocks until the dialog closes.
					SaveFileDialog save = TestHome.Field<SaveFileDialog>(view, "saveFileDialog");
					// The dialog starts in the last folder it showed: another test's, gone by now.
					save.InitialDirectory = home.Root;
					TestHome.WhenShown(form => form.GetType().Name == "DialogForm", form =>
					{
						TestHome.Field<ComboBox>(save, "fileNameComboBox").Text = csv;
						TestHome.Field<Button>(save, "openSaveButton").PerformClick();
					});
					TestHome.Field<Button>(view, "exportButton").PerformClick();
					string[] lines = File.ReadAllLines(csv);
					// There is one line per grid row plus one more. lines[0] then sets the field
					// count that every other line must match.
					Assert.Equal(grid.RowCount + 1, lines.Length);
					// Each row's line starts with the state mark, then the path, in the grid's
					// column order.
					Assert.Contains(lines, line => line.StartsWith("DiffStateFirstOnly,gone.txt,"));
					// A size of 1,000 bytes holds the separator: the field is quoted, the line keeps its fields.
					Func<string, int> fields = line => System.Text.RegularExpressions.Regex.Replace(line, "\"[^\"]*\"", string.Empty).Split(',').Length;
					// Quoted fields are removed before splitting, so a quoted size counts as one
					// empty field. For example, a,"1,000",b becomes a,,b and splits into 3.
					Assert.All(lines, line => Assert.Equal(fields(lines[0]), fields(line)));
				});
				home.Stop(true);
			}
		}

		[Fact]
		public void DriveInfoShowsTheSnapshotInTheCatalogue()
		{
			using (TestHome home = new TestHome())
			{
				SnapGroup group = TwoSnapshots(home);
				TestHome.InMainWindow(main =>
				{
					SnapDiffView view = OpenCompare(main);
					TestHome.Field<SelectSnapshotControl>(view, "firstSnapshotSelector").SetSelectedSnapshot(group.Snapshots[0]);
					TestHome.Field<Button>(view, "driveInfoButton").PerformClick();
					// driveInfoButton uses the first selector's snapshot and must select that same
					// object in the main window's catalogue.
					Assert.Same(group.Snapshots[0], main.storageGrid.GetCurrentNode().GetNode());
				});
				home.Stop(true);
			}
		}

		[Fact]
		public void ASubfolderSuggestionComparesThatFolder()
		{
			using (TestHome home = new TestHome())
			{
				SnapGroup group = TwoSnapshots(home);
				TestHome.InMainWindow(main =>
				{
					SnapDiffView view = OpenCompare(main);
					TestHome.Field<SelectSnapshotControl>(view, "firstSnapshotSelector").SetSelectedSnapshot(group.Snapshots[0]);
					TestHome.Field<SelectSnapshotControl>(view, "secondSnapshotSelector").SetSelectedSnapshot(group.Snapshots[1]);
					TestHome.Field<CheckBox>(view, "compareFoldersCheckBox").Checked = true;
					foreach (string box in new[] { "firstFolderTextBox", "secondFolderTextBox" })
					{
						CueTextBox text = TestHome.Field<CueTextBox>(view, box);
						// With compareFoldersCheckBox set, each box's autocomplete list holds
						// folders to choose from. Exactly one of them ends with sub; Single fails
						// on none or on several.
						text.Text = text.AutoCompleteCustomSource.Cast<string>().Single(folder => folder.EndsWith("sub"));
					}
					SnapFilesDiffGridView grid = Compare(view, group.Snapshots[0], group.Snapshots[1]);
					// Only the chosen subfolder is compared, so every top-level row drops out and
					// the one path left keeps its sub/ prefix.
					Assert.Equal(new[] { "sub/in.txt DiffStateIdentical" }, Marks(grid));
				});
				home.Stop(true);
			}
		}
	}
}
