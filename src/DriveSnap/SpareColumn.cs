using System;
using System.Windows.Forms;

namespace DriveSnap
{
    /// <summary>
    /// A plain text column that callers configure entirely through its properties.
    /// </summary>
    internal class SpareColumn : DataGridViewColumn
    {
        internal SpareColumn() : base(new DataGridViewTextBoxCell())
        {
        }
    }
}
