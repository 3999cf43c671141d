/*
 * Drives the export dialog through its own controls and checks the result. One test ticks rows in
 * the selection grid, runs an export opened from the main window's first menu and reads the
 * archive back. The other checks that a failing path or a stop leaves no archive file. Tick calls
 * the grid's non-public cell-click handler by reflection, so a tick takes the same path as a mouse
 * click. Export starts the job and pumps the message loop until the start button is enabled again,
 * which is how the tests know the job has ended.
 */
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
	public class ExportTests
	{
		/// <summary>
		/// Clicks the tick box of the row, as the user does.
		/// </summary>
		private static void Tick(SelectFileStorageGridView grid, int row)
		{
			// The handler is called rather than the cell value set, so the grid runs its own
			// ticking logic for the row.
			typeof(SelectFileStorageGridView).GetMethod("OnCellContentClick", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(grid, new object[] { new DataGridViewCellEventArgs(0, row) });
		}

		/// <summary>
		/// Starts the export to path and waits until the job has finished; returns its messages.
		/// </summary>
		private static string Export(ExportDialog dialog, string path, bool stop = false)
		{
			dialog.pathBox.Text = path;
			dialog.startButton.PerformClick();
			if (stop)
			{
				dialog.stopButton.PerformClick();
			}
			// The start button stays disabled while the job runs. 600 rounds of 20 ms give it
			// about 12 seconds, after which the messages are read whatever their state.
			for (int i = 0; i < 600 && !dialog.startButton.Enabled; i++)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(20);
			}
			// One more pump handles updates still queued when the button became enabled, before
			// the text is read.
			Application.DoEvents();
			return dialog.messages.Text;
		}

		[Fact]
		public void TickedFolderAndSnapshotsAreExportedToAnArchiveThatReadsBack()
		{
			using (TestHome home = new TestHome())
			{
				home.Tree("hostA/share", "a1/x.txt:5", "a2/y.txt:3");
				home.Tree("hostB/share", "b1/z.txt:4");
				home.Start();
				FolderLocation shareA = home.Share("hostA/share", "a1", "a2");
				FolderLocation shareB = home.Share("hostB/share", "b1");
				// Three snapshots of folder a1. a1[1] is ticked on its own below, and only a1[0]
				// and a1[2] are expected in the archive.
				Snapshot[] a1 = Enumerable.Range(0, 3).Select(i => TestHome.Snap(shareA.SnapGroups[0])).ToArray();
				TestHome.Snap(shareA.SnapGroups[1]);
				TestHome.Snap(shareB.SnapGroups[0]);
				string path = Path.Combine(home.Root, "x.arc");
				using (MainForm main = new MainForm())
				{
					main.Show();
					string messages = null;
					// The steps are handed over before the menu click that opens the dialog.
					// Closing in finally lets that click return even if a step throws.
					TestHome.WhenShown<ExportDialog>(dialog =>
					{
						try
						{
							// These four clicks, in this order, must leave only folder a1 of
							// shareA selected, without snapshot a1[1]; the checks on the extracted
							// archive expect exactly that.
							Tick(dialog.grid, dialog.grid.ShowVolume(shareA));
							Tick(dialog.grid, dialog.grid.ShowVolume(shareB));
							Tick(dialog.grid, dialog.grid.ShowFolder(shareA.SnapGroups[0]));
							Tick(dialog.grid, dialog.grid.ShowSnapshot(a1[1]));
							messages = Export(dialog, path);
						}
						finally
						{
							dialog.Close();
						}
					});
					((ToolStripMenuItem)main.MainMenuStrip.Items[0]).DropDownItems.Cast<ToolStripItem>().First(item => item.Text == UiText.MainMenuExport()).PerformClick();
					main.Close();
					Assert.StartsWith(UiText.hep(), messages);
				}

				ArchiveFile archive = new ArchiveFile(path, ArchiveFile.ArchiveMode.Read);
				string extracted = Path.Combine(home.Root, "out");
				archive.ExtractAll(extracted);
				archive.Close();
				string record = File.ReadAllText(Path.Combine(extracted, UiText.fds()));
				Assert.StartsWith(UiText.fvi(), record);
				// The record is the fvi text followed by a serialized location, which is parsed
				// back to compare the path, folders and snapshot timestamps.
				FolderLocation exported = new FolderLocation(record.Substring(UiText.fvi().Length));
				Assert.Equal(shareA.FolderPath, exported.FolderPath);
				Assert.Equal(new[] { "a1" }, exported.SnapGroups.Select(g => g.BasePath));
				Assert.Equal(new[] { a1[0].Timestamp, a1[2].Timestamp }, exported.SnapGroups[0].Snapshots.Select(s => s.Timestamp));
				string[] files = Directory.GetFiles(extracted, "*", SearchOption.AllDirectories);
				// Three files: the record and the two snapshot files.
				Assert.Equal(3, files.Length);
				foreach (Snapshot snapshot in new[] { a1[0], a1[2] })
				{
					// Each snapshot sits in the archive under its path relative to the data
					// folder; the + 1 skips the separator after the folder name.
					string copy = Path.Combine(extracted, snapshot.FilePath().Substring(CacheManager.DataFolder.Length + 1));
					Assert.Equal(File.ReadAllBytes(snapshot.FilePath()), File.ReadAllBytes(copy));
				}
				home.Stop(true);
			}
		}

		/// <summary>
		/// A failed or stopped export ends with the job's message and leaves no archive.
		/// </summary>
		[Theory]
		[InlineData("missing/x.arc", false)]
		[InlineData("x.arc", true)]
		public void FailedOrStoppedExportLeavesNoArchive(string name, bool stop)
		{
			using (TestHome home = new TestHome())
			{
				home.Tree("host/share", "docs/a.txt:5");
				home.Start();
				FolderLocation share = home.Share("host/share", "docs");
				TestHome.Snap(share.SnapGroups[0]);
				TestHome.Snap(share.SnapGroups[0]);
				string path = Path.Combine(home.Root, name);
				using (ExportDialog dialog = new ExportDialog())
				{
					dialog.Show();
					// A stop expects the her text. A path in a missing folder expects a message
					// built from hes, the path and gzd. In both cases no file may be left at path.
					Assert.StartsWith(stop ? UiText.her() : UiText.hes() + path + UiText.gzd(), Export(dialog, path, stop));
				}
				Assert.False(File.Exists(path));
				home.Stop(true);
			}
		}
	}
}
