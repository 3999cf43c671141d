using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DriveSnap;
using DriveSnap.Providers;
using App.Archiving;
using App.Filtering;

namespace App.Archiving
{
	internal class LocationBase
	{
		/** @en_US The display name for this resource.<br/>The default is set to {@link #DefaultName()} unless explicitly changed. */
		internal string Name;
		private readonly string defaultName;
		/** @en_US Whether a stored connection should be used to reach this resource when it is not available. */
		internal bool UseResourceCredentials;
		/** @en_US Whether the device is connected. */
		internal bool IsAvailable;
		internal const char NullDriveLetter = '\0';
		protected const char FieldSeparator = '^';
		private const string NameKey = "name";
		private const string CreationTimeKey = "creationTime";
		private const string TimeAddedKey = "timeAdded";
		private const string UseResourceCredentialsKey = "useResourceCredentials";
		private const string PromptToMountKey = "promptToMount";
		private const string ExpandedKey = "expanded";
		private const string FolderKey = "folder";
		
		/** @en_US The name for this resource on the form.
		 * @return @en_US the display name */
		internal string DisplayName()
		{
			if (string.IsNullOrWhiteSpace(Name))
			{
				return DefaultName();
			}
			return Name;
		}
		
		internal string EscapedDisplayName()
		{
			string name = DisplayName();
			if (name.Contains(a.UiText.fto()))
			{
				name = a.UiText.ftg() + name + a.UiText.ftg();
			}
			return name;
		}
		/** @en_US The name used for this resource when no display name was set.
		 * @return @en_US the default name */
		internal virtual string DefaultName()
		{
			return defaultName;
		}
		
		internal List<SnapGroup> GetSnapGroups()
		{
			return Core.CollectionHelper<SnapGroup>.Snapshot(SnapGroups);
		}
		
		internal virtual bool TryConnect(bool refresh)
		{
			return true;
		}
		
		/** @en_US the resolved full path (including drive letters, server/port, etc. */
		internal virtual string LocationPath()
		{
			return null;
		}
		
		/** @en_US The drive or folder root of this resource, as shown in captions. */
		internal string DriveLetter()
		{
			return LocationPath();
		}
		
		/** @en_US Whether this resource has to be mounted before use */
		internal virtual bool NeedsMount()
		{
			return false;
		}
		
		/** @en_US Creation date and time of this resource, last time it was detected. */
		internal DateTime CreationTime = DateTime.MinValue;
		/** @en_US Timestamp that this resource was added to the program. */
		internal DateTime TimeAdded = DateTime.MinValue;
		/** @en_US Whether the user should be asked to connect this resource when it is not available. */
		internal bool PromptToMount = true;
		internal bool Expanded = true;
		/** @en_US The list of {@link SnapGroup} objects held by this resource. */
		internal List<SnapGroup> SnapGroups = new List<SnapGroup>();
		internal LocationBase()
		{
		}
		
		
		
		internal virtual string Serialize(bool includeGroups = true)
		{
			string text = (CreationTimeKey + KeyValueIO.keyValueBridge + Core.PairParser.FormatFileTime(CreationTime));
			text = text + FieldSeparator + TimeAddedKey + KeyValueIO.keyValueBridge + Core.PairParser.FormatFileTime(TimeAdded);
			text = text + FieldSeparator + UseResourceCredentialsKey + KeyValueIO.keyValueBridge + UseResourceCredentials.ToString();
			text = text + FieldSeparator + PromptToMountKey + KeyValueIO.keyValueBridge + PromptToMount.ToString();
			text = text + FieldSeparator + ExpandedKey + KeyValueIO.keyValueBridge + Expanded.ToString();
			if (!string.IsNullOrWhiteSpace(Name))
			{
				text = text + FieldSeparator + NameKey + KeyValueIO.keyValueBridge + Core.PairParser.EncodeBase64(Name);
			}
			if (includeGroups)
			{
				foreach (SnapGroup group in SnapGroups)
				{
					text = text + FieldSeparator + FolderKey + KeyValueIO.keyValueBridge + group.Serialize(true);
				}
			}
			return text;
		}
		
		
		internal LocationBase(string text)
		{
			foreach (string field in text.Split(new[]{FieldSeparator}))
			{
				string key;
				string value;
				if (Core.PairParser.SplitFirstWord(field, out key, out value))
				{
					if (key == NameKey)
					{
						Name = Core.PairParser.DecodeBase64(value);
					}
					else if (key == CreationTimeKey)
					{
						CreationTime = Core.PairParser.ParseFileTime(value);
					}
					else if (key == TimeAddedKey)
					{
						TimeAdded = Core.PairParser.ParseFileTime(value);
					}
					else if (key == UseResourceCredentialsKey)
					{
						UseResourceCredentials = Boolean.Parse(value);
					}
					else if (key == PromptToMountKey)
					{
						PromptToMount = Boolean.Parse(value);
					}
					else if (key == ExpandedKey)
					{
						Expanded = Boolean.Parse(value);
					}
					else if (key == FolderKey)
					{
						SnapGroup group = new SnapGroup(value);
						group.Location = this;
						SnapGroups.Add(group);
					}
				}
			}
		}
		
		
		/// <summary>
		/// Copies by serializing and parsing again; a type other than these three subclasses
		/// returns null.
		/// </summary>
		internal LocationBase Reconstruct(bool includeGroups = true)
		{
			LocationBase copy = null;
			string text = Serialize(includeGroups);
			if (this is RemovableVolume)
			{
				copy = new RemovableVolume(text);
			}
			else if (this is FolderLocation)
			{
				copy = new FolderLocation(text);
			}
			else if (this is FixedVolume)
			{
				copy = new FixedVolume(text);
			}
			return copy;
		}
		
		internal bool IsSameLocation(LocationBase other)
		{
			bool same = false;
			VolumeLocation thisVolume;
			VolumeLocation otherVolume;
			// Volumes match on both label and serial; folders match on path compared
			// case-insensitively and ignoring trailing backslashes; mixed kinds never match.
			if ((thisVolume = this as VolumeLocation) != null && (otherVolume = other as VolumeLocation) != null)
			{
				same = thisVolume.VolumeLabel == otherVolume.VolumeLabel && thisVolume.VolumeSerial == otherVolume.VolumeSerial;
			}
			else
			{
				FolderLocation thisFolder;
				if ((thisFolder = this as FolderLocation) != null)
				{
					FolderLocation otherFolder;
					if ((otherFolder = other as FolderLocation) != null)
					{
						same = thisFolder.FolderPath.TrimEnd('\\').ToLower() == otherFolder.FolderPath.TrimEnd('\\').ToLower();
					}
				}
			}
			return same;
		}
		
		internal LocationBase FindMatch(List<LocationBase> locations)
		{
			LocationBase match = null;
			foreach (LocationBase location in locations)
			{
				if (location.IsSameLocation(this))
				{
					match = location;
					break;
				}
			}
			return match;
		}
		
		internal SnapGroup AddSnapGroup(string basePath, bool save)
		{
			SnapGroup group = new SnapGroup();
			group.Location = this;
			group.BasePath = basePath;
			group.ApplyRetentionRuleAfterSnap = CacheManager.Settings.ApplyRetentionRule;
			group.RetentionRule = CacheManager.Settings.RetentionRule.Clone();
			lock (SnapGroups)
			{
				SnapGroups.Add(group);
			}
			if (save)
			{
				Core.ScheduleService.Enqueue(group);
			}
			return group;
		}
		
		internal SnapGroup FindSnapGroup(string path)
		{
			return this.SnapGroups.Find(group => string.Compare(group.FullPath(), path, true) == 0);
		}
		
		internal bool HasSnapGroup(string path)
		{
			return FindSnapGroup(path) != null;
		}
		
		internal bool WaitUntilAvailable(bool prompt = true, bool log = true)
		{
			bool available = true;
			// Refreshes once before the first check; each pass waits up to 1000 ms for the path,
			// and without prompting one failed check ends the loop and returns false.
			TryConnect(true);
			while (!Core.FileUtil.IsValidFolder(LocationPath(), 1000))
			{
				if (!prompt)
				{
					available = false;
					break;
				}
				string message = a.UiText.fwj() + EscapedDisplayName() + a.UiText.fwk();
				if (!MainForm.Instance.AskYesNo(MainForm.Instance, message))
				{
					available = false;
					if (!log)
					{
						break;
					}
					CacheManager.LogMessage(message + a.UiText.fwl(), false);
					break;
				}
				else
				{
					if (log)
					{
						CacheManager.LogMessage(message + a.UiText.fwm(), false);
					}
					TryConnect(true);
				}
			}
			return available;
		}
		
		internal bool Delete()
		{
			bool deleted = true;
			// Locks Sources then SnapGroups; SnapGroup.Delete then locks SnapGroups then
			// Snapshots, so the order stays the same throughout.
			lock (CacheManager.Sources)
			{
				lock (SnapGroups)
				{
					foreach (SnapGroup group in new List<SnapGroup>(this.SnapGroups))
					{
						// The non-short-circuit & makes every group attempt deletion even after
						// one fails; the location is removed from Sources only when all succeeded.
						deleted = group.Delete() & deleted;
					}
					deleted = deleted && CacheManager.Sources.Remove(this);
					if (deleted)
					{
						CacheManager.LogMessage(a.UiText.fwn() + EscapedDisplayName() + a.UiText.ezp(), false);
					}
				}
			}
			return deleted;
		}
	}
}
namespace App.Archiving
{
	internal class SnapGroup
	{
		private const char FieldSeparator = '¶';
		internal LocationBase Location;
		internal bool IsManual;
		/** @en_US Which rule should be used to decide which old snaps should be deleted */
		internal DriveSnap.SnapRetentionRule RetentionRule;
		internal bool IsCancelled;
		internal bool IsRunning;
		private const string BasePathKey = "basePath";
		private const string LastRunKey = "snapLastRun";
		private const string ExpandedKey = "expanded";
		private const string RetentionRuleKey = "snapRetentionRule";
		private const string ApplyRetentionRuleKey = "applyRetentionRuleAfterSnap";
		private const string SnapKey = "snap";
		private const string ScheduleKey = "schedule";
		internal ScanStatistics Stats;
		internal bool SnapCompleted;
		
		internal string EscapedPath()
		{
			string path = a.UiText.fal() + BasePath;
			if (path.Contains(a.UiText.fto()))
			{
				path = a.UiText.ftg() + path + a.UiText.ftg();
			}
			return path;
		}
		
		internal List<Snapshot> GetSnapshots()
		{
			return Core.CollectionHelper<Snapshot>.Snapshot(Snapshots);
		}
		
		/** @en_US The latest snap in this object's <see cref="Snapshots" />. */
		internal Snapshot LatestSnapshot()
		{
			lock (Snapshots)
			{
				List<Snapshot> snapshots = this.GetSnapshots();
				if (snapshots.Count > 0)
				{
					return snapshots.OrderBy(snapshot => snapshot.Timestamp).Last();
				}
			}
			return null;
		}
		
		/** @en_US Full path to the directory whose changes are being tracked */
		internal string FullPath()
		{
			string path = string.Empty;
			// Returns an empty string when the location has no resolved path, e.g. a volume whose
			// drive letter is unknown.
			if (!string.IsNullOrWhiteSpace(Location.LocationPath()))
			{
				path = Path.Combine(Location.LocationPath(), BasePath);
			}
			return path;
		}
		/** @en_US The path, relative to the location, of the directory whose changes are being tracked */
		internal string BasePath = string.Empty;
		/** @en_US The snaps created of this directory */
		internal List<Snapshot> Snapshots = new List<Snapshot>();
		internal List<ScheduleRule> Schedules = new List<ScheduleRule>();
		internal DateTime LastRun = DateTime.MinValue;
		internal bool Expanded = true;
		internal bool ApplyRetentionRuleAfterSnap = true;
		private object snapLock = new object();
		/** @en_US Time the current TakeSnapshot() call started, to time how long a snap takes. */
		internal DateTime SnapStartTime = DateTime.MinValue;
		internal SnapGroup()
		{
			
		}
		
		internal SnapGroup(string text)
		{
			foreach (string field in text.Split(FieldSeparator))
			{
				string key;
				string value;
				if (Core.PairParser.SplitFirstWord(field, out key, out value))
				{
					if (key == BasePathKey)
					{
						BasePath = Core.PairParser.DecodeBase64(value);
					}
					else if (key == LastRunKey)
					{
						LastRun = Core.PairParser.ParseDateTime(value);
					}
					else if (key == ExpandedKey)
					{
						Expanded = Boolean.Parse(value);
					}
					else if (key == RetentionRuleKey)
					{
						RetentionRule = DriveSnap.SnapRetentionRule.Parse(value);
					}
					else if (key == ApplyRetentionRuleKey)
					{
						ApplyRetentionRuleAfterSnap = Boolean.Parse(value);
					}
					else if (key == SnapKey)
					{
						Snapshot snapshot = new Snapshot(value);
						// Snapshots whose tree cannot be loaded are dropped while parsing, and a
						// second snapshot whose timestamp value matches one already added is
						// skipped, so duplicate entries in the saved text collapse to one.
						if (snapshot.CanLoadTree)
						{
							snapshot.SnapGroup = this;
							lock (Snapshots)
							{
								long timestampHash = Core.DateFormatter.ToTotalSeconds(snapshot.Timestamp);
								if (Snapshots.Find(existing => Core.DateFormatter.ToTotalSeconds(existing.Timestamp) == timestampHash) == null)
								{
									Snapshots.Add(snapshot);
								}
							}
						}
					}
					else if (key == ScheduleKey)
					{
						ScheduleRule schedule = new ScheduleRule(value);
						Schedules.Add(schedule);
					}
				}
			}
		}
		
		internal string Serialize(bool includeSnapshots = true)
		{
			string text = string.Empty;
			text = text + FieldSeparator + BasePathKey + KeyValueIO.keyValueBridge + Core.PairParser.EncodeBase64(BasePath);
			text = text + FieldSeparator + LastRunKey + KeyValueIO.keyValueBridge + Core.PairParser.FormatDateTime(LastRun);
			text = text + FieldSeparator + ExpandedKey + KeyValueIO.keyValueBridge + Expanded.ToString();
			text = text + FieldSeparator + RetentionRuleKey + KeyValueIO.keyValueBridge + RetentionRule.Serialize();
			text = text + FieldSeparator + ApplyRetentionRuleKey + KeyValueIO.keyValueBridge + ApplyRetentionRuleAfterSnap.ToString();
			foreach (ScheduleRule schedule in Schedules)
			{
				text = text + FieldSeparator + ScheduleKey + KeyValueIO.keyValueBridge + schedule.Serialize();
			}
			if (includeSnapshots)
			{
				lock (Snapshots)
				{
					foreach (Snapshot snapshot in Snapshots)
					{
						text = text + FieldSeparator + SnapKey + KeyValueIO.keyValueBridge + snapshot.Serialize();
					}
				}
			}
			return text;
		}
		
		internal SnapGroup Clone(bool includeSnapshots = true)
		{
			return new SnapGroup(Serialize(includeSnapshots));
		}
		
		/** @en_US Creates a snap of the entire directory (recursively) for this group.<br/>
		 * This is a long operation.
		 * @return The new {@link Snapshot} object if one was created, or 'null' if not */
		internal Snapshot TakeSnapshot()
		{
			lock (snapLock)
			{
				if (IsCancelled)
				{
					return this.EndSnapshot(null);
				}
				CacheManager.LogMessage(a.UiText.fxa() + (IsManual ? a.UiText.fxb() : a.UiText.epi()) + a.UiText.fxc() + Location.EscapedDisplayName() + a.UiText.fxd() + EscapedPath() + a.UiText.ezp(), true);
				if (MainForm.CanShowBalloon() && IsManual)
				{
					MainForm.Instance.ShowBalloon(a.UiText.fxe() + Environment.NewLine + a.UiText.fju() + Location.DisplayName() + a.UiText.fal() + BasePath, ToolTipIcon.Info, false);
				}
				// Gives up if the location cannot be reached (optionally after prompting the user)
				// or the group's own folder does not appear within 2000 ms.
				if (!Location.WaitUntilAvailable(Location.PromptToMount, true) || !Core.FileUtil.IsValidFolder(FullPath(), 2000))
				{
					CacheManager.LogMessage(a.UiText.fwj() + Location.EscapedDisplayName() + a.UiText.fxd() + EscapedPath() + a.UiText.fxf(), true);
					return this.EndSnapshot(null);
				}
				// Waits until at least one second has passed since the latest snapshot time before
				// scanning, polling once a second, so a snap does not start while the cache is
				// being used.
				while (CacheManager.GetLatestSnapshotTime() > DateTime.Now.AddSeconds(-1.0))
				{
					Thread.Sleep(1000);
				}
				Snapshot snapshot = null;
				try
				{
					SnapStartTime = DateTime.Now;
					FileSystemNode tree = new FileSystemNode(new DirectoryInfo(FullPath()), ref IsCancelled, Stats);
					// Cancellation is checked after the long tree scan and again after the
					// snapshot is built and saved; returning early here discards the new snapshot
					// before it is added to Snapshots.
					if (IsCancelled)
					{
						return this.EndSnapshot(null);
					}
					snapshot = new Snapshot(tree);
					snapshot.SnapGroup = this;
					if (IsCancelled)
					{
						return this.EndSnapshot(null);
					}
					snapshot.Stats = Stats;
					snapshot.Stats.ElapsedTime = DateTime.Now - SnapStartTime;
					lock (Snapshots)
					{
						Snapshots.Add(snapshot);
					}
					CacheManager.LogMessage((IsManual ? a.UiText.fxh() : a.UiText.fxg()) + a.UiText.fxi() + Location.EscapedDisplayName() + a.UiText.fxd() + EscapedPath() + a.UiText.ezp(), true);
					if (ApplyRetentionRuleAfterSnap)
					{
						// Pruning runs only after the new snapshot has been added, so the
						// retention rule sees it together with the older ones.
						int pruned = CountSnapshotsToPrune(false);
						if (pruned > 0)
						{
							CacheManager.LogMessage(a.UiText.fxj() + Core.TextFormatter.FormatCount(a.UiText.flb(), pruned) + a.UiText.fxk() + RetentionRule.GetDescription() + a.UiText.ftg(), false);
						}
					}
					SnapCompleted = true;
				}
				catch (Exception ex)
				{
					snapshot = null;
					CacheManager.LogMessage(a.UiText.fxl() + ex.Message + a.UiText.ftg(), true);
				}
				return this.EndSnapshot(snapshot);
			}
		}
		
		private Snapshot EndSnapshot(Snapshot snapshot)
		{
			IsRunning = false;
			if (MainForm.CanShowBalloon() && IsManual)
			{
				MainForm.Instance.ShowBalloon(a.UiText.fxm() + (SnapCompleted ? a.UiText.fxo() : a.UiText.fxn()) + a.UiText.fxp() + Environment.NewLine + a.UiText.fju() + Location.DisplayName() + a.UiText.fal() + BasePath, ToolTipIcon.Info, false);
			}
			return snapshot;
		}
		
		/// <summary>
		/// With countOnly true nothing is deleted and the number of snapshots the rule would drop
		/// is returned; otherwise only the ones actually deleted are counted, so snapshots still
		/// being saved are skipped and not counted.
		/// </summary>
		internal int CountSnapshotsToPrune(bool countOnly)
		{
			int count = 0;
			try
			{
				// Expired snapshots are collected first and deleted after the lock is released,
				// because TryDelete removes entries from Snapshots, which cannot change while it
				// is being enumerated.
				List<Snapshot> expired = new List<Snapshot>();
				lock (Snapshots)
				{
					foreach (Snapshot snapshot in Snapshots)
					{
						if (!RetentionRule.ShouldRetain(snapshot))
						{
							expired.Add(snapshot);
						}
					}
				}
				if (!countOnly)
				{
					foreach (Snapshot snapshot in expired)
					{
						if (snapshot.TryDelete())
						{
							count++;
						}
					}
				}
				else
				{
					count = expired.Count;
				}
			}
			catch (Exception ex)
			{
				CacheManager.LogMessage(a.UiText.fxq() + Location.EscapedDisplayName() + a.UiText.fxr() + EscapedPath() + a.UiText.fxs() + ex.Message + a.UiText.ftg(), false);
			}
			return count;
		}
		
		/** @en_US Delete this backup source completely. */
		internal bool Delete()
		{
			lock (Location.SnapGroups)
			{
				lock (Snapshots)
				{
					bool deleted = true;
					foreach (Snapshot snapshot in new List<Snapshot>(Snapshots))
					{
						// Every snapshot is tried even if an earlier one fails; the group is
						// removed from its location only when all were deleted.
						deleted = snapshot.TryDelete() & deleted;
					}
					deleted = deleted && Location.SnapGroups.Remove(this);
					if (deleted)
					{
						CacheManager.LogMessage(a.UiText.fxt() + Location.EscapedDisplayName() + a.UiText.fxu() + EscapedPath() + a.UiText.ezp(), false);
					}
					return deleted;
				}
			}
		}
	}
}
namespace App.Archiving
{
	internal class Snapshot
	{
		private const char FieldSeparator = '§';
		internal SnapGroup SnapGroup;
		private FileSystemNode tree;
		/** @en_US Checksum of the saved file structure */
		internal byte[] BlobHash;
		internal ScanStatistics Stats;
		private int useCount;
		private const string TimestampKey = "timestamp";
		private const string BlobHashKey = "blobHash";
		private const string StatsKey = "snapStats";
		private int saveCount;
		
		/** @en_US Returns a string with the current date/time that this snap object was created */
		internal string TimestampText()
		{
			return Core.DateFormatter.ToFriendlyString(Timestamp);
		}
		
		/** @en_US Returns the file name of this snap. */
		internal string FileName()
		{
			// The file name is derived from the timestamp's ticks, so two snapshots with identical
			// timestamps would share a file.
			return Timestamp.Ticks.ToString() + a.UiText.fxv();
		}
		
		/** @en_US Unloads the FileSnap (releasing memory). To be done when no longer needed. */
		internal bool UnloadTree(bool collect = true)
		{
			if (CanLoadTree && tree != null)
			{
				tree = null;
				if (collect)
				{
					GC.Collect();
				}
			}
			return CanLoadTree;
		}
		
		/** @en_US Load the FileSnap */
		private bool LoadTree()
		{
			if (CanLoadTree)
			{
				// CanLoadTree is cleared before the load and set back when the checksum matches,
				// so a missing file or a checksum mismatch leaves the tree permanently unloadable
				// and later Tree() calls return null without retrying. An exception is logged and
				// lets a later call try again.
				CanLoadTree = false;
				try
				{
					lock (this)
					{
						byte[] hash;
						FileSystemNode loaded = FileSystemNode.Load(FilePath(), out hash);
						if (loaded != null)
						{
							// The stored checksum and the one computed from the file must match in
							// length and bytes; a mismatch is logged and the loaded tree is
							// discarded rather than used.
							int length = this.BlobHash.Length;
							if (hash.Length != length || !Core.FileUtil.BytesEqual(hash, this.BlobHash, length))
							{
								CacheManager.LogMessage(a.UiText.fxw() + loaded.GetNamePath() + a.UiText.fmh() + TimestampText() + a.UiText.fxx(), false);
							}
							else
							{
								tree = loaded;
								CanLoadTree = true;
								GC.Collect();
							}
						}
						else
						{
							CacheManager.LogMessage(a.UiText.fxw() + FilePath() + a.UiText.fmh() + TimestampText() + a.UiText.fxy(), false);
						}
					}
				}
				catch (Exception ex) {
					CacheManager.LogMessage(a.UiText.fxw() + FilePath() + a.UiText.gzd() + ex.Message, false);
					CanLoadTree = true;
				}
			}
			return CanLoadTree;
		}
		
		/** @en_US The snapshot full path filename */
		internal string FilePath()
		{
			return Path.Combine(CacheManager.GetFilesFolder(), FileName());
		}
		
		/** @en_US Size in bytes of the snapshot's compressed file structure and other snap information file */
		internal long FileSize()
		{
			// A negative value means not yet measured; the size is read once and cached, and stays
			// -1 if the file does not appear within 500 ms or cannot be read.
			if (fileSize < 0L)
			{
				string path = FilePath();
				if (Core.FileUtil.IsValidFile(path, 500))
				{
					try
					{
						fileSize = new FileInfo(path).Length;
					}
					catch (Exception) {
					}
				}
			}
			return fileSize;
		}
		
		/** @en_US If this snap's contents were decompressed in memory, how much will it use up? */
		internal long EstimatedMemorySize()
		{
			// Assumes the in-memory tree takes about four times the file size, e.g. a 25 MB file
			// is estimated at 100 MB.
			return 4L * FileSize();
		}
		
		/** @en_US Gets the file tree. Loads on first use, then reused. */
		internal FileSystemNode Tree()
		{
			if (CanLoadTree && tree == null)
			{
				this.LoadTree();
			}
			return tree;
		}
		
		/** @en_US Whether this snap is currently in use */
		internal bool IsReferenced()
		{
			lock (this)
			{
				return useCount > 0;
			}
		}
		
		internal bool IsTreeLoaded()
		{
			return tree != null;
		}
		
		/** @en_US Returns the timestamp this snap was last released or incremented. This is used to figure out how long snaps have been in memory, and release them if too long. */
		internal DateTime LastAccess()
		{
			lock (this)
			{
				return lastAccess;
			}
		}
		
		/** @en_US Increments or decrements the usage count of this snap.
		 * @param increment Whether to increment (true) or decrement (false) the usage count
		 * @return The usage count */
		internal int UpdateReferenceCount(bool increment)
		{
			bool released = false;
			lock (this)
			{
				// Each increment must be matched by a decrement; the count is clamped at zero, so
				// extra decrements do not go negative.
				if (increment)
				{
					useCount++;
					lastAccess = DateTime.Now;
				}
				else if (--useCount <= 0)
				{
					useCount = 0;
					lastAccess = DateTime.Now;
					released = true;
				}
			}
			// The cache trim runs outside the lock, only when the last user released the snapshot.
			if (released)
			{
				CacheManager.TrimMemoryCache();
			}
			return useCount;
		}
		
		/** @en_US Saves the file tree of the snapshot and sets its checksum */
		private void ComputeBlobHash()
		{
			Tree().SaveTo(FilePath(), out BlobHash);
			GC.Collect();
		}
		internal readonly DateTime Timestamp = DateTime.MinValue;
		/** @en_US Directory file structure xml file size */
		private long fileSize = -1L;
		/** @en_US Timestamp used to manage whether to unload the xml structure file from memory. If a snap (folder) has not been accessed for "x" time, release it's FileSnap. */
		private DateTime lastAccess = DateTime.MinValue;
		/** @en_US Whether the snapshot's file tree can be loaded */
		internal bool CanLoadTree = true;
		
		internal Snapshot()
		{
			Timestamp = DateTime.Now;
		}
		
		/// <summary>
		/// Building from a scanned tree writes the tree file right away and records its checksum in
		/// BlobHash, so the snapshot is on disk before it is added to a group.
		/// </summary>
		internal Snapshot(FileSystemNode root) : this()
		{
			this.tree = root;
			tree.CalculateLength();
			ComputeBlobHash();
		}
		
		internal Snapshot(string text)
		{
			foreach (string field in text.Split(FieldSeparator))
			{
				string key;
				string value;
				if (Core.PairParser.SplitFirstWord(field, out key, out value))
				{
					if (key == TimestampKey)
					{
						Timestamp = Core.PairParser.ParseFileTime(value);
					}
					else if (key == BlobHashKey)
					{
						BlobHash = Core.PairParser.ParseBase64(value);
					}
					else if (key == StatsKey)
					{
						Stats = new ScanStatistics(value);
					}
				}
			}
		}
		
		internal string Serialize()
		{
			return string.Empty + TimestampKey + KeyValueIO.keyValueBridge + Core.PairParser.FormatFileTime(Timestamp) + FieldSeparator + BlobHashKey + KeyValueIO.keyValueBridge + Core.PairParser.FormatBase64(BlobHash) + FieldSeparator + StatsKey + KeyValueIO.keyValueBridge + Stats.Serialize();
		}
		
		/** @en_US Whether saving to disk is currently in progress or scheduled */
		internal bool IsInUse()
		{
			bool inUse = false;
			lock (this)
			{
				inUse = this.saveCount > 0;
			}
			return inUse;
		}
		/** @en_US Increments or decrements my save usage count, which is used to decide whether a snap can be unloaded from memory during saving to disk.
		 * @return Whether the snap is still in use for saving */
		internal bool SetInUse(bool inUse)
		{
			lock (this)
			{
				if (inUse)
				{
					saveCount++;
				}
				else if (saveCount > 0)
				{
					saveCount--;
				}
				return this.saveCount > 0;
			}
		}
		
		/** @en_US Deletes the files of this snapshot. */
		internal bool TryDelete()
		{
			bool deleted;
			lock (SnapGroup.Snapshots)
			{
				deleted = false;
				if (SnapGroup.Snapshots.Contains(this))
				{
					lock (this)
					{
						// A snapshot whose save count is above zero is never deleted; the refusal
						// is logged and false is returned.
						if (IsInUse())
						{
							CacheManager.LogMessage(a.UiText.fxt() + SnapGroup.Location.EscapedDisplayName() + a.UiText.fyf() + SnapGroup.EscapedPath() + a.UiText.fyg() + TimestampText() + a.UiText.fyh(), false);
						}
						else
						{
							// The snapshot is removed from its group only after its file was
							// deleted, so a failed file delete leaves the entry listed.
							deleted = Core.FileUtil.DeleteFile(FilePath(), true);
							if (deleted)
							{
								deleted = SnapGroup.Snapshots.Remove(this);
							}
							if (deleted)
							{
								CacheManager.LogMessage(a.UiText.fxt() + SnapGroup.Location.EscapedDisplayName() + a.UiText.fyf() + SnapGroup.EscapedPath() + a.UiText.fyi() + TimestampText() + a.UiText.ezp(), false);
							}
						}
					}
				}
			}
			return deleted;
		}
		
		internal int CountNewer()
		{
			int count = 0;
			foreach (Snapshot snapshot in this.SnapGroup.Snapshots)
			{
				if (snapshot.Timestamp > Timestamp)
				{
					count++;
				}
			}
			return count;
		}
		
		internal double NewerSizeMegabytes()
		{
			double size = 0.0;
			foreach (Snapshot snapshot in this.SnapGroup.Snapshots)
			{
				if (snapshot.Timestamp > Timestamp)
				{
					size += snapshot.FileSize();
				}
			}
			// Converts bytes to megabytes with 1048576 bytes per MB, e.g. 3145728 bytes gives 3.0.
			return size / 1048576.0;
		}
		
		internal Snapshot Clone()
		{
			return new Snapshot(Serialize());
		}
		/** @en_US Returns a list of every directory path (strings) under this snap. */
		internal AutoCompleteStringCollection AutoCompletePaths()
		{
			AutoCompleteStringCollection paths = new AutoCompleteStringCollection();
			AddDirectoryPaths(paths, this.Tree());
			return paths;
		}
		
		private void AddDirectoryPaths(AutoCompleteStringCollection paths, FileSystemNode node)
		{
			if (node != null && node.Children != null)
			{
				foreach (FileSystemNode child in node.Children)
				{
					if (child.IsDirectory())
					{
						paths.Add(child.GetFullPath());
						AddDirectoryPaths(paths, child);
					}
				}
			}
		}
	}
}
namespace App.Archiving
{
	internal class SnapshotEventArgs : EventArgs
	{
		private readonly Snapshot snapshot;
		
		internal SnapshotEventArgs(Snapshot snapshot)
		{
			this.snapshot = snapshot;
		}
		
		internal Snapshot Snapshot()
		{
			return snapshot;
		}
	}
}
namespace DriveSnap.Providers
{
	internal class VolumeLocation : LocationBase
	{
		/** @en_US Drive letter. 0 if not known. */
		internal char DriveLetter;
		internal UInt32 VolumeSerial;
		private const string VolumeLabelKey = "volumeLabel";
		private const string VolumeSerialKey = "volumeSerial";
		
		internal override string LocationPath()
		{
			if (DriveLetter == NullDriveLetter)
			{
				return string.Empty;
			}
			return string.Format(a.UiText.frl(), DriveLetter);
		}
		/** @en_US Drive's shown label (eg; 'BACKUP') */
		internal string VolumeLabel = string.Empty;
		internal VolumeLocation()
		{
		}
		
		internal VolumeLocation(string text) : base(text)
		{
			foreach (string field in text.Split(FieldSeparator))
			{
				string key;
				string value;
				if (Core.PairParser.SplitFirstWord(field, out key, out value))
				{
					if (key == VolumeLabelKey)
					{
						VolumeLabel = value;
					}
					else if (key == VolumeSerialKey)
					{
						// The serial is stored as hexadecimal, so it is parsed with HexNumber to
						// match how it is written.
						VolumeSerial = UInt32.Parse(value, System.Globalization.NumberStyles.HexNumber);
					}
				}
			}
		}
		
		internal override string Serialize(bool includeGroups = true)
		{
			string text = base.Serialize(includeGroups);
			// The separator is added only when the base text is not blank, before the volume's own
			// fields.
			if (!string.IsNullOrWhiteSpace(text))
			{
				text = (text + FieldSeparator);
			}
			text = text + VolumeLabelKey + KeyValueIO.keyValueBridge + VolumeLabel;
			text = text + FieldSeparator + VolumeSerialKey + KeyValueIO.keyValueBridge + VolumeSerial.ToString(a.UiText.epl());
			return text;
		}
	}
}
namespace App.Filtering
{
	internal class FixedVolume : VolumeLocation
	{
		
		internal override string DefaultName()
		{
			if (string.IsNullOrWhiteSpace(VolumeLabel))
			{
				return string.Format(a.UiText.ieu(), VolumeSerial);
			}
			return VolumeLabel ?? a.UiText.epi();
		}
		
		internal override bool NeedsMount()
		{
			return false;
		}
		
		internal override bool TryConnect(bool refresh = true)
		{
			if (refresh)
			{
				VolumeLookup.Refresh();
			}
			VolumeIdentity volume = VolumeLookup.Find(this.VolumeSerial);
			IsAvailable = volume != null;
			DriveLetter = IsAvailable ? volume.GetDriveLetter() : NullDriveLetter;
			return IsAvailable;
		}
		
		internal FixedVolume()
		{
		}
		
		internal FixedVolume(string text) : base(text)
		{
			ResolveDriveLetter();
		}
		
		internal override string Serialize(bool includeGroups = true)
		{
			return base.Serialize(includeGroups);
		}
		
		private void ResolveDriveLetter()
		{
			try
			{
				DriveLetter = NullDriveLetter;
				// Looks up the drive first by serial and falls back to the label only when that
				// found nothing; lookup failures are swallowed and leave the drive letter at zero.
				if (VolumeSerial != 0)
				{
					VolumeIdentity bySerial = VolumeLookup.Find(VolumeSerial);
					if (bySerial != null)
					{
						DriveLetter = bySerial.GetDriveLetter();
					}
				}
				if (DriveLetter == NullDriveLetter && !string.IsNullOrWhiteSpace(VolumeLabel))
				{
					VolumeIdentity byLabel = VolumeLookup.FindByLabel(VolumeLabel);
					if (byLabel != null)
					{
						DriveLetter = byLabel.GetDriveLetter();
					}
				}
				if (DriveLetter != NullDriveLetter)
				{
					CreationTime = File.GetCreationTime(LocationPath());
				}
			}
			catch (Exception)
			{
			}
		}
	}
}
namespace App.Filtering
{
	internal class RemovableVolume : VolumeLocation
	{
		/** @en_US Whether this is a removable device */
		internal bool Removable;
		private const string RemovableKey = "removable";
		private const string SerialNumberKey = "serialNumber";
		
		internal override string DefaultName()
		{
			if (string.IsNullOrWhiteSpace(SerialNumber))
			{
				return (LocationPath() + a.UiText.iev());
			}
			return SerialNumber ?? a.UiText.epi();
		}
		
		internal override bool NeedsMount()
		{
			// A removable volume whose Removable flag is false reports that it needs mounting.
			return !Removable;
		}
		/** @en_US The device's serial number. Can be used to recognize the device if letters are changed or are randomly assigned by Windows. */
		internal string SerialNumber = string.Empty;
		internal RemovableVolume()
		{
		}
		
		internal RemovableVolume(string text) : base(text)
		{
			foreach (string field in text.Split(FieldSeparator))
			{
				string key;
				string value;
				if (Core.PairParser.SplitFirstWord(field, out key, out value))
				{
					if (key == RemovableKey)
					{
						Removable = Boolean.Parse(value);
					}
					else if (key == SerialNumberKey)
					{
						SerialNumber = value;
					}
				}
			}
			// The drive letter is resolved only when a serial number was stored; otherwise it
			// stays zero until TryConnect.
			if (!string.IsNullOrWhiteSpace(SerialNumber))
			{
				VolumeIdentity volume = VolumeLookup.Find(SerialNumber, this.VolumeSerial);
				if (volume != null)
				{
					DriveLetter = volume.GetDriveLetter();
				}
			}
		}
		
		internal override string Serialize(bool includeGroups = true)
		{
			string text = base.Serialize(includeGroups);
			if (!string.IsNullOrWhiteSpace(text))
			{
				text = (text + FieldSeparator);
			}
			text = text + RemovableKey + KeyValueIO.keyValueBridge + Removable.ToString();
			text = text + FieldSeparator + SerialNumberKey + KeyValueIO.keyValueBridge + SerialNumber;
			return text;
		}
		
		internal override bool TryConnect(bool refresh = true)
		{
			if (refresh)
			{
				VolumeLookup.Refresh();
			}
			VolumeIdentity volume = VolumeLookup.Find(this.SerialNumber, this.VolumeSerial);
			IsAvailable = volume != null;
			DriveLetter = volume != null ? volume.GetDriveLetter() : NullDriveLetter;
			return IsAvailable;
		}
	}
}
namespace DriveSnap.Providers
{
	internal class FolderLocation : LocationBase
	{
		internal string FolderPath;
		private const string PathKey = "path";
		/** @en_US The share's display name, as typed in the share dialogs. */
		internal string HiddenName { set { Name = value; } }
		
		internal override string DefaultName()
		{
			return FolderPath ?? a.UiText.epi();
		}
		
		internal override string LocationPath()
		{
			return FolderPath + a.UiText.fal();
		}
		
		internal override bool NeedsMount()
		{
			return false;
		}
		
		internal override bool TryConnect(bool refresh = true)
		{
			IsAvailable = Core.FileUtil.IsValidFolder(FolderPath);
			// When the folder is not reachable and stored credentials are allowed, a matching
			// connection is opened and availability is checked once more.
			if (!IsAvailable && UseResourceCredentials)
			{
				NetworkConnection connection = CacheManager.FindShortcutForText(FolderPath);
				if (connection != null && connection.Connect(false))
				{
					IsAvailable = Core.FileUtil.IsValidFolder(FolderPath);
				}
			}
			return IsAvailable;
		}
		
		internal FolderLocation()
		{
		}
		
		internal override string Serialize(bool includeGroups = true)
		{
			string text = base.Serialize(includeGroups);
			if (!string.IsNullOrWhiteSpace(text))
			{
				text = (text + FieldSeparator);
			}
			text = text + PathKey + KeyValueIO.keyValueBridge + Core.PairParser.EncodeBase64(FolderPath);
			return text;
		}
		
		internal FolderLocation(string text) : base(text)
		{
			foreach (string field in text.Split(FieldSeparator))
			{
				string key;
				string value;
				if (Core.PairParser.SplitFirstWord(field, out key, out value))
				{
					if (key == PathKey)
					{
						FolderPath = Core.PairParser.DecodeBase64(value);
					}
				}
			}
			// The creation time is refreshed from disk only when the folder is reachable; errors
			// keep the stored value.
			if (TryConnect(true))
			{
				try
				{
					CreationTime = File.GetCreationTime(LocationPath());
				}
				catch (Exception)
				{
				}
			}
		}
	}
}
namespace App.Archiving
{
	internal class LocationEventArgs : EventArgs
	{
		private readonly LocationBase location;
		
		internal LocationEventArgs(LocationBase location)
		{
			this.location = location;
		}
		
		internal LocationBase Location()
		{
			return location;
		}
	}
	
	internal abstract class EntryBase
	{
		/** @en_US For a message/update, the file system object being sent */
		internal virtual FileSystemNode GetTree()
		{
			return null;
		}
		/** @en_US Whether this is an add/copy job */
		internal bool IsLeftSide()
		{
			Type type = this.GetType();
			// Matches exact types only, so any further subclass of these entries would not count
			// as a side.
			return type == typeof(App.Filtering.LeftEntry) || type == typeof(App.Filtering.LeftFileEntry) || type == typeof(App.Filtering.LeftDirectoryEntry);
		}
		/** @en_US Whether this is a remove job */
		internal bool IsRightSide()
		{
			Type type = this.GetType();
			return type == typeof(App.Filtering.RightEntry) || type == typeof(App.Filtering.RightFileEntry) || type == typeof(App.Filtering.RightDirectoryEntry);
		}
		/** @en_US Whether this is a changed-file job */
		internal bool IsComparison()
		{
			return this.GetType() == typeof(DriveSnap.Providers.ComparisonEntry);
		}
		
		internal bool IsSideEntry()
		{
			Type type = this.GetType();
			return type == typeof(App.Filtering.LeftEntry) || type == typeof(App.Filtering.RightEntry);
		}
	}
}
namespace DriveSnap.Providers
{
	internal class TreeEntry : EntryBase
	{
		/** @en_US Either the addition (new/copied) or deleted file/directory */
		internal FileSystemNode Tree;
		
		internal override FileSystemNode GetTree()
		{
			return Tree;
		}
	}
}
namespace App.Filtering
{
	internal class DirectoryEntry : TreeEntry
	{
		internal List<TreeEntry> Children = new List<TreeEntry>();
	}
	
	internal class LeftDirectoryEntry : DirectoryEntry
	{
		
	}
	
	internal class RightDirectoryEntry : DirectoryEntry
	{
		
	}
	
	internal class LeftFileEntry : TreeEntry
	{
		
	}
	
	internal class RightFileEntry : TreeEntry
	{
		
	}
	
	internal class LeftEntry : TreeEntry
	{
		
	}
	
	internal class RightEntry : TreeEntry
	{
		
	}
}
namespace DriveSnap.Providers
{
	internal class ComparisonEntry : EntryBase
	{
		internal LeftEntry Left;
		internal RightEntry Right;
		
		internal override FileSystemNode GetTree()
		{
			// Returns only the left tree; Left must be set before this is called.
			return Left.Tree;
		}
		
		/** @en_US Compares this new (add) and removed (delete) pair to compare them for a match. No matches would be a complete removal and new file creation (or copy add). */
		internal bool IsEqualTo(SnapFileEquality equality)
		{
			return FileSystemNode.IsEquivalentTo(Left.Tree, Right.Tree, equality);
		}
	}
}
namespace App.Archiving
{
	internal class EntryEventArgs : EventArgs
	{
		private readonly EntryBase entry;
		
		internal EntryEventArgs(EntryBase entry)
		{
			this.entry = entry;
		}
		
		internal EntryBase Entry()
		{
			return entry;
		}
	}
}
