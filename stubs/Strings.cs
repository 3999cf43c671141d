// Stand-in for the program's other hidden string tables: each member returns its own name,
// except those commented, whose value the file system or a stored format needs.
namespace DriveSnap
{
    internal static class Strings
    {
        internal static class PCD_Backup_Dialog
        {
            public const string SortableSnapDateNumerics = "SortableSnapDateNumerics";
        }
        internal static class PCD_Generic
        {
            public const string Blank = " "; // separator of the splash record's numbers (read back with Split())
            public const string Comma = "Comma";
            public const string Quant_Days_Label = "Quant_Days_Label";
            public const string Quant_Hrs_Label = "Quant_Hrs_Label";
            public const string Quant_Min_Label = "Quant_Min_Label";
            public const string Quant_Sec_Label = "Quant_Sec_Label";
            public const string Seconds = "Seconds";
            public const string TimeFormatSeconds = "TimeFormatSeconds";
            public const string TimeFormatWithHours = @"hh\:mm\:ss"; // TimeSpan format (a name is no valid one)
            public const string TimeLongTrailer = @"\.fff"; // TimeSpan format
            public const string TimeLongWithDays = @"d\.hh\:mm\:ss"; // TimeSpan format (a name is no valid one)
            public const string TimeLongWithHours = @"h\:mm\:ss"; // TimeSpan format
            public const string TimeLongWithMinutes = @"m\:ss"; // TimeSpan format
            public const string TimeLongWithoutMinutes = @"%s"; // TimeSpan format
        }
        internal static class PCD_Snap_Log
        {
            public const string BuildTimestamp = "BuildTimestamp";
            public const string CaveFileDate = "yyyy-MM-dd"; // date in the journal file's name
            public const string ElapsedTimePrefix = "ElapsedTimePrefix";
            public const string LocaleTime = "LocaleTime";
            public const string LocaleTimeWithMs = "LocaleTimeWithMs";
            public const string MillisecondsWithThousands = "MillisecondsWithThousands";
            public const string RemainingTimePrefix = "RemainingTimePrefix";
            public const string SortableSnapDate = "SortableSnapDate";
            public const string TimeMachineDefault = "TimeMachineDefault";
            public const string TimespanFormat = "TimespanFormat";
        }
        internal static class PCD_SplashScreen
        {
            public const string FormDefaultInterval = "0.0015"; // default of that number
            public const string FormETA = "FormETA";
            public const string FormatTenMillionths = "0.0000000"; // number written to the settings and read back
            public const string FormatTenThousandths = "0.0000"; // number written to the settings and read back
        }
    }

    internal static class MainUIstrings
    {
        internal static class Contextual_Help
        {
            public const string Snap_Subfolder_Dialog_Alert = "Snap_Subfolder_Dialog_Alert";
            public const string Snap_Subfolder_Dialog_Needs_Cap_Left = "Snap_Subfolder_Dialog_Needs_Cap_Left";
            public const string Snap_Subfolder_Dialog_Needs_Cap_Right = "Snap_Subfolder_Dialog_Needs_Cap_Right";
            public const string Snap_Subfolder_Dialog_Suggestion_Tip = "Snap_Subfolder_Dialog_Suggestion_Tip";
        }
    }

    internal static class k
    {
        public static readonly string Slash = a.UiText.fal(); // the separator FileSystemNode.SubfolderSuggestions writes
        public static readonly string StarterOrange = a.UiText.ezp(); // the prefix SubfolderSuggestions writes and FindChild strips
    }

    internal static class Generic
    {
        public const string Name_Product = "Name_Product";
    }

    internal static class KeyValueIO
    {
        public const string keyValueBridge = " "; // key/value bridge of every settings record (split at the first space)
    }

    internal static class GeneratedValue
    {
        public const string ExecutableName = "ExecutableName";
    }
}
