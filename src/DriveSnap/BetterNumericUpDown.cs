/*
 * A right-aligned numeric box that corrects its text on leaving.
 */
using System;
using System.Windows.Forms;

namespace DriveSnap {
	public class BetterNumericUpDown : NumericUpDown {
		public BetterNumericUpDown() {
			TextAlign = HorizontalAlignment.Right;
		}
		protected override void OnLeave(EventArgs e) {
			int val = 0;
			// Bad text resets the value to Minimum; setting Maximum first makes this a change even
			// when Value already equals Minimum.
			if (string.IsNullOrEmpty(Text) || !int.TryParse(Text, out val)) {
				Text = string.Empty;
				Value = Maximum;
				Value = Minimum;
			}
			else if (val > Maximum)
				Value = Maximum;

			base.OnLeave(e);
		}
	}
}
