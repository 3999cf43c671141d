/*
 * Holds the program settings with their defaults, reads them from one text record and writes them
 * back in the same form. The string constructor splits the record into fields, parses each
 * key/value field into the matching member and ignores keys it does not know, so any key missing
 * from the text keeps the default set below. Serialize writes every key in a fixed order. Save
 * notifies the colour listeners first and then has CacheManager write the file.
 */
using System;
using System.Drawing;
using a;
using Core;

namespace DriveSnap
{
    /// <summary>
    /// The program settings, kept as one record of the settings file: key/value fields split by
    /// FieldSeparator. The colour legend entries are shared by all views; Save tells them of a
    /// colour change through the static colours-changed event.
    /// </summary>
    internal class AppEvents
    {
        /// <summary>
        /// Separates the fields of the record; inside a field, key and value are joined by
        /// KeyValueIO.keyValueBridge and split again by PairParser.DestructureNameAndValue.
        /// </summary>
        private const char FieldSeparator = '^';
        /// <summary>
        /// Key names as they appear in the record; renaming one makes a value saved under the old
        /// name go unread on the next load, so its default comes back.
        /// </summary>
        private const string ShowToolTipsKey = "showToolTips";
        private const string MaxConcurrentSnapsKey = "maxConcurrentSnaps";
        private const string MemoryLimitKey = "memoryLimit";
        private const string MaxSearchResultsKey = "maxSearchResults";
        private const string HelpFontSizeKey = "helpFontSize";
        private const string HelpSearchVisibleKey = "helpSearchVisible";
        private const string HelpCaseSensitiveKey = "helpCaseSensitive";
        private const string WantsDelayKey = "wantsDelay";
        private const string SoundKey = "sound";
        private const string ShowSplashKey = "showSplash";
        private const string SplashXKey = "splashX";
        private const string SplashYKey = "splashY";
        private const string ApplyRetentionRuleKey = "applyRetentionRule";
        private const string RetentionRuleKey = "retentionRule";
        private const string DuplicateColorKey = "duplicateColor";
        private const string FirstColorKey = "firstColor";
        private const string SecondColorKey = "secondColor";

        /// <summary>
        /// Static, so one event serves every instance; handlers stay referenced by it until
        /// RemoveColorsChangedListener takes them off.
        /// </summary>
        private static event EventHandler<EventArgs> colorsChanged;

        /// <summary>
        /// The place of the splash window: it opens on the screen holding ScreenPoint.
        /// </summary>
        internal class SplashPlacement
        {
            /// <summary>
            /// A field of a class, not a property, so the constructor can assign ScreenPoint.X and
            /// ScreenPoint.Y in place; through a property the Point struct would be a copy and
            /// those assignments would not compile.
            /// </summary>
            internal Point ScreenPoint;
        }

        internal bool ShowToolTips = true;
        /// <summary>
        /// Defaults; each applies whenever the record lacks its key.
        /// </summary>
        internal int MaxConcurrentSnaps = 2;
        /// <summary>
        /// Megabytes of snapshot trees kept loaded.
        /// </summary>
        internal long MemoryLimit = 500;
        /// <summary>
        /// The most matches an expression search collects.
        /// </summary>
        internal int MaxSearchResults = 10000;
        internal float HelpFontSize = 8.25f;
        internal bool HelpSearchVisible = true;
        internal bool HelpCaseSensitive = false;
        internal bool WantsDelay = false;
        /// <summary>
        /// Plays the success and warning sounds.
        /// </summary>
        internal bool PlaySounds = true;
        /// <summary>
        /// Shows the splash window at start.
        /// </summary>
        internal bool ShowSplash = true;
        internal SplashPlacement Splash = new SplashPlacement();
        /// <summary>
        /// Default of a new folder group: apply its retention rule after each snapshot.
        /// </summary>
        internal bool ApplyRetentionRule = true;
        /// <summary>
        /// Default retention rule of a new folder group.
        /// </summary>
        internal SnapRetentionRule RetentionRule = new AllSnapRetentionRule();
        /// <summary>
        /// Each entry starts at its default colour and is later changed in place by
        /// FromConfigString, so the same instances stay in use.
        /// </summary>
        internal LegendEntry DuplicateColor = new LegendEntry(Color.LightSalmon, UiText.ColorLegendGroupText(), UiText.DuplicateColorToolTip());
        internal LegendEntry FirstColor = new LegendEntry(Color.LightGreen, UiText.icc(), UiText.FirstSnapshotColorToolTip());
        internal LegendEntry SecondColor = new LegendEntry(Color.LightSkyBlue, UiText.icd(), UiText.SecondSnapshotColorToolTip());

        /// <summary>
        /// Three more read-only names for ShowToolTips; all return the same field.
        /// </summary>
        internal bool ShowTooltips => ShowToolTips;
        internal bool showToolTip => ShowToolTips;
        internal bool AreToolTipsEnabled => ShowToolTips;

        /// <summary>
        /// Leaves every setting at its default.
        /// </summary>
        internal AppEvents()
        {
        }

        internal AppEvents(string text)
        {
            // Fields are read left to right, so a key that occurs twice keeps its last value; a
            // field that DestructureNameAndValue cannot split is skipped.
            foreach (string field in text.Split(FieldSeparator))
            {
                string key;
                string value;
                if (PairParser.DestructureNameAndValue(field, out key, out value))
                {
                    // bool.Parse accepts "True" or "False" in any letter case, as Serialize writes
                    // them, and throws FormatException on other text, which ends the read. A
                    // retention rule that SnapRetentionRule.Parse returns as null keeps the
                    // current rule.
                    if (key == ShowToolTipsKey) ShowToolTips = bool.Parse(value);
                    else if (key == MaxConcurrentSnapsKey) MaxConcurrentSnaps = PairParser.ParseInt(value);
                    else if (key == MemoryLimitKey) MemoryLimit = PairParser.ParseLong(value);
                    else if (key == MaxSearchResultsKey) MaxSearchResults = PairParser.ParseInt(value);
                    else if (key == HelpFontSizeKey) HelpFontSize = PairParser.ParseFloat(value);
                    else if (key == HelpSearchVisibleKey) HelpSearchVisible = bool.Parse(value);
                    else if (key == HelpCaseSensitiveKey) HelpCaseSensitive = bool.Parse(value);
                    else if (key == WantsDelayKey) WantsDelay = bool.Parse(value);
                    else if (key == SoundKey) PlaySounds = bool.Parse(value);
                    else if (key == ShowSplashKey) ShowSplash = bool.Parse(value);
                    else if (key == SplashXKey) Splash.ScreenPoint.X = PairParser.ParseInt(value);
                    else if (key == SplashYKey) Splash.ScreenPoint.Y = PairParser.ParseInt(value);
                    else if (key == ApplyRetentionRuleKey) ApplyRetentionRule = bool.Parse(value);
                    else if (key == RetentionRuleKey) RetentionRule = SnapRetentionRule.Parse(PairParser.DecodeBase64(value)) ?? RetentionRule;
                    else if (key == DuplicateColorKey) DuplicateColor.FromConfigString(value);
                    else if (key == FirstColorKey) FirstColor.FromConfigString(value);
                    else if (key == SecondColorKey) SecondColor.FromConfigString(value);
                }
            }
        }

        /// <summary>
        /// The settings text that the string constructor reads back.
        /// </summary>
        internal string Serialize()
        {
            // Booleans are written through bool.ToString as "True" or "False", numbers through
            // PairParser's formatters, and the retention rule is passed through
            // PairParser.EncodeBase64, which the constructor undoes with DecodeBase64.
            return ShowToolTipsKey + KeyValueIO.keyValueBridge + ShowToolTips.ToString()
                + FieldSeparator + MaxConcurrentSnapsKey + KeyValueIO.keyValueBridge + PairParser.FormatInt(MaxConcurrentSnaps)
                + FieldSeparator + MemoryLimitKey + KeyValueIO.keyValueBridge + PairParser.FormatLong(MemoryLimit)
                + FieldSeparator + MaxSearchResultsKey + KeyValueIO.keyValueBridge + PairParser.FormatInt(MaxSearchResults)
                + FieldSeparator + HelpFontSizeKey + KeyValueIO.keyValueBridge + PairParser.FormatFloat(HelpFontSize)
                + FieldSeparator + HelpSearchVisibleKey + KeyValueIO.keyValueBridge + HelpSearchVisible.ToString()
                + FieldSeparator + HelpCaseSensitiveKey + KeyValueIO.keyValueBridge + HelpCaseSensitive.ToString()
                + FieldSeparator + WantsDelayKey + KeyValueIO.keyValueBridge + WantsDelay.ToString()
                + FieldSeparator + SoundKey + KeyValueIO.keyValueBridge + PlaySounds.ToString()
                + FieldSeparator + ShowSplashKey + KeyValueIO.keyValueBridge + ShowSplash.ToString()
                + FieldSeparator + SplashXKey + KeyValueIO.keyValueBridge + PairParser.FormatInt(Splash.ScreenPoint.X)
                + FieldSeparator + SplashYKey + KeyValueIO.keyValueBridge + PairParser.FormatInt(Splash.ScreenPoint.Y)
                + FieldSeparator + ApplyRetentionRuleKey + KeyValueIO.keyValueBridge + ApplyRetentionRule.ToString()
                + FieldSeparator + RetentionRuleKey + KeyValueIO.keyValueBridge + PairParser.EncodeBase64(RetentionRule.Serialize())
                + FieldSeparator + DuplicateColorKey + KeyValueIO.keyValueBridge + DuplicateColor.ToConfigString()
                + FieldSeparator + FirstColorKey + KeyValueIO.keyValueBridge + FirstColor.ToConfigString()
                + FieldSeparator + SecondColorKey + KeyValueIO.keyValueBridge + SecondColor.ToConfigString();
        }

        /// <summary>
        /// Tells the views of the changed colours and writes the settings file.
        /// </summary>
        internal void Save()
        {
            // The event is raised on every Save, whether or not a colour changed; its handlers run
            // on the calling thread before the file is written, and with no handlers the null
            // check skips the call.
            colorsChanged?.Invoke(this, EventArgs.Empty);
            App.Archiving.CacheManager.SaveSettings();
        }

        internal static void AddColorsChangedListener(EventHandler<EventArgs> handler)
        {
            // A handler added twice is called twice, so each add needs its own remove.
            colorsChanged += handler;
        }

        internal static void RemoveColorsChangedListener(EventHandler<EventArgs> handler)
        {
            colorsChanged -= handler;
        }
    }
}
