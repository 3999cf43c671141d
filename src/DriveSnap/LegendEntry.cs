using System;
using System.Drawing;
using System.Globalization;

namespace DriveSnap
{
    /// <summary>
    /// One colour of the legend: its current colour, the default it resets to, and the label and
    /// tooltip shown on its swatch.
    /// </summary>
    internal class LegendEntry
    {
        internal Color color;
        internal Color defaultColor;
        internal string text;
        internal string toolTipText;

        internal LegendEntry(Color defaultColor, string text, string toolTipText)
        {
            this.color = this.defaultColor = defaultColor;
            this.text = text;
            this.toolTipText = toolTipText;
        }

        /// <summary>
        /// The colour as its ARGB value in decimal, the form kept in the settings text.
        /// </summary>
        internal string ToConfigString()
        {
            return color.ToArgb().ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads a colour written by ToConfigString; text that is not a number keeps the current
        /// colour.
        /// </summary>
        internal void FromConfigString(string value)
        {
            int argb;
            if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out argb))
            {
                color = Color.FromArgb(argb);
            }
        }
    }
}
