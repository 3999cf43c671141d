using System;
using System.Windows.Forms;

namespace DriveSnap
{
	internal class OptionsDialog : LimitSizingForm
	{
	}
}
