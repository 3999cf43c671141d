using System;
using System.Windows.Forms;

namespace DriveSnap
{
    internal class NavSplitContainer : SplitContainer
    {
        /// <summary>
        /// Keeps the splitter out of the tab order, so tabbing moves between the navigation bar's
        /// controls instead of stopping on the splitter.
        /// </summary>
        internal void DisableTabStop()
        {
            TabStop = false;
        }
    }
}
