using System;
using System.Windows.Forms;

namespace DriveSnap
{
    internal class SnapshotControl : UserControl
    {
    }
}
