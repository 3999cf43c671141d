using System;
using System.Drawing;
using System.Windows.Forms;

namespace DriveSnap
{
    /// <summary>
    /// What is kept of one view between runs: its type, its document text, whether it was open,
    /// and its window geometry (Geometry). OpenedView is the open view, null once the user closed it.
    /// </summary>
    internal class SessionState
    {
        /// <summary>
        /// Window bounds and state; ApplyTo(view) applies them, RecordFrom(view, visible) records them.
        /// </summary>
        internal class WindowGeometry
        {
            internal Rectangle Bounds = Rectangle.Empty;
            internal FormWindowState WindowState = FormWindowState.Normal;
            internal bool Visible = true;

            internal void ApplyTo(View view)
            {
                if (Bounds != Rectangle.Empty)
                {
                    view.StartPosition = FormStartPosition.Manual;
                    view.Bounds = Bounds;
                }
                view.WindowState = WindowState;
            }

            internal void RecordFrom(View view, bool visible)
            {
                Bounds = view.WindowState == FormWindowState.Normal ? view.Bounds : view.RestoreBounds;
                WindowState = view.WindowState == FormWindowState.Minimized ? FormWindowState.Normal : view.WindowState;
                Visible = visible;
            }
        }

        internal string TypeName;
        internal string Document = string.Empty;
        internal WindowGeometry Geometry = new WindowGeometry();
        internal View OpenedView;
        /// <summary>
        /// Read from the settings file: the view was still open when the program ended.
        /// </summary>
        internal bool WasOpen;
    }
}
