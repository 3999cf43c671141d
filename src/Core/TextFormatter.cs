/*
 * String extension helpers: a custom hash, replacement with a chosen comparison, and matching a
 * string against several prefixes, suffixes or whole values. The matching helpers all go through
 * FindIndex, which returns the index of the first candidate the predicate accepts, or -1. Each
 * bool form tests that index with case ignored. Count labels are filled with string.Format in the
 * current culture.
 */
using System.Globalization;
using System.Linq;
using System.Text;
using System;
using System.Windows.Forms;
using DriveSnap;

namespace Core
{
	internal static class TextFormatter
	{
		internal static int ComputeHash(this string text)
		{
			// Two running hashes, each multiplying by 33 and then XOR-ing in a character, take
			// even- and odd-indexed characters in turn and stop at the end or at the first '\0'.
			// The result depends only on the characters, so it is the same in every run. For "a",
			// hash2 stays 5381 and hash1 becomes 177573 ^ 97 = 177604.
			int hash1 = 5381;
			int hash2 = hash1;
			for (int i = 0; i < text.Length && text[i] != '\0'; i += 2)
			{
				hash1 = ((hash1 << 5) + hash1 ^ (int)text[i]);
				if (i == text.Length - 1 || text[i + 1] == '\0')
				{
					break;
				}
				hash2 = ((hash2 << 5) + hash2 ^ (int)text[i + 1]);
			}
			return hash1 + hash2 * 1566083941;
		}

		internal static string ReplaceAll(this string text, string oldValue, string newValue, StringComparison comparison)
		{
			// Empty text or an empty oldValue returns text unchanged. An empty match would
			// otherwise never move start forward.
			if (text.Length == 0 || oldValue.Length == 0)
			{
				return text;
			}
			StringBuilder stringBuilder = new StringBuilder();
			int start = 0;
			int index;
			// Scanning resumes after each match, so inserted text is never rescanned: replacing
			// "aa" with "a" in "aaaa" gives "aa".
			while ((index = text.IndexOf(oldValue, start, comparison)) > -1)
			{
				stringBuilder.Append(text, start, index - start);
				stringBuilder.Append(newValue);
				start = index + oldValue.Length;
			}
			stringBuilder.Append(text, start, text.Length - start);
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Uses ordinal char comparison and returns false when no candidates are given.
		/// </summary>
		internal static bool ContainsAny(this string text, params char[] candidates)
		{
			for (int i = 0; i < candidates.Length; i++)
			{
				char[] chars = text.ToCharArray();
				for (int j = 0; j < chars.Length; j++)
				{
					char c = chars[j];
					if (candidates[i] == c)
					{
						return true;
					}
				}
			}
			return false;
		}

		internal static bool EqualsIgnoreCase(this string text, bool ignoreCase, string other)
		{
			// ignoreCase decides whether case counts. string.Compare uses the current culture, and
			// null equals only null.
			return string.Compare(text, other, ignoreCase) == 0;
		}

		internal static int IndexOfPrefix(this string text, bool ignoreCase, params string[] prefixes)
		{
			// Returns the index into prefixes of the first match: "Report.txt" with ignoreCase and
			// ("rep", "re") gives 0.
			return TextFormatter.FindIndex((string prefix) => text.StartsWith(prefix, ignoreCase, CultureInfo.CurrentCulture), prefixes);
		}

		internal static bool StartsWithAny(this string text, params string[] prefixes)
		{
			return TextFormatter.IndexOfPrefix(text, true, prefixes) >= 0;
		}

		internal static int IndexOfSuffix(this string text, bool ignoreCase, params string[] suffixes)
		{
			return TextFormatter.FindIndex((string suffix) => text.EndsWith(suffix, ignoreCase, CultureInfo.CurrentCulture), suffixes);
		}

		internal static bool EndsWithAny(this string text, params string[] suffixes)
		{
			return TextFormatter.IndexOfSuffix(text, true, suffixes) >= 0;
		}

		internal static int IndexOfEqual(this string text, bool ignoreCase, params string[] candidates)
		{
			return TextFormatter.FindIndex((string candidate) => TextFormatter.EqualsIgnoreCase(text, ignoreCase, candidate), candidates);
		}

		internal static bool EqualsAny(this string text, params string[] candidates)
		{
			return TextFormatter.IndexOfEqual(text, true, candidates) >= 0;
		}

		internal static int FindIndex(Func<string, bool> predicate, params string[] candidates)
		{
			for (int i = 0; i < candidates.Length; i++)
			{
				if (predicate(candidates[i]))
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// A newline goes between the two only when both text and line have content. A blank line
		/// is still appended as it is, and null text gives just the line.
		/// </summary>
		internal static string AppendLine(this string text, string line)
		{
			string result = text;
			if (!string.IsNullOrWhiteSpace(line) && !string.IsNullOrEmpty(text))
			{
				result += Environment.NewLine;
			}
			return result + line;
		}

		internal static string Truncate(this string text, int length)
		{
			return FileUtil.Truncate(text, length);
		}

		/// <summary>
		/// A count with its label; the label is a composite format holding the count as {0}.
		/// </summary>
		internal static string FormatCount(string label, int count)
		{
			return string.Format(CultureInfo.CurrentCulture, label, count);
		}

		internal static string Format(string label, int count) => FormatCount(label, count);

		internal static string Loc(string label, int count) => FormatCount(label, count);

		internal static string QuantLabel(string label, int count) => FormatCount(label, count);

		/// <summary>
		/// char.ToUpper uses the current culture; null or empty text gives an empty string.
		/// </summary>
		internal static string CapitalizeFirst(this string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return string.Empty;
			}
			return char.ToUpper(text[0]).ToString() + text.Substring(1);
		}
	}
}
