using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using a;
using App.Archiving;
using Core;
using DriveSnap.Providers;
using Xunit;

namespace DriveSnap.Tests
{
	/// <summary>
	/// The expression search (View, Search in the main window) over two snapshots of docs: the
	/// first has a/x.txt (3 B), b/y.bin (10 B) and big.dat (5000 B), the second also a/x2.txt.
	/// The language's keywords are the string stand-ins' own names: fgr is "=", fln "contains",
	/// fhp / fhq / fhr "and" / "or" / "not".
	/// </summary>
	public class SearchTests : IDisposable
	{
		private readonly TestHome home = new TestHome();
		private readonly MainForm main;
		private readonly SearchHost host;

		public SearchTests()
		{
			home.Tree("host/share", "docs/a/x.txt:3", "docs/b/y.bin:10", "docs/big.dat:5000");
			home.Start();
			SnapGroup docs = home.Share("host/share", "docs").SnapGroups[0];
			Assert.NotNull(TestHome.Snap(docs));
			System.Threading.Thread.Sleep(1100);
			home.Tree("host/share", "docs/a/x2.txt:4");
			Assert.NotNull(TestHome.Snap(docs));
			main = new MainForm();
			main.Show();
			ToolStripMenuItem view = (ToolStripMenuItem)main.MainMenuStrip.Items[1];
			view.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == UiText.MainMenuSearch()).PerformClick();
			host = Assert.Single(Application.OpenForms.OfType<SearchHost>());
			Application.DoEvents();
		}

		/// <summary>
		/// Closing (not only disposing) the main window takes its handlers off the static events.
		/// </summary>
		public void Dispose()
		{
			main.Close();
			home.Stop(true);
			home.Dispose();
			CacheManager.SearchHistories[(int)SnapSearchType.Normal].Clear();
		}

		private Control Input(string text)
		{
			return host.Controls.OfType<FlowLayoutPanel>().Single().Controls.Cast<Control>().Single(c => c.Text == text);
		}

		/// <summary>
		/// Types the expression, sets "latest only", presses start and waits for the end of the run;
		/// returns the job, and the text of the message box the run showed, if any (it is answered).
		/// </summary>
		private ScanJob Run(string expression, bool latestOnly, out string message)
		{
			string shown = null;
			Timer answer = new Timer { Interval = 100 };
			answer.Tick += (s, e) =>
			{
				Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.GetType().Name == "MessageBoxForm");
				if (box != null)
				{
					shown = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
					box.DialogResult = DialogResult.OK;
				}
			};
			answer.Start();
			host.Controls.OfType<TextBox>().Single().Text = expression;
			((CheckBox)Input(UiText.ExpressionLatestOnly())).Checked = latestOnly;
			Button start = (Button)Input(UiText.ExpressionStart());
			start.PerformClick();
			for (int i = 0; i < 200 && (!start.Enabled || i < 5); i++)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(50);
			}
			answer.Dispose();
			message = shown;
			Assert.True(start.Enabled);
			return (ScanJob)typeof(SearchHost).GetField("job", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(host);
		}

		/// <summary>
		/// The file names in the result grid (its sixth column), sorted.
		/// </summary>
		private string[] Found()
		{
			return TestHome.Column(host.Controls.OfType<FileExpressionSearchGridView>().Single(), 5).OrderBy(n => n).ToArray();
		}

		[Theory]
		[InlineData("[$filename fln \"x\"]", false, "x.txt x.txt x2.txt")]
		[InlineData("[$filesize FormulaGreater 100]", false, "big.dat big.dat")]
		[InlineData("[$filesize FormulaGreater $kb.1]", false, "big.dat big.dat")]
		[InlineData("[$filelastwritetime FormulaGreater $now - $days.3]", true, "big.dat x.txt x2.txt y.bin")]
		[InlineData("([$fileextension fgr \".bin\"] fhq [$filename fln \"big\"]) fhp fhr [$filefolder fgr \"\"]", false, "y.bin y.bin")]
		[InlineData("[$filename fln \"x\"]", true, "x.txt x2.txt")]
		public void ExpressionFindsItsFilesInTheSnapshots(string expression, bool latestOnly, string expected)
		{
			Run(expression, latestOnly, out string message);
			Assert.Null(message);
			Assert.Equal(expected.Split(' '), Found());
			Assert.Contains(expression, CacheManager.SearchHistories[(int)SnapSearchType.Normal].Cast<string>());
		}

		[Fact]
		public void MatchLimitStopsTheSearch()
		{
			CacheManager.Settings.MaxSearchResults = 2;
			ScanJob job = Run("[$filename fln \".\"]", false, out string message);
			Assert.Null(message);
			Assert.Equal(2, Found().Length);
			Assert.True(job.Progress < 7);
		}

		[Theory]
		[InlineData("", "fjs")]
		[InlineData("[$nosuch fln \"x\"]", "hevhfz$nosuchfqt")]
		[InlineData("[$nosuch FormulaGreater 1]", "hevhfz$nosuchfqt")]
		[InlineData("[$filename fln \"x\"", "hevfib")]
		public void BadExpressionIsRefusedBeforeAnyFileIsRead(string expression, string message)
		{
			ScanJob job = Run(expression, false, out string shown);
			Assert.Contains(message, shown);
			Assert.Equal(0, job.Progress);
			Assert.Empty(Found());
		}

		/// <summary>
		/// A double-clicked result shows its file's folder (xdg-open on this platform, here a script
		/// first on PATH that records its argument); a file deleted after the snapshot opens nothing.
		/// </summary>
		[Fact]
		public void ADoubleClickedResultShowsItsFolder()
		{
			string opened = System.IO.Path.Combine(home.Root, "opened.txt");
			string bin = home.Tree("bin", "xdg-open");
			System.IO.File.WriteAllText(System.IO.Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" >> " + opened + "\n");
			System.Diagnostics.Process.Start("chmod", "+x " + System.IO.Path.Combine(bin, "xdg-open")).WaitForExit();
			string path = Environment.GetEnvironmentVariable("PATH");
			Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
			try
			{
				Run("[$filesize FormulaGreater 2]", true, out _);
				FileExpressionSearchGridView grid = host.Controls.OfType<FileExpressionSearchGridView>().Single();
				string docs = System.IO.Path.Combine(home.Root, "host/share/docs");
				System.IO.File.Delete(System.IO.Path.Combine(docs, "big.dat"));
				foreach (string name in new[] { "x.txt", "y.bin", "big.dat" })
				{
					TestHome.DoubleClick(grid, 5, Array.IndexOf(TestHome.Column(grid, 5), name));
				}
				System.Threading.Thread.Sleep(1000);
				Assert.Equal(new[] { System.IO.Path.Combine(docs, "a"), System.IO.Path.Combine(docs, "b") }, System.IO.File.ReadAllLines(opened).OrderBy(l => l));
			}
			finally
			{
				Environment.SetEnvironmentVariable("PATH", path);
			}
		}

		/// <summary>
		/// The help window's system menu has the "toggle search" item; WM_SYSCOMMAND with its id
		/// shows or hides the search bar, and the next one undoes it.
		/// </summary>
		[Fact]
		public void HelpOpensFromTheSearchViewAndTogglesItsSearch()
		{
			((Button)Input(UiText.ExpressionHelp())).PerformClick();
			Application.DoEvents();
			SearchHelpView help = Assert.Single(Application.OpenForms.OfType<SearchHelpView>());
			Control bar = help.Controls[UiText.SearchPanelName()];
			int id = NativeSystemMenu.Menus[help.Handle].Single(i => i.Value == UiText.DDKToggleSearch()).Key;
			MethodInfo wndProc = typeof(SearchHelpView).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance);
			bool shown = bar.Visible;
			wndProc.Invoke(help, new object[] { Message.Create(help.Handle, 0x112, (IntPtr)id, IntPtr.Zero) });
			Assert.Equal(!shown, bar.Visible);
			wndProc.Invoke(help, new object[] { Message.Create(help.Handle, 0x112, (IntPtr)id, IntPtr.Zero) });
			Assert.Equal(shown, bar.Visible);
			NativeSystemMenu.Menus.Remove(help.Handle);
		}
	}
}
