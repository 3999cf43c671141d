using System;
using System.Windows.Forms;

namespace DriveSnap
{
    internal class NamedColorDialog : Form
    {
    }
}
