/*
 * A combo box whose drop-down list widens to fit its longest item text.
 */
using System;
using System.Windows.Forms;

namespace DriveSnap {
	public class AutoResizeComboBox : ComboBox {
		public AutoResizeComboBox() {
			IntegralHeight = false;
		}

		protected override void OnDropDown(EventArgs e) {
			DropDownWidth = ComputeDropDownWidth();

			base.OnDropDown(e);
		}

		/// <summary>
		/// Example: control width 120, widest item 150 px, more items than MaxDropDownItems and a
		/// 17 px scroll bar give 167.
		/// </summary>
		int ComputeDropDownWidth() {
			// Choose wider between the longer item and the current size of the control.
			int scrollBarSize = Items.Count > MaxDropDownItems ? SystemInformation.VerticalScrollBarWidth : 0;
			int maxSize = Width;
			foreach (Object item in Items) {
				int size = TextRenderer.MeasureText(GetItemText(item), Font).Width + scrollBarSize;
				if (size > maxSize) {
					maxSize = size;
				}
			}

			return maxSize;
		}
	}
}
