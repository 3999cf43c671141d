/*
 * Exercises the main window's location and folder commands the way a user would: adding shares and
 * folders, refusing wrong paths, editing share credentials, renaming, editing folder schedules and
 * retention, and copying a node's path. ClickRow finds a row by moving the current cell down the
 * grid until the grid reports the wanted node, and can then click an item of its context menu.
 * Submit clicks a dialog's OK while a timer watches for a message box and records its text. Steps
 * for a dialog are handed to TestHome.WhenShown before the click that opens it, and the assertions
 * after that click read what the steps recorded. Several tests stop and start TestHome again to
 * check what the settings kept.
 */
using System;
using System.Drawing;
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
	public class LocationTests
	{
		/// <summary>
		/// A private control or menu item of a form, by its field name.
		/// </summary>
		/// <summary>
		/// Opens the main window, runs the steps in it and closes it, as the user does.
		/// </summary>
		private static void InMainWindow(Action<MainForm> steps)
		{
			using (MainForm main = new MainForm())
			{
				main.Show();
				// Closing in finally keeps a failing step from leaving the window open.
				try
				{
					steps(main);
				}
				finally
				{
					main.Close();
				}
			}
		}

		private static void ClickMenu(MainForm main, string text)
		{
			// Searches the drop-down items of every top menu and clicks the first whose text
			// matches; First throws if none does.
			main.MainMenuStrip.Items.Cast<ToolStripMenuItem>().SelectMany(m => m.DropDownItems.Cast<ToolStripItem>()).First(i => i.Text == text).PerformClick();
		}

		/// <summary>
		/// Selects the grid row of a location, folder or snapshot, then clicks an item of the grid's context menu.
		/// </summary>
		private static void ClickRow(MainForm main, object node, string menuItem = null)
		{
			main.storageGrid.CheckAllRows(true);
			// First throws if no row holds the node, which fails the test.
			Enumerable.Range(0, main.storageGrid.RowCount).First(i =>
			{
				// Column 2 holds the location's name, as the rename and edit tests read it. Making
				// a cell of that row current makes GetCurrentNode report the row's node, and the
				// search stops at the match, leaving that row current for the menu.
				main.storageGrid.CurrentCell = main.storageGrid[2, i];
				return main.storageGrid.GetCurrentNode().GetNode() == node;
			});
			if (menuItem != null)
			{
				// The item is looked up by its field name on the grid and clicked directly,
				// without opening the context menu.
				TestHome.Field<ToolStripMenuItem>(main.storageGrid, menuItem).PerformClick();
			}
		}

		/// <summary>
		/// Clicks OK of a shown dialog, answers the message box it may show and closes it if it stayed
		/// open; returns the message, or null.
		/// </summary>
		private static string Submit(Form dialog, string okButton)
		{
			string message = null;
			// This is the Windows Forms timer, so Tick is raised through the message loop,
			// including a loop run while the OK click shows a message box. It polls every 100 ms.
			using (Timer timer = new Timer { Interval = 100 })
			{
				timer.Tick += (s, e) =>
				{
					// The box is found among the open forms by its runtime type name, and its text
					// is read from its msgbox_text field.
					Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.GetType().Name == "MessageBoxForm");
					if (box != null)
					{
						// Stopping first keeps a later tick from reading the same box again while
						// it closes.
						timer.Stop();
						message = TestHome.Field<string>(box, "msgbox_text");
						// Setting DialogResult answers the box, so the OK click can return.
						box.DialogResult = DialogResult.OK;
					}
				};
				timer.Start();
				TestHome.Field<Button>(dialog, okButton).PerformClick();
			}
			// A dialog still at None after OK did not close itself. Cancel closes it, so the click
			// that showed it can return.
			if (dialog.DialogResult == DialogResult.None)
			{
				dialog.DialogResult = DialogResult.Cancel;
			}
			// Null when no message box appeared, which the add tests take as acceptance.
			return message;
		}

		/// <summary>
		/// Opens Properties on a folder row and runs the steps in its dialog once it is shown.
		/// </summary>
		private static void InFolderDialog(MainForm main, SnapGroup group, Action<EditFolderDialog, SchedulesControl> steps)
		{
			// m_pnlSchedules, the dialog's schedules panel, is handed to the steps. The handler
			// must be in place before ClickRow opens the dialog.
			TestHome.WhenShown<EditFolderDialog>(d => steps(d, TestHome.Field<SchedulesControl>(d, "m_pnlSchedules")));
			ClickRow(main, group, "contextMenuSnapshotProperties");
		}

		private static void WaitForSnapshot(SnapGroup group)
		{
			// Waits while the folder's snapshot runs or none exists yet, at most 600 rounds of 50
			// ms, about 30 seconds. On timeout it returns without failing, and the assertion after
			// it then fails.
			for (int i = 0; i < 600 && (group.IsRunning || group.Snapshots.Count == 0); i++)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(50);
			}
		}

		[Fact]
		public void ShareIsAddedWithAFolderAndASnapshotOfIt()
		{
			using (TestHome home = new TestHome())
			{
				home.Tree("docs", "a.txt:5");
				home.Start();
				// The share is the test root in network form. The typed path is that share plus
				// docs, so the location must take the share and the folder docs.
				string share = TestHome.Unc(home.Root);
				// Starts non-null, so Assert.Null fails if the dialog never reached Submit.
				string refused = "";
				InMainWindow(main =>
				{
					TestHome.WhenShown<AddNetworkShareDialog>(d =>
					{
						TestHome.Field<TextBox>(d, "txbParentFolder").Text = share + @"\docs";
						TestHome.Field<TextBox>(d, "txbHiddenName").Text = "Office";
						refused = Submit(d, "btnOk");
					});
					ClickMenu(main, UiText.MainMenuAddShare());
					Assert.Null(refused);
					// Adding a share creates exactly one source, a FolderLocation, together with
					// its first folder.
					FolderLocation location = Assert.IsType<FolderLocation>(Assert.Single(CacheManager.Sources));
					Assert.Equal(share, location.FolderPath);
					Assert.Equal("Office", location.DisplayName());
					SnapGroup group = Assert.Single(location.SnapGroups);
					Assert.Equal("docs", group.BasePath);
					// a.txt was made with 5 bytes, so the first snapshot totals 5.
					WaitForSnapshot(group);
					Assert.Equal(5, Assert.Single(group.Snapshots).Stats.TotalLength);
				});
				home.Stop();
			}
		}

		[Fact]
		public void FolderIsAddedToTheSelectedLocationAndSnapshotNow()
		{
			using (TestHome home = new TestHome())
			{
				home.Tree("share", "pics/b.png:7");
				home.Start();
				FolderLocation share = home.Share("share");
				string refused = "";
				InMainWindow(main =>
				{
					ClickRow(main, share);
					TestHome.WhenShown<AddFolderDialog>(d =>
					{
						// The folder name is appended to the text the dialog already put in the
						// box, not typed in place of it.
						TestHome.Field<TextBox>(d, "txbxServerAnsicherheit").Text += "pics";
						refused = Submit(d, "btnOk");
					});
					ClickMenu(main, UiText.MainMenuAddFolder());
					Assert.Null(refused);
					SnapGroup group = Assert.Single(share.SnapGroups);
					Assert.Equal("pics", group.BasePath);
					WaitForSnapshot(group);
					// b.png was made with 7 bytes, which the snapshot totals.
					Assert.Equal(7, Assert.Single(group.Snapshots).Stats.TotalLength);
				});
				home.Stop();
			}
		}

		/// <summary>
		/// A share path that is empty, not a network path, or on the root of a share already added;
		/// a folder path that is empty, outside the location, or a folder already added.
		/// </summary>
		[Theory]
		[InlineData(true, "", "AddFolderMissing")]
		[InlineData(true, "{root}", "NetworkPathOnly")]
		[InlineData(true, "{share}\\docs", "AddCustomRootExists")]
		[InlineData(false, "", "AddFolderMissing")]
		[InlineData(false, "\\\\tmp\\elsewhere", "AddFolderNotPath2")]
		[InlineData(false, "{share}/docs", "AddFolderNotResultSize")]
		public void WrongPathsAreRefused(bool addShare, string path, string message)
		{
			using (TestHome home = new TestHome())
			{
				home.Tree("docs", "a.txt:5");
				home.Start();
				// The location is the root itself with folder docs, so {share}\docs names an
				// already added share root and {share}/docs an already added folder.
				FolderLocation share = home.Share("", "docs");
				InMainWindow(main =>
				{
					ClickRow(main, share);
					// {root} is the local root path, not a network path. {share} becomes the
					// location's path.
					string typed = path.Replace("{root}", home.Root).Replace("{share}", share.FolderPath);
					string shown = null;
					if (addShare)
					{
						TestHome.WhenShown<AddNetworkShareDialog>(d =>
						{
							TestHome.Field<TextBox>(d, "txbParentFolder").Text = typed;
							shown = Submit(d, "btnOk");
						});
					}
					else
					{
						TestHome.WhenShown<AddFolderDialog>(d =>
						{
							TestHome.Field<TextBox>(d, "txbxServerAnsicherheit").Text = typed;
							shown = Submit(d, "btnOk");
						});
					}
					ClickMenu(main, addShare ? UiText.MainMenuAddShare() : UiText.MainMenuAddFolder());
					// The message box text must contain the case's key as given in InlineData.
					Assert.Contains(message, shown);
					// A refused path adds nothing: there is still one source with one folder.
					Assert.Equal(share, Assert.Single(CacheManager.Sources));
					Assert.Single(share.SnapGroups);
				});
				home.Stop(true);
			}
		}
			[Fact]
		public void ShareIsEditedWithAStoredCredentialAndKeepsItAfterARestart()
		{
			using (TestHome home = new TestHome())
			{
				home.Tree("share", "docs/");
				home.Start();
				FolderLocation share = home.Share("share");
				// A second network path, used only to add a credential that is then removed.
				string other = TestHome.Unc(Path.Combine(home.Root, "other"));
				string shown = null;
				InMainWindow(main =>
				{
					TestHome.WhenShown<EditNetworkShareDialog>(d =>
					{
						TestHome.Field<TextBox>(d, "textBoxName").Text = "Office";
						TestHome.Field<CheckBox>(d, "checkBoxPromptToMount").Checked = false;
						TestHome.WhenShown<ManageCredentialsDialog>(m =>
						{
							// Adds a credential for each path with the Add button, then selects
							// and removes the one for other, so only the share's credential
							// remains.
							foreach (string path in new[] { share.FolderPath, other })
							{
								TestHome.Field<TextBox>(m, "textBoxPath").Text = path;
								TestHome.Field<TextBox>(m, "textBoxUser").Text = "me";
								TestHome.Field<TextBox>(m, "textBoxPassword").Text = "secret";
								m.Controls.OfType<Button>().First(b => b.Text == UiText.AddButtonText()).PerformClick();
							}
							TestHome.Field<ListBox>(m, "listCredentials").SelectedItem = other;
							m.Controls.OfType<Button>().First(b => b.Text == UiText.RemoveButtonText()).PerformClick();
							m.Close();
						});
						TestHome.Field<Button>(d, "buttonManageCredentials").PerformClick();
						// checkBoxUse lies inside the dialog's credential control. Its text is
						// read before it is ticked, to check that it names the share's stored
						// credential.
						CheckBox useCredentials = TestHome.Field<CheckBox>(TestHome.Field<ResourceCredentialControl>(d, "resourceCredentialControl"), "checkBoxUse");
						shown = useCredentials.Text;
						useCredentials.Checked = true;
						TestHome.Field<Button>(d, "buttonOK").PerformClick();
					});
					ClickRow(main, share, "contextMenuSnapshotProperties");
					// The text is CredentialStoredFor followed by the share path, so the remaining
					// credential matched the share.
					Assert.Equal(UiText.CredentialStoredFor() + share.FolderPath, shown);
					// The first row's name column shows the new name.
					Assert.Equal("Office", TestHome.Column(main.storageGrid, 2)[0]);
				});
				// The remaining credential is serialized before the restart and compared with the
				// one loaded after it.
				string credential = Assert.Single(CacheManager.Shortcuts).Serialize();
				home.Stop(true);

				home.Start();
				FolderLocation loaded = Assert.IsType<FolderLocation>(Assert.Single(CacheManager.Sources));
				// After the restart the name, the unticked prompt, the ticked credential use and
				// the credential itself must all have been kept.
				Assert.Equal("Office", loaded.DisplayName());
				Assert.False(loaded.PromptToMount);
				Assert.True(loaded.UseResourceCredentials);
				Assert.Equal(credential, Assert.Single(CacheManager.Shortcuts).Serialize());
				home.Stop(true);
			}
		}

		/// <summary>
		/// Manage credentials refuses a blank path; a blank credential that the settings hold (saved
		/// before that refusal) does not stop the next start.
		/// </summary>
		[Fact]
		public void ABlankCredentialIsRefusedAndAStoredOneDoesNotStopTheStart()
		{
			using (TestHome home = new TestHome())
			{
				home.Tree("share", "docs/");
				home.Start();
				FolderLocation share = home.Share("share");
				string shown = null;
				InMainWindow(main =>
				{
					TestHome.WhenShown<EditNetworkShareDialog>(d =>
					{
						TestHome.WhenShown<ManageCredentialsDialog>(m =>
						{
							// The message box handler is set before Add is clicked with every
							// field still blank.
							TestHome.WhenShown(f => f.GetType().Name == "MessageBoxForm", f =>
							{
								shown = TestHome.Field<string>(f, "msgbox_text");
								f.DialogResult = DialogResult.OK;
							});
							m.Controls.OfType<Button>().First(b => b.Text == UiText.AddButtonText()).PerformClick();
							m.Close();
						});
						TestHome.Field<Button>(d, "buttonManageCredentials").PerformClick();
						d.Close();
					});
					ClickRow(main, share, "contextMenuSnapshotProperties");
				});
				// The blank path is refused with the AddFolderMissing text, and no credential is
				// stored.
				Assert.Equal(UiText.AddFolderMissing(), shown);
				Assert.Empty(CacheManager.Shortcuts);
				// A blank credential is then put straight into the list, so the following stop
				// saves it and the start must load it without failing.
				CacheManager.Shortcuts.Add(new NetworkConnection(string.Empty, string.Empty, string.Empty));
				home.Stop();
				home.Start();
				Assert.Single(CacheManager.Shortcuts);
				home.Stop(true);
			}
		}

		/// <summary>
		/// A blank name gives the location its default name, its path.
		/// </summary>
		[Theory]
		[InlineData("Photos", "Photos")]
		[InlineData("  ", null)]
		public void LocationIsRenamed(string typed, string shown)
		{
			using (TestHome home = new TestHome())
			{
				home.Tree("share", "docs/");
				home.Start();
				FolderLocation share = home.Share("share");
				InMainWindow(main =>
				{
					TestHome.WhenShown<RenameDialog>(d =>
					{
						TestHome.Field<TextBox>(d, "newVolumeLabelTextBox").Text = typed;
						TestHome.Field<Button>(d, "okButton").PerformClick();
					});
					ClickRow(main, share);
					ClickMenu(main, UiText.MainMenuRename());
					// A null expectation stands for the location path, which is the name shown
					// when the typed name is blank.
					Assert.Equal(shown ?? share.FolderPath, TestHome.Column(main.storageGrid, 2)[0]);
				});
				home.Stop(true);
			}
		}

		/// <summary>
		/// The user edits no text cell of a grid, only check boxes: the schedule's in the dialog.
		/// </summary>
		[Fact]
		public void FolderRulesAreKeptOnCancelAndStoredOnOkAndGridsTakeOnlyCheckBoxEdits()
		{
			using (TestHome home = new TestHome())
			{
				home.Tree("share", "docs/");
				home.Start();
				SnapGroup group = home.Share("share", "docs").SnapGroups[0];
				// Kept so the Cancel pass can check by reference that the retention object itself
				// stays in place.
				SnapRetentionRule before = group.RetentionRule;
				InMainWindow(main =>
				{
					foreach (string button in new[] { "btnCancel", "btnOk" })
					{
						TestHome.WhenShown<EditFolderDialog>(d =>
						{
							SchedulesControl schedules = TestHome.Field<SchedulesControl>(d, "m_pnlSchedules");
							// Add puts a new rule in the schedule grid; its first flag cell in row
							// 0 is then edited.
							schedules.Controls.OfType<Button>().First(b => b.Text == UiText.AddButtonText()).PerformClick();
							SnapshotGridView grid = TestHome.Field<SnapshotGridView>(schedules, "grid");
							// The user's edit of the check box: a read-only cell would open none.
							grid.CurrentCell = grid[grid.FirstFlagColumn, 0];
							// The value is set only when the cell opens an editor, as a user's
							// click on the check box would.
							if (grid.BeginEdit(false))
							{
								grid.CurrentCell.Value = true;
							}
							SnapRetentionPanel retention = TestHome.Field<SnapRetentionPanel>(d, "m_panelSnapRetention");
							// Sets a count retention of 5 in the folder's retention panel.
							TestHome.Field<RadioButton>(retention, "countRadioButton").Checked = true;
							TestHome.Field<NumericUpDown>(retention, "maxCount").Value = 5;
							TestHome.Field<Button>(d, button).PerformClick();
						});
						ClickRow(main, group, "contextMenuSnapshotProperties");
						// After Cancel nothing is stored: there are no rules and the same
						// retention object.
						if (button == "btnCancel")
						{
							Assert.Empty(group.Schedules);
							Assert.Same(before, group.RetentionRule);
						}
					}
					// A second click on the catalogue's selected path cell opens no editor.
					Assert.False(main.storageGrid.BeginEdit(false));
				});
				// After OK one rule is stored, enabled, with a daily recurrence, and the retention
				// is a count rule of 5.
				ScheduleRule rule = Assert.Single(group.Schedules);
				Assert.True(rule.enabled);
				Assert.IsType<DailyRecurrence>(rule.frequency);
				Assert.Equal(5, Assert.IsType<CountSnapRetentionRule>(group.RetentionRule).MaxCount);
				// Recomputing the next due time must give the rule's next run after now, at the
				// rule's start time of day.
				CacheManager.UpdateNextDueTime();
				Assert.Equal(rule.NextRunAfter(DateTime.Now), CacheManager.NextDueTime);
				Assert.Equal(rule.startTime, CacheManager.NextDueTime.TimeOfDay);
				home.Stop(true);
			}
		}

		[Fact]
		public void FolderRulesAreMovedAndRemovedInTheList()
		{
			using (TestHome home = new TestHome())
			{
				home.Tree("share", "docs/");
				home.Start();
				SnapGroup group = home.Share("share", "docs").SnapGroups[0];
				ScheduleRule[] added = null;
				ScheduleRule[] shown = null;
				InMainWindow(main =>
				{
					TestHome.WhenShown<EditFolderDialog>(d =>
					{
						SchedulesControl schedules = TestHome.Field<SchedulesControl>(d, "m_pnlSchedules");
						Func<string, Button> button = text => schedules.Controls.OfType<Button>().First(b => b.Text == text);
						SnapshotGridView grid = TestHome.Field<SnapshotGridView>(schedules, "grid");
						// Three rules are added. Then the third is moved up, the first moved down
						// and the second removed.
						for (int i = 0; i < 3; i++)
						{
							button(UiText.AddButtonText()).PerformClick();
						}
						added = grid.GetAllItems().ToArray();
						grid.SelectItem(added[2]);
						button(UiText.MoveUpButtonText()).PerformClick();
						grid.SelectItem(added[0]);
						button(UiText.MoveDownButtonText()).PerformClick();
						grid.SelectItem(added[1]);
						button(UiText.RemoveButtonText()).PerformClick();
						shown = grid.GetAllItems().ToArray();
						TestHome.Field<Button>(d, "btnOk").PerformClick();
					});
					ClickRow(main, group, "contextMenuSnapshotProperties");
				});
				// Trace: [0,1,2]; moving 2 up gives [0,2,1]; moving 0 down gives [2,0,1]; removing
				// 1 leaves [2,0]. The grid shows that order, and OK must store it the same.
				Assert.Equal(new[] { added[2], added[0] }, shown);
				Assert.Equal(shown, group.Schedules);
				home.Stop(true);
			}
		}

		[Fact]
		public void FolderRulesListAndItsButtonsLieInsideTheDialog()
		{
			using (TestHome home = new TestHome())
			{
				home.Tree("share", "docs/");
				home.Start();
				SnapGroup group = home.Share("share", "docs").SnapGroups[0];
				InMainWindow(main => InFolderDialog(main, group, (d, schedules) =>
				{
					// The schedules panel must lie in the dialog's client area; its bounds become
					// the failure message.
					Assert.True(d.ClientRectangle.Contains(schedules.Bounds), schedules.Bounds.ToString());
					// Mono scales the dialog by its font and rounds each bound: one pixel either way.
					Rectangle inside = Rectangle.Inflate(schedules.ClientRectangle, 1, 1);
					// Each child control must lie in the panel's client area widened by one pixel
					// on every side.
					Assert.All(schedules.Controls.Cast<Control>(), c => Assert.True(inside.Contains(c.Bounds), c.Bounds + " in " + inside));
					d.Close();
				}));
				home.Stop(true);
			}
		}

		/// <summary>
		/// Each change of the panel goes into the selected rule and its row; Cancel keeps the old
		/// rule, OK stores it, and a new start shows it the same.
		/// </summary>
		[Fact]
		public void FolderRuleIsSetInItsPanelKeptOnCancelAndReadBackAfterARestart()
		{
			using (TestHome home = new TestHome())
			{
				home.Tree("share", "docs/");
				home.Start();
				SnapGroup group = home.Share("share", "docs").SnapGroups[0];
				// Starts from one rule at 06:00, serialized so the Cancel pass can check it is
				// unchanged.
				group.Schedules.Add(new ScheduleRule(new TimeSpan(6, 0, 0)));
				string old = group.Schedules[0].Serialize();
				InMainWindow(main =>
				{
					foreach (string button in new[] { "btnCancel", "btnOk" })
					{
						InFolderDialog(main, group, (d, schedules) =>
						{
							SnapshotGridView grid = TestHome.Field<SnapshotGridView>(schedules, "grid");
							// Reads a column of the grid's first row, the row of the rule the
							// panel edits.
							Func<int, string> cell = column => TestHome.Column(grid, column)[0];
							ComboBox frequency = TestHome.Field<ComboBox>(schedules, "frequency");
							CheckedListBox days = TestHome.Field<CheckedListBox>(schedules, "days");
							// Only the time of day counts: 7.5 hours shows as 07:30:00 in the
							// value column.
							TestHome.Field<DateTimePicker>(schedules, "startTime").Value = DateTime.Today.AddHours(7.5);
							Assert.Equal("07:30:00", cell(grid.ValueColumn));
							// Index 1 gives the weekly description. Its days list is indexed by
							// DayOfWeek, so Monday is item 1.
							frequency.SelectedIndex = 1;
							days.SetItemChecked((int)DayOfWeek.Monday, true);
							Assert.Equal(UiText.WeeklyKeyword() + "|Monday", cell(grid.DescriptionColumn) + "|" + cell(grid.DetailColumn));
							// Index 2 gives the monthly description. Its days list is indexed by
							// day number minus one.
							frequency.SelectedIndex = 2;
							foreach (int day in new[] { 5, 9, 20 })
							{
								days.SetItemChecked(day - 1, true);
							}
							// Day 9 is ticked and then unticked, so the detail lists only 5 and
							// 20.
							days.SetItemChecked(9 - 1, false);
							Assert.Equal(UiText.MonthlyKeyword() + "|5,20", cell(grid.DescriptionColumn) + "|" + cell(grid.DetailColumn));
							TestHome.Field<CheckBox>(schedules, "repeat").Checked = true;
							TestHome.Field<DateTimePicker>(schedules, "repeatEvery").Value = DateTime.Today.AddHours(2);
							TestHome.Field<DateTimePicker>(schedules, "repeatUntil").Value = DateTime.Today.AddHours(18);
							// With repeat on, the description gains the hol text, and the value
							// cell's tool tip carries the 2-hour step and the 18:00:00 end between
							// hoj, hok and ezp.
							Assert.Equal(UiText.MonthlyKeyword() + UiText.hol(), cell(grid.DescriptionColumn));
							Assert.Equal(UiText.hoj() + "02:00:00" + UiText.hok() + "18:00:00" + UiText.ezp(), grid[grid.ValueColumn, 0].ToolTipText);
							TestHome.Field<Button>(d, button).PerformClick();
						});
						if (button == "btnCancel")
						{
							// Cancel must leave the serialized rule exactly as before.
							Assert.Equal(old, group.Schedules[0].Serialize());
						}
					}
				});
				home.Stop();
				home.Start();
				// After the restart the dialog reopens on the one loaded folder, and its controls
				// must show every value set before OK.
				InMainWindow(main => InFolderDialog(main, CacheManager.Sources.Single().SnapGroups.Single(), (d, schedules) =>
				{
					Func<string, TimeSpan> time = name => TestHome.Field<DateTimePicker>(schedules, name).Value.TimeOfDay;
					// The checked days join as 5,20, so the monthly days were kept along with the
					// times, frequency and repeat flag.
					Assert.Equal(new object[] { new TimeSpan(7, 30, 0), 2, "5,20", true, new TimeSpan(2, 0, 0), new TimeSpan(18, 0, 0) }, new object[]
					{
						time("startTime"), TestHome.Field<ComboBox>(schedules, "frequency").SelectedIndex, string.Join(",", TestHome.Field<CheckedListBox>(schedules, "days").CheckedItems.Cast<object>()),
						TestHome.Field<CheckBox>(schedules, "repeat").Checked, time("repeatEvery"), time("repeatUntil")
					});
					d.Close();
				}));
				home.Stop(true);
			}
		}

		[Fact]
		public void CopyLinkPutsThePathOfTheNodeOnTheClipboard()
		{
			using (TestHome home = new TestHome())
			{
				home.Tree("share", "docs/");
				home.Start();
				SnapGroup group = home.Share("share", "docs").SnapGroups[0];
				InMainWindow(main =>
				{
					// Cleared first, so text left on the clipboard from before cannot pass the
					// check.
					Clipboard.Clear();
					ClickRow(main, group, "contextMenuSnapshotCopyLink");
					// The clipboard holds the folder's full path.
					Assert.Equal(group.FullPath(), Clipboard.GetText());
				});
				home.Stop(true);
			}
		}
	}
}
