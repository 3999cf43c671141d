/*
 * Opens the options dialog through the duplicates view and checks that its settings take effect at
 * once, reach a newly added folder, survive a restart and stay unchanged on Cancel. Options opens
 * the view from the second top menu, hands the dialog to the caller's changes through WhenShown,
 * closes it with OK or Cancel and asserts that it did show. The tests work inside
 * TestHome.InMainWindow and restart TestHome to read what was saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using a;
using App.Archiving;
using Core;
using Xunit;

namespace DriveSnap.Tests
{
	/// <summary>
	/// The options dialog, opened as the user opens it: the duplicates view's Options button, the
	/// view opened from the main window's View menu.
	/// </summary>
	public class OptionsTests
	{
		/// <summary>
		/// Opens the duplicates view from the main window, clicks its Options button, lets set
		/// change the dialog and closes the dialog with OK or Cancel.
		/// </summary>
		private static void Options(MainForm main, Action<OptionsDialog> set, bool ok = true)
		{
			((ToolStripMenuItem)main.MainMenuStrip.Items[1]).DropDownItems[1].PerformClick();
			// Single throws unless exactly one duplicates view is open.
			SnapDupView dup = Application.OpenForms.OfType<SnapDupView>().Single();
			bool shown = false;
			TestHome.WhenShown<OptionsDialog>(dialog =>
			{
				shown = true;
				set(dialog);
				(ok ? dialog.btnOk : dialog.btnCancel).PerformClick();
			});
			((Button)dup.Controls.Find(UiText.NameBtnOptions(), true).Single()).PerformClick();
			// Fails if the Options button never showed the dialog.
			Assert.True(shown);
		}

		[Fact]
		public void ToolTipsTurnedOffAreOffInTheMainWindowAndAnOpenExplorerAndSaved()
		{
			using (TestHome home = new TestHome())
			{
				home.Tree("host/share", "docs/a.txt:5");
				home.Start();
				Snapshot snapshot = TestHome.Snap(home.Share("host/share", "docs").SnapGroups[0]);
				TestHome.InMainWindow(main =>
				{
					main.OpenExplorer(snapshot);
					SnapExplorerView explorer = Application.OpenForms.OfType<SnapExplorerView>().Single();
					// Tool tips start on in both the main grid and the already open explorer.
					// After OK they must be off in both without reopening either.
					Assert.True(main.storageGrid.ShowCellToolTips);
					Assert.True(TestHome.Field<ToolTip>(explorer, "toolTip1").Active);

					Options(main, dialog => dialog.chkToolTips.Checked = false);

					Assert.False(main.storageGrid.ShowCellToolTips);
					Assert.False(TestHome.Field<ToolTip>(explorer, "toolTip1").Active);
				});
				home.Stop(true);
				home.Start();
				// After the restart, the saved setting is off.
				Assert.False(CacheManager.Settings.ShowToolTips);
				home.Stop(true);
			}
		}

		/// <summary>
		/// A count rule of 3 set as the default is the rule of the next folder added; it runs after
		/// each snapshot only when the box is ticked.
		/// </summary>
		[Theory]
		[InlineData(true, 3)]
		[InlineData(false, 4)]
		public void DefaultRetentionRuleIsTheRuleOfTheNextFolderAdded(bool runAfterSnapshot, int kept)
		{
			using (TestHome home = new TestHome())
			{
				home.Tree("host/share", "docs/a.txt:5");
				home.Start();
				home.Share("host/share");
				TestHome.InMainWindow(main =>
				{
					Options(main, dialog =>
					{
						TestHome.Field<RadioButton>(dialog.retentionPanel, "countRadioButton").Checked = true;
						TestHome.Field<BetterNumericUpDown>(dialog.retentionPanel, "maxCount").Value = 3;
						dialog.chkApplyRetention.Checked = runAfterSnapshot;
					});

					// Row 0 is the only location; making it current makes it the target of the
					// folder being added.
					main.storageGrid.CurrentCell = main.storageGrid[2, 0];
					TestHome.WhenShown<AddFolderDialog>(dialog =>
					{
						TestHome.Field<TextBox>(dialog, "txbxServerAnsicherheit").Text += "docs";
						TestHome.Field<Button>(dialog, "btnOk").PerformClick();
					});
					((ToolStripMenuItem)main.MainMenuStrip.Items[0]).DropDownItems[1].PerformClick();

					SnapGroup folder = CacheManager.Sources.Single().SnapGroups.Single();
					// The new folder takes the default count rule of 3 and the run-after-snapshot
					// flag.
					Assert.Equal(3, Assert.IsType<CountSnapRetentionRule>(folder.RetentionRule).MaxCount);
					Assert.Equal(runAfterSnapshot, folder.ApplyRetentionRuleAfterSnap);
					// Adding the folder queued its first snapshot.
					for (int i = 0; i < 600 && (folder.Snapshots.Count == 0 || folder.IsRunning); i++)
					{
						Application.DoEvents();
						System.Threading.Thread.Sleep(50);
					}
					// Three more snapshots make four in all. With the rule run after each one, a
					// count of 3 keeps 3; otherwise all 4 stay.
					for (int i = 1; i < 4; i++)
					{
						TestHome.Snap(folder);
					}
					Assert.Equal(kept, folder.Snapshots.Count);
				});
				home.Stop(true);
			}
		}

		[Fact]
		public void OneSnapshotAtATimeIsInForceAfterARestart()
		{
			using (TestHome home = new TestHome())
			{
				home.Start();
				TestHome.InMainWindow(main =>
				{
					Options(main, dialog => dialog.numMaxSnaps.Value = 1);
				});
				home.Stop(true);
				home.Start();
				// The schedule service's static queue is read by reflection. A single worker
				// thread shows that the limit of 1 was loaded after the restart.
				object queue = typeof(ScheduleService).GetField("queue", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
				Assert.Single(TestHome.Field<List<System.Threading.Thread>>(queue, "threads"));
				home.Stop(true);
			}
		}

		[Fact]
		public void CancelChangesNothing()
		{
			using (TestHome home = new TestHome())
			{
				home.Start();
				// Serialized before the dialog opens, to compare with the settings after Cancel.
				string before = CacheManager.Settings.Serialize();
				TestHome.InMainWindow(main =>
				{
					Options(main, dialog =>
					{
						// Every option is changed before Cancel; none of the changes may reach the
						// settings or the grid's tool tips.
						dialog.chkToolTips.Checked = dialog.chkSounds.Checked = dialog.chkSplash.Checked = dialog.chkApplyRetention.Checked = false;
						dialog.numMemoryLimit.Value = 1000;
						dialog.numMaxMatches.Value = 500;
						dialog.numMaxSnaps.Value = 5;
						TestHome.Field<RadioButton>(dialog.retentionPanel, "timeRadioButton").Checked = true;
					}, false);
					Assert.True(main.storageGrid.ShowCellToolTips);
				});
				Assert.Equal(before, CacheManager.Settings.Serialize());
				home.Stop(true);
			}
		}

		[Fact]
		public void TextThatIsNotANumberGoesBackToTheMinimum()
		{
			using (TestHome home = new TestHome())
			{
				home.Start();
				TestHome.InMainWindow(main =>
				{
					Options(main, dialog =>
					{
						// The text is typed into the up-down's inner text box while that box is
						// the active control. Moving focus to OK before the click makes it leave
						// the field first.
						dialog.ActiveControl = dialog.numMaxMatches;
						dialog.numMaxMatches.Controls.OfType<TextBox>().Single().Text = "many";
						dialog.ActiveControl = dialog.btnOk;
					});
				});
				// The stored value is 100, the value the dialog falls back to for text that is not
				// a number.
				Assert.Equal(100, CacheManager.Settings.MaxSearchResults);
				home.Stop(true);
			}
		}
	}
}
