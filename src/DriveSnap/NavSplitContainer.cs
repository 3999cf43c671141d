using System;
using System.Windows.Forms;

namespace DriveSnap
{
    internal class NavSplitContainer : SplitContainer
    {
    }
}
