using System;
using System.Linq;
using a;
using Core;

namespace DriveSnap
{
    /// <summary>
    /// The explorer view's document: the snapshot shown and the filter type and case of its
    /// navigation bar. It is saved as one line of Base64 fields with the view state.
    /// </summary>
    internal class SearchOptions
    {
        internal DateTime driveTreeViewSnapTime = DateTime.MinValue;

        /// <summary>Filter type of the navigation bar.</summary>
        internal SnapSearchType FilterSearchType;

        /// <summary>Match case of the navigation bar.</summary>
        internal bool FilterMatchCase;

        internal SearchOptions()
        {
        }

        internal SearchOptions(string text)
        {
            string[] f = SplitFields(text);
            this.driveTreeViewSnapTime = new DateTime(PairParser.ParseLong(f[0]));
            this.FilterSearchType = PairParser.ParseEnum<SnapSearchType>(f[1]);
            this.FilterMatchCase = bool.Parse(f[2]);
        }

        public override string ToString()
        {
            return JoinFields(PairParser.FormatLong(this.driveTreeViewSnapTime.Ticks), this.FilterSearchType, this.FilterMatchCase);
        }

        /// <summary>
        /// Each field is written as Base64, so no field holds the separator; empty fields are kept.
        /// </summary>
        internal static string JoinFields(params object[] values)
        {
            return string.Join(UiText.DocumentFieldSeparator(), values.Select(v => PairParser.EncodeBase64(v.ToString())));
        }

        internal static string[] SplitFields(string text)
        {
            return text.Split(new string[] { UiText.DocumentFieldSeparator() }, StringSplitOptions.None).Select(PairParser.DecodeBase64).ToArray();
        }
    }
}
