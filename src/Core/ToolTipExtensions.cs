/*
 * Gives a control and every control nested under it the same tooltip text, either supplied or
 * taken from the top control's current tooltip.
 */
using System.Windows.Forms;

namespace Core
{
	internal static class ToolTipExtensions
	{
		internal static void SetToolTipRecursive(this ToolTip toolTip, Control control, string text)
		{
			toolTip.SetToolTip(control, text);
			foreach (Control child in control.Controls)
			{
				ToolTipExtensions.SetToolTipRecursive(toolTip, child, text);
			}
		}

		internal static void SetToolTipRecursive(this ToolTip toolTip, Control control)
		{
			ToolTipExtensions.SetToolTipRecursive(toolTip, control, toolTip.GetToolTip(control));
		}
	}
}
