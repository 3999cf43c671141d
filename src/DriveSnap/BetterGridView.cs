using System;
using System.Windows.Forms;

namespace DriveSnap
{
    public class BetterGridView : DataGridView
    {
        public class CellEventArgs : EventArgs
        {
        }
    }
}
