/*
 * Dims a form to 0.8 opacity and shows the wait cursor while work runs, then restores the cursor
 * and opacity it saved. The constructor that takes a form starts the busy state at once. End and
 * its alias Stop undo it only if Begin ran with a form, and both swallow any exception.
 */
using Core;
using System;
using System.Windows.Forms;
using DriveSnap;

namespace Core
{
	internal class BusyScope
	{
		private Form form;

		private bool active;

		private Cursor savedCursor = Cursors.Default;

		private double savedOpacity = 1.0;

		internal BusyScope()
		{
		}

		internal BusyScope(Form form)
		{
			this.form = form;
			this.Begin();
		}

		internal void Begin()
		{
			try
			{
				if (this.form != null)
				{
					this.active = true;
					this.savedCursor = this.form.Cursor;
					this.form.Cursor = Cursors.WaitCursor;
					this.savedOpacity = this.form.Opacity;
					this.form.Opacity = 0.8;
					// Repaints the form and its children now, so the dimmed look shows before the
					// caller's work blocks the thread.
					this.form.Invalidate(true);
					this.form.Update();
				}
			}
			catch (Exception)
			{
			}
		}

		internal void Stop() => End();

		internal void End()
		{
			try
			{
				if (this.active && this.form != null)
				{
					this.form.Cursor = this.savedCursor;
					this.form.Opacity = this.savedOpacity;
					this.active = false;
				}
			}
			catch (Exception)
			{
			}
		}
	}
}
