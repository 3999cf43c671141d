/*
 * Converts values to and from text for key-value lines and lists, using the invariant culture for
 * most numbers and times. A line is the key, the UiText.fto separator, then the value.
 * RemovePrefix checks the key at the start of a line and returns the remainder, and the
 * ParseXAfter methods build on it. The lenient parsers (ParseInt, ParseFloat, ParseLong,
 * TryParseTimeSpan, ParseBase64) return zero or null on bad input, while RemovePrefix and the
 * methods that call int.Parse, long.Parse, bool.Parse or Enum.Parse directly let exceptions
 * through. Lists join items with '±' and can Base64-encode each item as UTF-8.
 */
using System;
using System.Globalization;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using a;
using App.Archiving;
using DriveSnap;

namespace Core
{
	internal class PairParser
	{
		/// <summary>
		/// Year, month and day without padding, 24-hour time, then the UTC offset as +hh:mm.
		/// </summary>
		internal const string TimestampFormat = "yyyy/M/d HH:mm:ss zzz";

		/// <summary>
		/// Default separator for the list helpers; Base64 text never contains it, so encoded items
		/// cannot split apart on reading.
		/// </summary>
		private const char ListSeparator = '±';

		/// <summary>
		/// ParseDateTime reads this UiText.hap pattern back in the same culture.
		/// </summary>
		internal static string FormatDateTime(DateTime value)
		{
			return value.ToString(UiText.hap(), CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Text starting with DateTime.MinValue or MaxValue written in the UiText.haq pattern maps
		/// straight to that extreme without ParseExact. Only FormatException is caught, and it
		/// yields MaxValue, so unreadable text counts as the latest possible time.
		/// </summary>
		internal static DateTime ParseDateTime(string text)
		{
			DateTime result;
			try
			{
				if (text.StartsWith(DateTime.MinValue.ToString(UiText.haq())))
				{
					result = DateTime.MinValue;
				}
				else if (text.StartsWith(DateTime.MaxValue.ToString(UiText.haq())))
				{
					result = DateTime.MaxValue;
				}
				else
				{
					result = DateTime.ParseExact(text, UiText.hap(), CultureInfo.InvariantCulture);
				}
			}
			catch (FormatException)
			{
				result = DateTime.MaxValue;
			}
			return result;
		}

		/// <summary>
		/// The three formatters differ only in the UiText pattern they pass to the shared overload
		/// below.
		/// </summary>
		internal static string FormatTimeSpan(TimeSpan value)
		{
			return PairParser.FormatTimeSpan(value, UiText.gzb());
		}

		internal static string FormatTimeSpanLong(TimeSpan value)
		{
			return PairParser.FormatTimeSpan(value, UiText.gyx());
		}

		internal static string FormatTimeSpanExact(TimeSpan value)
		{
			return PairParser.FormatTimeSpan(value, UiText.har());
		}

		/// <summary>
		/// Custom TimeSpan formats print no sign, so the prefix is chosen here: UiText.epk for
		/// negative values, UiText.epi otherwise. ParseSignedTimeSpan strips only a leading '-'.
		/// </summary>
		internal static string FormatTimeSpan(TimeSpan value, string format)
		{
			return ((value < TimeSpan.Zero) ? UiText.epk() : UiText.epi()) + value.ToString(format, CultureInfo.InvariantCulture);
		}

		internal static TimeSpan ParseTimeSpan(string text)
		{
			return PairParser.TryParseTimeSpan(text, UiText.gzb());
		}

		internal static TimeSpan ParseTimeSpanLong(string text)
		{
			return PairParser.TryParseTimeSpan(text, UiText.gyx());
		}

		internal static TimeSpan ParseTimeSpanExact(string text)
		{
			return PairParser.TryParseTimeSpan(text, UiText.har());
		}

		/// <summary>
		/// Any failure, including null text or a mismatched pattern, returns TimeSpan.Zero, so a
		/// stored zero and unreadable text look the same to the caller.
		/// </summary>
		internal static TimeSpan TryParseTimeSpan(string text, string format)
		{
			TimeSpan timeSpan = TimeSpan.Zero;
			try
			{
				timeSpan = PairParser.ParseSignedTimeSpan(text, format);
			}
			catch (Exception)
			{
			}
			return timeSpan;
		}

		internal static TimeSpan ParseSignedTimeSpan(string text, string format)
		{
			TimeSpan timeSpan = TimeSpan.Zero;
			// For "-X", the '-' is removed, X is parsed as a positive span, and the result is
			// negated. Empty text reaches ParseExact and throws.
			bool negative = text.Length > 0 && text[0] == '-';
			if (negative)
			{
				text = text.Substring(1);
			}
			timeSpan = TimeSpan.ParseExact(text, format, CultureInfo.InvariantCulture);
			if (negative)
			{
				timeSpan = -timeSpan;
			}
			return timeSpan;
		}

		/// <summary>
		/// Default float style in the invariant culture: '.' is the decimal point and ',' a
		/// thousands separator. Any failure gives 0.
		/// </summary>
		internal static float ParseFloat(string text)
		{
			float value = 0f;
			try
			{
				value = float.Parse(text, CultureInfo.InvariantCulture);
			}
			catch (Exception)
			{
			}
			return value;
		}

		internal static string FormatFloat(float value)
		{
			return value.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Accepts surrounding whitespace and a leading sign. Failure or overflow gives 0.
		/// </summary>
		internal static int ParseInt(string text)
		{
			int value = 0;
			try
			{
				value = int.Parse(text, CultureInfo.InvariantCulture);
			}
			catch (Exception)
			{
			}
			return value;
		}

		internal static string FormatInt(int value)
		{
			return value.ToString(CultureInfo.InvariantCulture);
		}

		internal static long ParseLong(string text)
		{
			long value = 0L;
			try
			{
				// NumberStyles.None takes digits only, with no sign, whitespace or separators, so
				// "-5", " 5" and anything above long.MaxValue all give 0.
				value = long.Parse(text, NumberStyles.None, CultureInfo.InvariantCulture);
			}
			catch (Exception)
			{
			}
			return value;
		}

		internal static string FormatLong(long value)
		{
			return value.ToString(CultureInfo.InvariantCulture);
		}

		internal static DateTime ParseFileTime(string text)
		{
			DateTime result = DateTime.MinValue;
			try
			{
				// The text is a hexadecimal Windows file time (100 ns ticks, UTC) without a "0x"
				// prefix, and it is shown as local time. Failure gives MinValue.
				result = DateTime.FromFileTimeUtc(long.Parse(text, NumberStyles.AllowHexSpecifier)).ToLocalTime();
			}
			catch (Exception ex)
			{
				// Empty text returns MinValue without a log entry; only non-empty unreadable text
				// is logged with the error message.
				if (text != string.Empty)
				{
					CacheManager.LogMessage(UiText.has() + text + UiText.gzd() + ex.Message, false);
				}
			}
			return result;
		}

		internal static string FormatFileTime(DateTime value)
		{
			string text = string.Empty;
			try
			{
				// Any conversion error, such as a time before the file time epoch, leaves the
				// result empty, and ParseFileTime reads that back as MinValue.
				text = value.ToFileTimeUtc().ToString(UiText.epl());
			}
			catch (Exception)
			{
			}
			return text;
		}

		/// <summary>
		/// Splits at the first space after trimming: "  copy a b " gives first "copy" and rest "a
		/// b". Since the trimmed text cannot start with whitespace, false comes back only for empty
		/// or all-whitespace text. Null text throws.
		/// </summary>
		internal static bool SplitFirstWord(string text, out string first, out string rest)
		{
			text = text.Trim();
			first = (rest = string.Empty);
			int space = text.IndexOf(' ');
			if (space >= 0)
			{
				first = text.Substring(0, space);
				rest = text.Substring(space).Trim();
			}
			else
			{
				first = text;
			}
			return !string.IsNullOrWhiteSpace(first);
		}

		/// <summary>
		/// Matches the key case-insensitively, in the current culture, at the start of the
		/// left-trimmed line, then skips one more character. "Size 3,4" with key "Size" gives
		/// "3,4". A line that is exactly the key gives UiText.epi, and a line without the key
		/// throws ApplicationException.
		/// </summary>
		internal static string RemovePrefix(string line, string key)
		{
			string result = UiText.epi();
			line = line.TrimStart(new char[0]);
			if (line.StartsWith(key, StringComparison.CurrentCultureIgnoreCase) && line.Length >= key.Length)
			{
				if (line.Length > key.Length)
				{
					result = line.Substring(key.Length + 1);
				}
			}
			else
			{
				throw new ApplicationException(string.Format(UiText.hat(), key, line));
			}
			return result;
		}

		/// <summary>
		/// value.ToString() follows the current culture, unlike AppendLong and AppendColor, which
		/// fix the invariant culture.
		/// </summary>
		internal static string AppendValue<T>(string key, T value)
		{
			return key + UiText.fto() + value.ToString();
		}

		/// <summary>
		/// These three parse in the current culture and throw on unreadable text, unlike the
		/// lenient ParseInt and ParseLong.
		/// </summary>
		internal static bool ParseBoolAfter(string line, string key)
		{
			return bool.Parse(PairParser.RemovePrefix(line, key));
		}

		internal static int ParseIntAfter(string line, string key)
		{
			return int.Parse(PairParser.RemovePrefix(line, key));
		}

		internal static long ParseLongAfter(string line, string key)
		{
			return long.Parse(PairParser.RemovePrefix(line, key));
		}

		/// <summary>
		/// Unreadable text after the key gives 0, but a missing key still throws from RemovePrefix.
		/// </summary>
		internal static long ParseStrictLongAfter(string line, string key)
		{
			return PairParser.ParseLong(PairParser.RemovePrefix(line, key));
		}

		internal static string AppendLong(string key, long value)
		{
			return key + UiText.fto() + PairParser.FormatLong(value);
		}

		internal static string TrimPrefixValue(string line, string key)
		{
			return PairParser.RemovePrefix(line, key);
		}

		internal static string AppendText(string key, string value)
		{
			return key + UiText.fto() + value;
		}

		/// <summary>
		/// Reads the signed 32-bit ARGB integer that AppendColor writes; -16777216 is opaque black.
		/// </summary>
		internal static Color ParseColor(string text)
		{
			return Color.FromArgb(int.Parse(text));
		}

		internal static string AppendColor(string key, Color value)
		{
			return key + UiText.fto() + value.ToArgb().ToString(CultureInfo.InvariantCulture);
		}

		internal static string AppendEnum(string key, Enum value)
		{
			return key + UiText.fto() + Enum.Format(value.GetType(), value, UiText.hau());
		}

		/// <summary>
		/// Enum.Parse takes member names, comma-joined flag names or the numeric value,
		/// case-sensitively, and throws on anything else.
		/// </summary>
		internal static T ParseEnum<T>(string text)
		{
			return (T)Enum.Parse(typeof(T), text);
		}

		/// <summary>
		/// Needs exactly two comma-separated integers after the key: "800,450" gives Size(800,
		/// 450). Any other count throws ApplicationException.
		/// </summary>
		internal static Size ParseSize(string line, string key)
		{
			string[] parts = PairParser.RemovePrefix(line, key).Split(new char[]
			{
				','
			});
			if (parts.Length != 2)
			{
				throw new ApplicationException(string.Format(UiText.hav(), key));
			}
			return new Size(int.Parse(parts[0]), int.Parse(parts[1]));
		}

		internal static string AppendSize(string key, Size value)
		{
			return string.Concat(new object[]
			{
				key,
				UiText.fto(),
				value.Width,
				UiText.gzy(),
				value.Height
			});
		}

		/// <summary>
		/// Same layout as ParseSize, giving X and Y.
		/// </summary>
		internal static Point ParsePoint(string line, string key)
		{
			string[] parts = PairParser.RemovePrefix(line, key).Split(new char[]
			{
				','
			});
			if (parts.Length != 2)
			{
				throw new ApplicationException(string.Format(UiText.haw(), key));
			}
			return new Point(int.Parse(parts[0]), int.Parse(parts[1]));
		}

		internal static string AppendPoint(string key, Point value)
		{
			return string.Concat(new object[]
			{
				key,
				UiText.fto(),
				value.X,
				UiText.gzy(),
				value.Y
			});
		}

		/// <summary>
		/// RemoveEmptyEntries drops empty items, so empty strings do not survive a join and split,
		/// and empty text gives an empty list.
		/// </summary>
		internal static List<string> SplitList(string text, bool decode = false)
		{
			return PairParser.SplitList(text, ListSeparator, decode);
		}

		internal static string JoinList(List<string> items, bool encode = false)
		{
			return PairParser.JoinList(items, ListSeparator, encode);
		}

		internal static List<string> SplitList(string text, char separator, bool decode = false)
		{
			List<string> list = text.Split(new char[]
			{
				separator
			}, StringSplitOptions.RemoveEmptyEntries).ToList<string>();
			if (decode)
			{
				for (int i = 0; i < list.Count; i++)
				{
					// An item that is not valid Base64 is kept as it is. One that happens to be
					// valid Base64 is decoded even if it was stored plain.
					list[i] = PairParser.DecodeBase64Safe(list[i]);
				}
			}
			return list;
		}

		internal static string JoinList(List<string> items, char separator, bool encode = false)
		{
			string text = UiText.epi();
			foreach (string item in items)
			{
				// A separator is added only once text differs from its starting UiText.epi value,
				// so leading items that leave it unchanged get none before them.
				if (text != UiText.epi())
				{
					text += separator.ToString();
				}
				text += (encode ? PairParser.EncodeBase64(item) : item);
			}
			return text;
		}

		/// <summary>
		/// Null or malformed input returns null instead of throwing.
		/// </summary>
		internal static byte[] ParseBase64(string text)
		{
			byte[] result = null;
			try
			{
				result = Convert.FromBase64String(text);
			}
			catch (Exception)
			{
			}
			return result;
		}

		internal static string FormatBase64(byte[] data)
		{
			return Convert.ToBase64String(data);
		}

		internal static string DecodeBase64(string text)
		{
			// Malformed Base64 throws FormatException. Invalid UTF-8 bytes become replacement
			// characters rather than errors.
			byte[] bytes = Convert.FromBase64String(text);
			return System.Text.Encoding.UTF8.GetString(bytes);
		}

		internal static string DecodeBase64Safe(string text)
		{
			string result = text;
			try
			{
				result = PairParser.DecodeBase64(text);
			}
			catch (Exception)
			{
			}
			return result;
		}

		internal static string EncodeBase64(string text)
		{
			return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(text));
		}

		/// <summary>
		/// Aliases that forward to the methods above under other names.
		/// </summary>
		internal static TimeSpan ParseTimeSpanFromConfigurationString(string text) => ParseTimeSpan(text);

		internal static string SerializeTimeSpan(TimeSpan value) => FormatTimeSpan(value);

		internal static T ParseEnumFromConfigurationString<T>(string text) => ParseEnum<T>(text);

		internal static bool DestructureNameAndValue(string text, out string name, out string value) => SplitFirstWord(text, out name, out value);

		internal static bool SplitPair(string text, out string name, out string value) => SplitFirstWord(text, out name, out value);
	}
}
