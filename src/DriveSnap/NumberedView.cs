using System;

namespace DriveSnap
{
    /// <summary>
    /// Base of the compare and duplicate views.
    /// </summary>
    public class NumberedView : View
    {
        internal object Document => this.Parameters;

        /// <summary>
        /// Applies the program settings to the view, after load and when they change.
        /// </summary>
        internal void ApplyViewSettings()
        {
            this.UpdateToolTipState();
        }

        internal void OutputMessageModalDialog(string text)
        {
            this.ShowError(text);
        }

        internal void ReportError(string text)
        {
            this.OutputMessageModalDialog(text);
        }
    }
}
