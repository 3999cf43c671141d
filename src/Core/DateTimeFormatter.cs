/*
 * Turns DateTime and TimeSpan values into display text, using patterns from the Strings resource
 * classes and mostly the invariant culture, so the output does not change from machine to machine.
 * The methods stand alone, except that ParseAndFormatDate and FormatDateAndTime both reuse
 * FormatDate. FormatDateParseable writes the pattern that ParseAndFormatDate reads, so its output
 * can later be shown in FormatDate's form. The short-date methods, and the time half of
 * FormatDateAndTime, use the current culture instead.
 */
using System;
using System.Windows.Forms;
using DriveSnap;

namespace Core
{
    internal static class DateTimeFormatter 
    {
        internal static string FormatIsoDate(DateTime stamp)
        {
            return stamp.ToString(Strings.PCD_Snap_Log.CaveFileDate, System.Globalization.CultureInfo.InvariantCulture);
        }

        internal static string FormatDate(DateTime stamp)
        {
            return stamp.ToString(Strings.PCD_Snap_Log.TimeMachineDefault, System.Globalization.CultureInfo.InvariantCulture);
        } 
        
        internal static string FormatDateOrEmpty(DateTime stamp)
        {
            // A year before 1602 gives an empty string; any other stamp is formatted the same way
            // as FormatDate.
            if (stamp.Year < 1602 || stamp.Year > 99999)
            {
                return string.Empty;
            }
            return stamp.ToString(Strings.PCD_Snap_Log.TimeMachineDefault, System.Globalization.CultureInfo.InvariantCulture);
        } 

        internal static string FormatTimeOnly(DateTime stamp)
        {
            return stamp.ToString(Strings.PCD_Snap_Log.SortableSnapDate, System.Globalization.CultureInfo.InvariantCulture);
        }
        
        /// <summary>
        /// Reads snapfolder with the SortableSnapDateNumerics pattern and reformats it through
        /// FormatDate. Text that does not match the pattern, or null, gives an empty string because
        /// every exception is swallowed.
        /// </summary>
        internal static string ParseAndFormatDate(string snapfolder)
        {
            string display = string.Empty;
            try
            {
                display = FormatDate(DateTime.ParseExact(snapfolder, Strings.PCD_Backup_Dialog.SortableSnapDateNumerics, System.Globalization.CultureInfo.InvariantCulture));
            }
            catch (Exception)
            {
            }
            return display;
        }

        internal static string FormatDateAndTime(DateTime stamp)
        {
            // The date part is culture invariant, while the time part after the comma and space
            // follows the current culture.
            return FormatDate(stamp) + Strings.PCD_Generic.Comma + " " + stamp.ToString(Strings.PCD_Snap_Log.MillisecondsWithThousands);
        }

        internal static string FormatDateParseable(DateTime stamp)
        {
            return stamp.ToString(Strings.PCD_Backup_Dialog.SortableSnapDateNumerics, System.Globalization.CultureInfo.InvariantCulture);
        }

        internal static string FormatBuildTime()
        {
            return Timestamp.BuildAt.ToString(Strings.PCD_Snap_Log.BuildTimestamp, System.Globalization.CultureInfo.InvariantCulture);
        }
        
        internal static string FormatShortDateWithTime(DateTime stamp)
        {
            return stamp.ToShortDateString() + Strings.PCD_Generic.Blank + stamp.ToString(Strings.PCD_Snap_Log.LocaleTime);
        }

        internal static string FormatShortDateWithTimeAlt(DateTime stamp)
        {
            return stamp.ToShortDateString() + Strings.PCD_Generic.Blank + stamp.ToString(Strings.PCD_Snap_Log.LocaleTimeWithMs);
        }
        
        /// <summary>
        /// Builds the text from the smallest unit up: the seconds piece comes first, then minutes,
        /// hours and days are each put in front once the total reaches that unit. Each piece uses
        /// the component, not the total, so one hour and five seconds still shows a zero-minute
        /// piece.
        /// </summary>
        internal static string FormatDuration(TimeSpan span, bool showMs = false)
        {
            // With showMs the seconds keep a fraction, e.g. 4 s 250 ms becomes 4.25 before
            // TimeFormatSeconds is applied. Otherwise only the whole seconds go to QuantLabel.
            string s = showMs ? (span.Seconds + span.Milliseconds / 1000.0).ToString(Strings.PCD_Generic.TimeFormatSeconds) + Strings.PCD_Generic.Seconds
                              : TextFormatter.QuantLabel(Strings.PCD_Generic.Quant_Sec_Label, span.Seconds);
            
            if (span.TotalMinutes >= 1) { s = TextFormatter.QuantLabel(Strings.PCD_Generic.Quant_Min_Label, span.Minutes) + Strings.PCD_Generic.Blank + s; }
            if (span.TotalHours >= 1) { s = TextFormatter.QuantLabel(Strings.PCD_Generic.Quant_Hrs_Label, span.Hours) + Strings.PCD_Generic.Blank + s; }
            if (span.TotalDays >= 1) { s = TextFormatter.QuantLabel(Strings.PCD_Generic.Quant_Days_Label, span.Days) + Strings.PCD_Generic.Blank + s; }
                        
            return s;
        }

        internal static string FormatShortDuration(TimeSpan span, bool showMs = false)
        {
            // Picks the pattern for the largest non-zero component. The pattern without minutes is
            // used only when days, hours and minutes are all zero and showMs is set, so 45 s
            // without showMs still gets TimeLongWithMinutes.
            string format = span.Days > 0 ? Strings.PCD_Generic.TimeLongWithDays :
                            span.Hours > 0 ? Strings.PCD_Generic.TimeLongWithHours :
                            span.Minutes > 0 || !showMs ? Strings.PCD_Generic.TimeLongWithMinutes :
                                                          Strings.PCD_Generic.TimeLongWithoutMinutes;
            if (showMs)
            {
                format += Strings.PCD_Generic.TimeLongTrailer;
            }
            
            return span.ToString(format);
        }

        internal static string FormatSignedDuration(TimeSpan span)
        {
            // A positive span takes ElapsedTimePrefix; zero and negative spans take
            // RemainingTimePrefix.
            return string.Format(Strings.PCD_Snap_Log.TimespanFormat, span > TimeSpan.Zero ? Strings.PCD_Snap_Log.ElapsedTimePrefix : Strings.PCD_Snap_Log.RemainingTimePrefix, span.ToString(Strings.PCD_Generic.TimeFormatWithHours, System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}
