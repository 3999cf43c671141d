/*
 * Defines snapshot retention rules: each one decides, snapshot by snapshot, whether to keep it,
 * and can be written out as text and read back. The text is a '$'-separated list of fields, each a
 * key and a value joined by KeyValueIO.keyValueBridge, beginning with ruleType set to the class
 * name. Parse picks the class from that first field and passes the rest of the text to the string
 * constructor, which reads its own fields. SpaceLimit separates its fields with '§', so they stay
 * inside one '$' field. Clone runs through Serialize and Parse, so it copies only what Serialize
 * writes.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using a;

namespace DriveSnap {
	public abstract class SnapRetentionRule {
		const string FIELD_RULE_TYPE = "ruleType";
		protected const char FIELD_SEP = '$';

		internal abstract string GetDescription();
		/// <summary>
		/// By default every snapshot is kept.
		/// </summary>
		internal virtual bool ShouldRetain(App.Archiving.Snapshot snap) { return true; }
		internal virtual string Serialize() {
			return FIELD_RULE_TYPE + KeyValueIO.keyValueBridge + GetType().Name;
		}

		/// <summary>
		/// Returns null when the first field is not ruleType or names no known class. Example: a
		/// count rule with MaxCount 5 is written as ruleType, bridge, CountSnapRetentionRule, '$',
		/// snapFiles, bridge, 5, and everything after the first '$' goes to the constructor.
		/// </summary>
		internal static SnapRetentionRule Parse(string text) {
			SnapRetentionRule rule = null;
			string[] keyValues = text.Split(FIELD_SEP);
			if (keyValues.Length > 0) {
				string name, value;
				if (Core.PairParser.SplitFirstWord(keyValues[0], out name, out value) && name == FIELD_RULE_TYPE) {
					string ruleType = value;
					// Text with no '$' gives an empty field string, so the rule keeps its default
					// values.
					string ruleString = text.Contains(FIELD_SEP) ? text.Substring(text.IndexOf(FIELD_SEP) + 1) : string.Empty;

					if (ruleType == typeof(AllSnapRetentionRule).Name)
						rule = new AllSnapRetentionRule();
					
                    if (ruleType == typeof(CountSnapRetentionRule).Name)
						rule = new CountSnapRetentionRule(ruleString);
					else if (ruleType == typeof(TimeSnapRetentionRule).Name)
						rule = new TimeSnapRetentionRule(ruleString);
					else if (ruleType == typeof(SpaceSnapRetentionRule).Name)
						rule = new SpaceSnapRetentionRule(ruleString);
				}

			}
			return rule;
		}

        internal SnapRetentionRule Clone() {
            return Parse(Serialize());
        }
	}

	public class AllSnapRetentionRule : SnapRetentionRule {
		internal override bool ShouldRetain(App.Archiving.Snapshot snap) {
			return true;
		}
		internal override string GetDescription() {
			return UiText.keepAllSnapshotsSpec;
		}
	}

	public class CountSnapRetentionRule : SnapRetentionRule {
		const string FIELD_SNAP_FILES_COUNT = "snapFiles";

		internal int MaxCount = 1;

		internal CountSnapRetentionRule() { }

		/// <summary>
		/// Fields with other keys are skipped; without snapFiles MaxCount stays 1, and a value that
		/// is not a number makes int.Parse throw FormatException.
		/// </summary>
		internal CountSnapRetentionRule(string countRule) {
            foreach (string s in countRule.Split(FIELD_SEP)) {
				string name, value;
				if (Core.PairParser.SplitFirstWord(s, out name, out value)) {
					if (name == FIELD_SNAP_FILES_COUNT)
						MaxCount = int.Parse(value);
				}
			}
		}

		/// <summary>
		/// With MaxCount 3, snapshots whose CountNewer() is 0, 1 or 2 are kept, and those at 3 or
		/// more are not.
		/// </summary>
		internal override bool ShouldRetain(App.Archiving.Snapshot snap) {
			return snap.CountNewer() < MaxCount;
		}
		internal override string Serialize() {
			return base.Serialize() + FIELD_SEP +
				FIELD_SNAP_FILES_COUNT + KeyValueIO.keyValueBridge + MaxCount.ToString();
		}
		internal override string GetDescription() {
			return UiText.retentionRule1 + Core.TextFormatter.Loc(UiText.retentionRule2, MaxCount) +
				UiText.retentionRule3;
		}

	}
	public class TimeSnapRetentionRule : SnapRetentionRule {
		internal int MaxDays;
		const string FIELD_DAYS_OLD = "days";

		/// <summary>
		/// Compares calendar dates only. With MaxDays 1 the cutoff is yesterday, so only snapshots
		/// dated today pass; with the default of 0 the cutoff is today and none pass.
		/// </summary>
		internal override bool ShouldRetain(App.Archiving.Snapshot snap) { return snap.Timestamp.Date > DateTime.Now.Date.AddDays(-MaxDays); }

		internal TimeSnapRetentionRule() { }
		/// <summary>
		/// Without a days field MaxDays stays 0.
		/// </summary>
		internal TimeSnapRetentionRule(string rule) {
            foreach (string s in rule.Split(FIELD_SEP)) {
				string name, value;
				if (Core.PairParser.SplitFirstWord(s, out name, out value)) {
					if (name == FIELD_DAYS_OLD)
						MaxDays = int.Parse(value);
				}
			}
		}

		internal override string Serialize() {
			return base.Serialize() + FIELD_SEP + FIELD_DAYS_OLD + KeyValueIO.keyValueBridge + MaxDays.ToString();
		}

		internal override string GetDescription() {
			return UiText.retentionRuleTime1 + Core.TextFormatter.Loc(UiText.retentionRuleDaysOlder, MaxDays) +
				UiText.retentionRule3;
		}
	}

	public class SpaceLimit {
		/// <summary>
		/// Keeps this limit's fields apart from the '$' fields, so the whole serialized limit fits
		/// in one field of the space rule.
		/// </summary>
		const char SPACE_RULE_SEP = '§';
		internal int Amount;
		internal SpaceUnit Unit;

		const string FIELD_SPACE_UNIT_COUNT = "unitCount";
		const string FIELD_SPACE_UNIT = "spaceUnit";
		/// <summary>
		/// Works in long, so 3 GB gives 3072 and large GB amounts cannot overflow int.
		/// </summary>
		internal long ToMegabytes() {
			long megabytes = Amount;
			if (Unit == SpaceUnit.GB)
				megabytes *= 1024;

			return megabytes;
		}

		internal SpaceLimit() { }
		internal SpaceLimit(int count, SpaceUnit unit) {
			this.Amount = count;
			this.Unit = unit;
		}
		/// <summary>
		/// Unit is parsed by enum name, as Serialize writes it through ToString; an unknown name
		/// makes Enum.Parse throw ArgumentException. Missing fields leave Amount at 0 and Unit at
		/// MB.
		/// </summary>
		internal SpaceLimit(string rule) {
            foreach (string s in rule.Split(SPACE_RULE_SEP)) {
				string name, value;
				if (Core.PairParser.SplitFirstWord(s, out name, out value)) {
					if (name == FIELD_SPACE_UNIT_COUNT)
						Amount = int.Parse(value);
					else if (name == FIELD_SPACE_UNIT)
						Unit = (SpaceUnit)Enum.Parse(typeof(SpaceUnit), value);
				}
			}
		}

		internal string Serialize() {
			string result = string.Empty;
			result += FIELD_SPACE_UNIT_COUNT + KeyValueIO.keyValueBridge + Amount;
			result += SPACE_RULE_SEP + FIELD_SPACE_UNIT + KeyValueIO.keyValueBridge + Unit;

			return result;
		}

		internal string Describe() {
			return string.Format(UiText.retentionRuleSpaceLimitDescription, Amount, Unit);
		}

		public enum SpaceUnit {
			MB,
			GB
		}
	}

	public class SpaceSnapRetentionRule : SnapRetentionRule {
		const string FIELD_SPACE_LIMIT = "spaceLimit";
		internal SpaceLimit Limit = new SpaceLimit();

		/// <summary>
		/// Strict comparison: with a 10 GB limit (10240 MB), a snapshot is kept only while
		/// NewerSizeMegabytes() is below 10240.
		/// </summary>
		internal override bool ShouldRetain(App.Archiving.Snapshot snap) {
			return snap.NewerSizeMegabytes() < Limit.ToMegabytes();
		}

		internal SpaceSnapRetentionRule() { }
		/// <summary>
		/// Without a spaceLimit field the default limit of 0 MB remains, and ShouldRetain is false
		/// for any size of zero or more.
		/// </summary>
		internal SpaceSnapRetentionRule(string rule) {
            foreach (string s in rule.Split(FIELD_SEP)) {
				string name, value;
				if (Core.PairParser.SplitFirstWord(s, out name, out value)) {
					if (name == FIELD_SPACE_LIMIT)
						Limit = new SpaceLimit(value);
				}
			}
		}

		internal override string Serialize() {
			return base.Serialize() + FIELD_SEP + FIELD_SPACE_LIMIT + KeyValueIO.keyValueBridge + Limit.Serialize();
		}

		internal override string GetDescription() {
			return UiText.retentionRuleSpace1 + Limit.Describe() + UiText.retentionRule3;
		}
	}
}
