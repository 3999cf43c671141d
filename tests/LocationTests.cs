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
	public class LocationTests
	{
		/// <summary>
		/// A private control or menu item of a form, by its field name.
		/// </summary>
		private static T Field<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
		}

		private static void ClickMenu(MainForm main, string text)
		{
			main.MainMenuStrip.Items.Cast<ToolStripMenuItem>().SelectMany(m => m.DropDownItems.Cast<ToolStripItem>()).First(i => i.Text == text).PerformClick();
		}

		/// <summary>
		/// Selects the grid row of a location, folder or snapshot, then clicks an item of the grid's context menu.
		/// </summary>
		private static void ClickRow(MainForm main, object node, string menuItem = null)
		{
			main.storageGrid.CheckAllRows(true);
			int row = Enumerable.Range(0, main.storageGrid.RowCount).First(i =>
			{
				main.storageGrid.CurrentCell = main.storageGrid[2, i];
				return main.storageGrid.GetCurrentNode().GetNode() == node;
			});
			if (menuItem != null)
			{
				Field<ToolStripMenuItem>(main.storageGrid, menuItem).PerformClick();
			}
		}

		/// <summary>
		/// Clicks OK of a shown dialog, answers the message box it may show and closes it if it stayed
		/// open; returns the message, or null.
		/// </summary>
		private static string Submit(Form dialog, string okButton)
		{
			string message = null;
			TestHome.AnswerMessageBox(DialogResult.OK, text => message = text);
			Field<Button>(dialog, okButton).PerformClick();
			if (dialog.DialogResult == DialogResult.None)
			{
				dialog.DialogResult = DialogResult.Cancel;
			}
			return message;
		}

		private static void WaitForSnapshot(SnapGroup group)
		{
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
				string share = TestHome.Unc(home.Root);
				using (MainForm main = new MainForm())
				{
					main.Show();
					TestHome.WhenShown<AddNetworkShareDialog>(d =>
					{
						Field<TextBox>(d, "txbParentFolder").Text = share + @"\docs";
						Field<TextBox>(d, "txbHiddenName").Text = "Office";
						Assert.Null(Submit(d, "btnOk"));
					});
					ClickMenu(main, UiText.MainMenuAddShare());
					FolderLocation location = Assert.IsType<FolderLocation>(Assert.Single(CacheManager.Sources));
					Assert.Equal(share, location.FolderPath);
					Assert.Equal("Office", location.DisplayName());
					SnapGroup group = Assert.Single(location.SnapGroups);
					Assert.Equal("docs", group.BasePath);
					WaitForSnapshot(group);
					Assert.Equal(5, Assert.Single(group.Snapshots).Stats.TotalLength);
				}
				home.Stop();
			}
		}
	}
}
