using System;
using System.Windows.Forms;

namespace DriveSnap
{
    internal class SpareColumn : DataGridViewColumn
    {
    }
}
