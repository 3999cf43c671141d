/*
 * Extension helpers that turn a DateTime into whole seconds or into display text through
 * UiText.gad or DateTimeFormatter; the last three methods forward to these.
 */
using System;
using a;

namespace Core
{
	internal static class DateFormatter
	{
		internal static long ToTotalSeconds(this DateTime value)
		{
			// Counts from DateTime.MinValue and truncates: 15,000,000 ticks (1.5 s) give 1.
			return (long)TimeSpan.FromTicks(value.Ticks).TotalSeconds;
		}

		internal static string ToDisplayString(this DateTime value)
		{
			return value.ToString(UiText.gad());
		}

		internal static string ToFriendlyString(this DateTime value)
		{
			return DateTimeFormatter.FormatDateOrEmpty(value);
		}

		internal static string FriendlyString(DateTime value) => ToFriendlyString(value);

		internal static string Format(DateTime value) => ToFriendlyString(value);

		internal static string FormatFull(DateTime value) => ToDisplayString(value);
	}
}
