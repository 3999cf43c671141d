/*
 * Draws a label's text itself on one vertically centred line, cut with an ellipsis at a word break
 * when it is too wide. Only MiddleCenter and MiddleRight add horizontal flags, so every other
 * alignment draws at the left. The base Label text painting is not called.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Core
{
	internal class StatusLabel : Label
	{
		protected override void OnPaint(PaintEventArgs e)
		{
			TextFormatFlags textFormatFlags = TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.WordEllipsis;
			if (this.TextAlign == ContentAlignment.MiddleCenter)
			{
				textFormatFlags |= TextFormatFlags.HorizontalCenter;
			}
			else if (this.TextAlign == ContentAlignment.MiddleRight)
			{
				textFormatFlags |= TextFormatFlags.Right;
			}
			else if (this.TextAlign == ContentAlignment.MiddleLeft)
			{
				textFormatFlags |= TextFormatFlags.Default;
			}
			TextRenderer.DrawText(e.Graphics, this.Text, this.Font, this.ClientRectangle, this.ForeColor, textFormatFlags);
		}
	}
}
