/*
 * Turns a control's painting off and on by sending the Win32 WM_SETREDRAW message to its window
 * handle. Resuming also refreshes the control, because nothing was painted while drawing was off.
 * SetRedraw picks one of the two by its flag.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Core
{
	internal static class ControlRedraw
	{
		private const int WM_SETREDRAW = 11;

		[DllImport("user32.dll", EntryPoint = "SendMessage")]
		private static extern IntPtr SendMessage(IntPtr hWnd, int msg, bool wParam, int lParam);

		internal static void SuspendRedraw(Control control)
		{
			ControlRedraw.SendMessage(control.Handle, WM_SETREDRAW, false, 0);
		}

		internal static void ResumeRedraw(Control control)
		{
			ControlRedraw.SendMessage(control.Handle, WM_SETREDRAW, true, 0);
			control.Refresh();
		}

		internal static void SetRedraw(Control control, bool enabled)
		{
			if (enabled)
			{
				ControlRedraw.ResumeRedraw(control);
				return;
			}
			ControlRedraw.SuspendRedraw(control);
		}
	}
}
