using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using App.Archiving;
using DriveSnap;
using DriveSnap.Providers;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DriveSnap.Tests
{
	/// <summary>
	/// A data folder of its own for each test, and the program's start behind the licence check:
	/// what a new process would have, then CacheManager.Initialize.
	/// </summary>
	internal sealed class TestHome : IDisposable
	{
		internal readonly string Root;

		internal TestHome()
		{
			Root = Path.Combine(Path.GetTempPath(), "ds-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Root);
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "data"));
		}

		internal void Start()
		{
			CacheManager.Sources.Clear();
			CacheManager.Shortcuts.Clear();
			CacheManager.Settings = null;
			CacheManager.ShuttingDown = false;
			Core.PreferenceStore.Deserialize(string.Empty);
			CacheManager.Initialize();
			// The splash fades out on a UI thread of its own. Two UI threads on one X display take
			// each other's events under Mono, so the test goes on once the splash has ended.
			System.Threading.Thread splash = (System.Threading.Thread)typeof(SplashScreen).GetField("ssThread", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
			SplashScreen.CloseSplash();
			splash?.Join(10000);
		}

		internal void Stop(bool skipSave = false)
		{
			CacheManager.Shutdown(skipSave);
		}

		/// <summary>
		/// Makes files under Root: "a/b.txt:5" is a file of 5 bytes, "a/c/" a folder.
		/// </summary>
		internal string Tree(string folder, params string[] entries)
		{
			string top = Path.Combine(Root, folder);
			Directory.CreateDirectory(top);
			foreach (string entry in entries)
			{
				string[] parts = entry.Split(':');
				string path = Path.Combine(top, parts[0]);
				if (parts[0].EndsWith("/"))
				{
					Directory.CreateDirectory(path);
					continue;
				}
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				File.WriteAllBytes(path, new byte[parts.Length > 1 ? int.Parse(parts[1]) : 1]);
			}
			return top;
		}

		/// <summary>
		/// The share name of a local folder: under MONO_IOMAP, \\tmp\x is the folder /tmp/x.
		/// </summary>
		internal static string Unc(string folder)
		{
			return "\\" + folder.Replace('/', '\\');
		}

		/// <summary>
		/// A network-share location on a folder under Root, with a folder group per subfolder.
		/// </summary>
		internal FolderLocation Share(string folder, params string[] groups)
		{
			FolderLocation share = new FolderLocation { FolderPath = Unc(Path.Combine(Root, folder)), Name = folder };
			CacheManager.Sources.Add(share);
			foreach (string group in groups)
			{
				share.AddSnapGroup(group, false);
			}
			return share;
		}

		/// <summary>
		/// Queues a snapshot of the group, as the program does, and waits for it.
		/// </summary>
		internal static Snapshot Snap(SnapGroup group)
		{
			int before = group.Snapshots.Count;
			Core.ScheduleService.Enqueue(group);
			for (int i = 0; i < 600 && group.IsRunning; i++)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(50);
			}
			Assert.False(group.IsRunning);
			return group.Snapshots.Count > before ? group.Snapshots.Last() : null;
		}

		/// <summary>
		/// Runs act on the first shown form that match accepts, once it is there: for the modal
		/// dialogs and message boxes that the next step opens.
		/// </summary>
		internal static void WhenShown(Func<Form, bool> match, Action<Form> act)
		{
			Timer timer = new Timer { Interval = 100 };
			timer.Tick += (s, e) =>
			{
				Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && match(f));
				if (form != null)
				{
					timer.Dispose();
					act(form);
				}
			};
			timer.Start();
		}

		internal static void WhenShown<T>(Action<T> act) where T : Form
		{
			WhenShown(f => f is T, f => act((T)f));
		}

		/// <summary>
		/// Answers the next message box, and returns its text through the result.
		/// </summary>
		internal static void AnswerMessageBox(DialogResult answer, Action<string> text = null)
		{
			WhenShown(f => f.GetType().Name == "MessageBoxForm", f =>
			{
				text?.Invoke(string.Join(" ", f.Controls.Cast<Control>().Select(c => c.Text)) + f.Text);
				f.DialogResult = answer;
			});
		}

		/// <summary>
		/// Shows a main window, runs act in it and closes it as the user does.
		/// </summary>
		internal static void InMainWindow(Action<MainForm> act)
		{
			MainForm main = new MainForm();
			try
			{
				main.Show();
				act(main);
			}
			finally
			{
				main.Close();
				main.Dispose();
			}
		}

		/// <summary>
		/// A private field of a control, looked up on its type and the types it derives from.
		/// </summary>
		internal static T Field<T>(object owner, string name)
		{
			for (Type type = owner.GetType(); ; type = type.BaseType)
			{
				System.Reflection.FieldInfo info = type.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
				if (info != null)
				{
					return (T)info.GetValue(owner);
				}
			}
		}

		/// <summary>
		/// The texts of one column of a grid, row by row.
		/// </summary>
		internal static string[] Column(DataGridView grid, int column)
		{
			return Enumerable.Range(0, grid.RowCount).Select(row => Convert.ToString(grid[column, row].FormattedValue)).ToArray();
		}

		/// <summary>
		/// Double-clicks a cell as the mouse does: the pointer on it, two clicks there, then the
		/// grid's double click, which finds the cell under the pointer.
		/// </summary>
		internal static void DoubleClick(DataGridView grid, int column, int row)
		{
			System.Drawing.Rectangle cell = grid.GetCellDisplayRectangle(column, row, false);
			Cursor.Position = grid.PointToScreen(new System.Drawing.Point(cell.X + 5, cell.Y + 5));
			foreach (int clicks in new[] { 1, 2 })
			{
				MouseEventArgs mouse = new MouseEventArgs(MouseButtons.Left, clicks, cell.X + 5, cell.Y + 5, 0);
				typeof(DataGridView).GetMethod("OnMouseDown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(grid, new object[] { mouse });
				typeof(DataGridView).GetMethod("OnMouseUp", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(grid, new object[] { mouse });
			}
			typeof(DataGridView).GetMethod("OnDoubleClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(grid, new object[] { EventArgs.Empty });
			Application.DoEvents();
		}

		public void Dispose()
		{
			// The splash fades out on a thread of its own, which changes OpenForms meanwhile.
			List<Form> forms = null;
			while (forms == null)
			{
				try
				{
					forms = Application.OpenForms.Cast<Form>().Where(f => !f.InvokeRequired).ToList();
				}
				catch (InvalidOperationException)
				{
				}
			}
			forms.ForEach(f => f.Dispose());
			try
			{
				Directory.Delete(Root, true);
			}
			catch (IOException)
			{
			}
		}
	}
}
