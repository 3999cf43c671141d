using System;
using System.Drawing;
using System.Windows.Forms;

namespace DriveSnap
{
    /// <summary>
    /// A dialog that may only grow in width: once laid out, its height is fixed at the height it
    /// opens with, whatever the designer limits were scaled to.
    /// </summary>
    public class LimitSizingForm : Form
    {
        protected override void OnLoad(EventArgs e)
        {
            MaximumSize = new Size(MaximumSize.Width, Height);
            MinimumSize = new Size(MinimumSize.Width, Height);
            base.OnLoad(e);
        }
    }
}
