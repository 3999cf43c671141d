/*
 * Shared resolution of rule variable names for FileVariables and SnapshotVariables. The constants
 * are the lower-case names rules may use; those ending in a dot are prefixes followed by a value.
 * ParseValue turns the computed names (dates, now, day counts, time spans, sizes and text lengths)
 * into numbers, with times and spans in seconds. IsKnown tells whether a name is recognised at
 * all, and ThrowUnknown picks the error for a name a resolver cannot supply.
 */
using a;
using App.Archiving;
using System;
using System.Globalization;
using System.Linq;

namespace Core
{
    internal abstract class VariableBase : VariableResolver
    {
        internal const string DiskName = "$disk";
        internal const string SnapFolder = "$snapfolder";
        internal const string FileName = "$filename";
        internal const string FilePath = "$filepath";
        internal const string FileFolder = "$filefolder";
        internal const string FileExtension = "$fileextension";
        internal const string FileAttributes = "$fileattributes";
        internal const string SnapTimestamp = "$snaptimestamp";
        internal const string FileLastWriteTime = "$filelastwritetime";
        internal const string FileLastAccessTime = "$filelastaccesstime";
        internal const string FileCreationTime = "$filecreationtime";
        internal const string FileSize = "$filesize";
        internal const string DateTimePrefix = "$datetime.";
        internal const string Now = "$now";
        internal const string DaysPrefix = "$days.";
        internal const string TimeSpanPrefix = "$timespan.";
        internal const string KbPrefix = "$kb.";
        internal const string MbPrefix = "$mb.";
        internal const string GbPrefix = "$gb.";

        protected double ParseValue(string name)
        {
            double value = 0.0;
            // The date part is parsed with one of two formats, chosen purely by its length; a
            // value in the second format is cut to midnight by .Date.
            if (name.StartsWith(DateTimePrefix))
            {
                string datePart = name.Substring(DateTimePrefix.Length);
                System.DateTime date = System.DateTime.MinValue;
                try
                {
                    string dateFormat = UiText.hfj();
                    if (datePart.Length == UiText.fmo().Length)
                    {
                        date = System.DateTime.ParseExact(datePart, UiText.fmo(), CultureInfo.InvariantCulture);
                    }
                    else if (datePart.Length == dateFormat.Length)
                    {
                        date = (System.DateTime.ParseExact(datePart, dateFormat, CultureInfo.InvariantCulture)).Date;
                    }
                    // Uses the same DateFormatter conversion the resolvers apply to file times, so
                    // both sides of a comparison are in seconds.
                    value = DateFormatter.ToTotalSeconds(date);
                }
                catch
                {
                    date = System.DateTime.MinValue;
                }
                // A parse failure, or a length that matches neither format, leaves date at
                // MinValue and becomes a SyntaxException naming the variable.
                if (date == System.DateTime.MinValue)
                {
                    throw new SyntaxException(UiText.hfk() + name + UiText.fqt());
                }
            }
            else if (name == Now)
            {
                // Read at each call, so $now moves during a long scan.
                value = DateFormatter.ToTotalSeconds(System.DateTime.Now);
            }
            else if (name.StartsWith(DaysPrefix))
            {
                string days = name.Substring(DaysPrefix.Length);
                try
                {
                    // Converts whole days to seconds: $days.3 gives 3 * 86400 = 259200. A
                    // non-integer such as $days.1.5 fails int.Parse and becomes a SyntaxException.
                    value = new System.TimeSpan(int.Parse(days), 0, 0, 0).TotalSeconds;
                }
                catch
                {
                    throw new SyntaxException(UiText.hfn() + name + UiText.fqt());
                }
            }
            else if (name.StartsWith(TimeSpanPrefix))
            {
                string spanText = name.Substring(TimeSpanPrefix.Length);
                string format = string.Empty;
                // The format is chosen by length (2, 4, 6 or more than 7 characters); any other
                // length passes an empty format to PairParser.TryParseTimeSpan.
                if (spanText.Length == 2)
                {
                    format = UiText.gyv();
                }
                else if (spanText.Length == 4)
                {
                    format = UiText.hfp();
                }
                else if (spanText.Length == 6)
                {
                    format = UiText.hfq();
                }
                else if (spanText.Length > 7)
                {
                    format = UiText.hfr();
                }
                try
                {
                    value = PairParser.TryParseTimeSpan(spanText, format).TotalSeconds;
                }
                catch
                {
                    throw new SyntaxException(UiText.hfs() + name + UiText.fqt());
                }
            }
            else if (name.EndsWith(UiText.hft()))
            {
                // A text variable name followed by the UiText.hft() suffix yields the length of
                // that text, so a file named report.txt gives 10.
                string textName = name.Substring(0, name.Length - UiText.hft().Length);
                value = ResolveText(textName).Length;
            }
            else if (name.StartsWith(KbPrefix) || name.StartsWith(MbPrefix) || name.StartsWith(GbPrefix))
            {
                // All three prefixes have the same length, so KbPrefix.Length strips any of them.
                string amount = name.Substring(KbPrefix.Length);
                try
                {
                    // $kb.10 gives 10240, $mb.2 gives 2097152 and $gb.1 gives 1073741824; text
                    // that long.Parse rejects becomes a SyntaxException.
                    value = long.Parse(amount) * 1024.0;
                    if (name.StartsWith(MbPrefix))
                    {
                        value *= 1024.0;
                    }
                    else if (name.StartsWith(GbPrefix))
                    {
                        value *= (1024.0 * 1024.0);
                    }
                }
                catch
                {
                    throw new SyntaxException(UiText.hfy() + name + UiText.fqt());
                }
            }
            else
            {
                ThrowUnknown(name);
            }
            return value;
        }
        protected static bool ThrowUnknown(string name)
        {
            // Always throws. A recognised name used where this resolver or kind cannot supply it,
            // such as $filename read as a number, gets the hga/hgb message; an unrecognised name
            // gets the hfz/fqt one.
            throw new SyntaxException(IsKnown(name) ? (UiText.hga() + name + UiText.hgb()) : UiText.hfz() + name + UiText.fqt());
        }
        internal static bool IsKnown(string name)
        {
            // The arrays are rebuilt on every call; name must already be lower case, as every
            // constant is.
            string[] textNames = new string[]
            {
                DiskName,
                SnapFolder,
                FileName,
                FilePath,
                FileFolder,
                FileExtension,
                FileAttributes
            };
            string[] numberNames = new string[]
            {
                SnapTimestamp,
                FileLastWriteTime,
                FileLastAccessTime,
                FileCreationTime,
                FileSize,
                DateTimePrefix,
                Now,
                DaysPrefix,
                TimeSpanPrefix,
                KbPrefix,
                MbPrefix,
                GbPrefix
            };
            // Exact text names match directly. A name carrying the UiText.hft() suffix is known
            // only when its stem is a text name, so a number name with that suffix is unknown.
            // Otherwise number names match exactly, and those ending in the UiText.ezp() text also
            // match as prefixes of longer names.
            bool known = textNames.Contains(name);
            if (!known)
            {
                if (name.EndsWith(UiText.hft()))
                {
                    known = textNames.Contains(name.Substring(0, name.Length - UiText.hft().Length));
                }
                else
                {
                    foreach (string candidate in numberNames)
                    {
                        if (candidate == name || (candidate.EndsWith(UiText.ezp()) && name.StartsWith(candidate)))
                        {
                            known = true;
                            break;
                        }
                    }
                }
            }
            return known;
        }
    }
}
