using System;
using System.Drawing;
using System.Windows.Forms;

namespace Core
{
	internal static class ComboBoxExtensions
	{
		private const int MaxDropDownWidth = 500;

		internal static void SelectFirstIfNone(this ComboBox comboBox)
		{
			if (comboBox.Items.Count > 0 && comboBox.SelectedItem == null)
			{
				comboBox.SelectedIndex = 0;
			}
		}

		internal static void SelectWhere(this ComboBox comboBox, Func<object, bool> predicate)
		{
			foreach (object obj in comboBox.Items)
			{
				if (predicate(obj))
				{
					comboBox.SelectedItem = obj;
					break;
				}
			}
		}

		internal static void FitDropDownWidth(this ComboBox comboBox)
		{
			// Only ever widens from the current DropDownWidth, and caps measured widths at
			// MaxDropDownWidth.
			int widest = 0;
			using (Graphics graphics = comboBox.CreateGraphics())
			{
				foreach (object obj in comboBox.Items)
				{
					int width = (int)graphics.MeasureString(obj.ToString(), comboBox.Font).Width;
					if (widest < width)
					{
						widest = ((width < MaxDropDownWidth) ? width : MaxDropDownWidth);
					}
				}
			}
			// Rows visible without scrolling. DropDownHeight 106 and ItemHeight 15 give 7, so more
			// than 7 items scroll and get room for the scrollbar. The widest text with that room
			// is compared with the current width, so a repeated call gives the same width.
			int visibleRows = comboBox.DropDownHeight / comboBox.ItemHeight;
			comboBox.DropDownWidth = Math.Max(comboBox.DropDownWidth, widest + ((comboBox.Items.Count > visibleRows) ? SystemInformation.VerticalScrollBarWidth : 0));
		}
	}
}
