/*
 * A TextBox that paints grey cue text over itself after its normal paint, when it is unfocused,
 * empty and has cue text set. Setting CueText invalidates the box so the cue appears or changes at
 * once.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DriveSnap
{
	public class CueTextBox : TextBox
	{
		private const int WM_PAINT = 0x000F;

		private string cueText;

		public string CueText
		{
			get
			{
				return this.cueText;
			}
			set
			{
				this.cueText = value;
				this.Invalidate();
			}
		}

		protected override void WndProc(ref Message m)
		{
			base.WndProc(ref m);
			if (m.Msg == WM_PAINT && !this.Focused && string.IsNullOrEmpty(this.Text) && !string.IsNullOrEmpty(this.CueText))
			{
				using (Graphics graphics = base.CreateGraphics())
				{
					Rectangle bounds = new Rectangle(this.ClientRectangle.X, this.ClientRectangle.Y - 1, this.ClientRectangle.Width - 2, this.ClientRectangle.Height - 2);
					// A disabled box gets the system control colour behind the cue instead of its
					// own BackColor.
					Color color = this.Enabled ? this.BackColor : SystemColors.Control;
					TextRenderer.DrawText(graphics, this.CueText, this.Font, bounds, SystemColors.GrayText, color, TextFormatFlags.VerticalCenter);
				}
			}
		}
	}
}
