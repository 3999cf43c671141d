using a;
using Core;
using System;
using DriveSnap;

namespace App.Archiving
{
	/// <summary>
	/// A snapshot profile.
	/// </summary>
	internal class ScanStatistics
	{
		/// <summary>
		/// Total files recorded.
		/// </summary>
		internal Int32 FileCount;

		/// <summary>
		/// Total folders recorded.
		/// </summary>
		internal Int32 FolderCount;

		/// <summary>
		/// Total space used by recorded files (BYTES).
		/// </summary>
		internal Int64 TotalLength;

		/// <summary>
		/// Total elapsed time while taking this snapshot.
		/// </summary>
		internal TimeSpan ElapsedTime = TimeSpan.MinValue;

		/// <summary>
		/// Constructor.
		/// </summary>
		internal ScanStatistics()
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		internal ScanStatistics(string profile)
		{
			// The profile is a list of key/value pairs separated by '$'; parts that fail to parse
			// and unknown keys are skipped.
			string[] parts = profile.Split('$');
			int index = 0;
			string key;
			string value;
			while (index < parts.Length)
			{
				string part = parts[index];
				if (PairParser.SplitFirstWord(part, out key, out value))
				{
					if (key == UiText.fyn())
					{
						// Int32.Parse throws on a malformed or out-of-range number for a known
						// key.
						FileCount = Int32.Parse(value);
					}
					else if (key == UiText.fyo())
					{
						FolderCount = Int32.Parse(value);
					}
					else if (key == UiText.fyp())
					{
						TotalLength = Int64.Parse(value);
					}
					else if (key == UiText.fyq())
					{
						ElapsedTime = PairParser.ParseTimeSpan(value);
					}
				}
				index++;
			}
		}

		/// <summary>
		/// Converts the contents of this object to a profile string.
		/// </summary>
		internal string Serialize()
		{
			// This must produce the keys the string constructor looks for, so both sides have to
			// change together.
			return string.Concat(new string[]
			{
				string.Empty,
				UiText.fyn() + KeyValueIO.keyValueBridge,
				FileCount.ToString(),
				"$" + UiText.fyo() + KeyValueIO.keyValueBridge,
				FolderCount.ToString(),
				"$" + UiText.fyp() + KeyValueIO.keyValueBridge,
				TotalLength.ToString(),
				"$" + UiText.fyq() + KeyValueIO.keyValueBridge,
				PairParser.FormatTimeSpan(ElapsedTime)
			});
		}
	}
}
