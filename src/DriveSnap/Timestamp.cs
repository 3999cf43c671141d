/*
 * Exposes a fixed UTC build time, formatted by FormatBuildTime, and an executable name taken from
 * GeneratedValue.
 */
using System;

namespace DriveSnap
{
    public static class Timestamp
    {
        public static DateTime BuildAt { get { return new DateTime(637829295489354725L, DateTimeKind.Utc); } }
        public static string TimeStampedBy { get { return GeneratedValue.ExecutableName; } }
    }
}
