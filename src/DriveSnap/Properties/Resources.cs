using System;
using a;

namespace DriveSnap.Properties
{
    /// <summary>
    /// Column titles and the legend help text; there is no .resx, so they come from UiText.
    /// </summary>
    internal static class Resources
    {
        internal static string columnSize => UiText.ColumnSize();
        internal static string columnModified => UiText.ColumnModified();
        internal static string columnCreated => UiText.ColumnCreated();
        internal static string columnAccessed => UiText.ColumnAccessed();
        internal static string columnAttributes => UiText.ColumnAttributes();
        internal static string HelpToolTip => UiText.HelpToolTip();
    }
}
