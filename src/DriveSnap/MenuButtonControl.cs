using System;
using System.Windows.Forms;

namespace DriveSnap
{
    internal class MenuButtonControl : UserControl
    {
        internal enum MenuButtonStyle { All, DropDown }
    }
}
