/*
 * Finds groups of duplicate files across the chosen subtrees of a set of snapshots, running as a
 * Job that Scan starts. A first tree walk hashes a signature string for each file. The signature
 * holds the name, the length and the optional fields selected by the equality flags. Hashes that
 * occur at least twice are recorded, either from one sorted list or, when the file count is large,
 * through a BlockIndex. A second walk collects files with a repeated hash into candidatesByKey,
 * and a final pass splits each bucket by full signature, drops singletons and moves extra groups
 * to keys from FindGap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using App.Archiving;
using DriveSnap;
using a;

namespace Core
{
	internal class DuplicateFinder : Job
	{
		/// <summary>
		/// The items to scan; each item's Note is passed to FindChild to locate the start node in
		/// its record's tree.
		/// </summary>
		private List<SnapItem> snapItems;
		private SnapFileEquality equalityCriteria;
		/// <summary>
		/// Chooses between the BlockIndex path and the single sorted hash list.
		/// </summary>
		private bool useHashBlocks;

		/// <summary>
		/// Every first-pass hash; it is filled when blocks are not used, and also in debug mode.
		/// </summary>
		private List<int> hashes = new List<int>();

		private BlockIndex hashBlocks = new BlockIndex();
		/// <summary>
		/// Hashes seen at least twice in the first pass; the second pass keeps only files whose
		/// hash is in this set.
		/// </summary>
		private HashSet<int> repeatedHashes = new HashSet<int>();

		/// <summary>
		/// Result: duplicate groups keyed by hash, or by a FindGap key for groups split off in the
		/// final pass.
		/// </summary>
		internal Dictionary<int, List<FileListItem>> candidatesByKey = new Dictionary<int, List<FileListItem>>();

		internal SnapFileEquality GetEquality()
		{
			return equalityCriteria;
		}

		private void SetEquality(SnapFileEquality value)
		{
			equalityCriteria = value;
		}

		/// <summary>
		/// Threshold in files: a tenth of MemoryLimit, at least 10, times 1024*1024/8. Example:
		/// MemoryLimit 200 gives 20, and 20*1048576/8 = 2,621,440 files.
		/// </summary>
		private int GetBlockThreshold()
		{
			long megabytes = CacheManager.Settings.MemoryLimit / 10L;
			if(megabytes < 10L)
			{
				megabytes = 10L;
			}
			return (int)megabytes * 1024 * 1024 / 8;
		}

		#region constructors

		public DuplicateFinder()
			: base()
		{
		}

		#endregion

		internal void Scan(List<SnapItem> items, SnapFileEquality equality)
		{
			// TerminateProcess and Reset run before the new fields are set, so the run starts from
			// empty collections.
			TerminateProcess();
			Reset();
			snapItems = items;
			SetEquality(equality);
			// The file count comes from the record stats, not from walking the trees, and only
			// decides which hashing path is used.
			int filesCount = 0;
			foreach(SnapItem item in snapItems)
			{
				filesCount += item.Record.Stats.FileCount;
			}
			if(filesCount > GetBlockThreshold())
			{
				useHashBlocks = true;
			}
			StartProcess();
		}

		internal void Reset()
		{
			snapItems = new List<SnapItem>();
			SetEquality(SnapFileEquality.None);
			hashes = new List<int>();
			hashBlocks = new BlockIndex();
			repeatedHashes = new HashSet<int>();
			candidatesByKey = new Dictionary<int, List<FileListItem>>();
		}

		#region Job overrides

		/// <summary>
		/// Runs the whole search: the first walk, repeated-hash detection, the second walk, then
		/// the split pass. On any exception the partial result is replaced with an empty dictionary
		/// and an error is reported, and the clean-up below runs in both cases.
		/// </summary>
		internal override void RefreshMain()
		{
			try
			{
				MethodStart(UiText.HasBeenStarted());
				TreeWalkThrough(new Action<Snapshot, FileSystemNode>(BeforeActionInvokation));
				if(useHashBlocks)
				{
					int candidatesCount = CountBlockCandidates();
					MethodStart(string.Format(UiText.PreselectedIsSet(), candidatesCount));
					hashBlocks.FlushAll();
				}
				else
				{
					MethodStart(string.Format(UiText.PreselectedIsSet(), hashes.Count));
					IndexSorting();
				}
				// In debug mode the full hash list was also collected, so repeatedHashes is
				// rebuilt from it, replacing the block-derived set.
				if(CacheManager.IsDebugMode() && useHashBlocks)
				{
					repeatedHashes = new HashSet<int>();
					IndexSorting();
				}
				TreeWalkThrough(new Action<Snapshot, FileSystemNode>(ActionInvokation));
				FinalActionInvokation();
			}
			catch(Exception e)
			{
				candidatesByKey = new Dictionary<int, List<FileListItem>>();
				MethodError(UiText.RefreshMainError() + e.Message);
			}
			// clean-up
			foreach(SnapItem item in snapItems)
			{
				// Marks each scanned record as no longer in use, also after a failure.
				item.Record.SetInUse(false);
			}
			hashes = new List<int>();
			hashBlocks = new BlockIndex();
			repeatedHashes = new HashSet<int>();
			System.GC.Collect();	// because may be large amount of objects
		}

		internal override void OnProcessFinished()
		{
			base.MethodEnd();
		}

		/// <summary>
		/// Calls action once per item with its start node and skips items whose Note has no
		/// matching child. The snapshot is locked during the call, and its reference count is
		/// raised for the call and lowered in finally even if action throws.
		/// </summary>
		private void TreeWalkThrough(Action<Snapshot, FileSystemNode> action)
		{
			foreach(SnapItem item in snapItems)
			{
				if(MustStopProcess())
				{
					return;
				}
				Snapshot currentSnapshot = item.Record;
				currentSnapshot.UpdateReferenceCount(true);
				try
				{
					lock(currentSnapshot)
					{
						FileSystemNode startNode = currentSnapshot.Tree().FindChild(item.Note);
						if(startNode != null)
						{
							action(currentSnapshot, startNode);
						}
					}
				}
				finally
				{
					currentSnapshot.UpdateReferenceCount(false);
				}
			}
		}

		/// <summary>
		/// Depth-first walk that calls action only on non-directory nodes. Nothing is visited when
		/// the snapshot cannot load its tree, and the stop check between children lets a cancel end
		/// the walk early.
		/// </summary>
		private void WalkTree(Snapshot snapshot, FileSystemNode fileFolder, Action<Snapshot, FileSystemNode> action)
		{
			if(!snapshot.CanLoadTree || fileFolder == null)
			{
				return;
			}
			if(fileFolder.IsDirectory())
			{
				if(fileFolder.Children != null)
				{
					foreach(FileSystemNode file in fileFolder.Children)
					{
						if(MustStopProcess())
						{
							return;
						}
						WalkTree(snapshot, file, action);
					}
				}
			}
			else
			{
				action(snapshot, fileFolder);
			}
		}

		private void BeforeActionInvokation(Snapshot snapshot, FileSystemNode fileFolder)
		{
			WalkTree(snapshot, fileFolder, new Action<Snapshot, FileSystemNode>(BeforeAction));
		}

		private void ActionInvokation(Snapshot snapshot, FileSystemNode fileFolder)
		{
			WalkTree(snapshot, fileFolder, new Action<Snapshot, FileSystemNode>(Action));
		}

		/// <summary>
		/// First pass: the signature hash goes to the BlockIndex, to the list, or to both in debug
		/// mode.
		/// </summary>
		private void BeforeAction(Snapshot snapshot, FileSystemNode fileFolder)
		{
			int hash = SubgroupSign(fileFolder).ComputeHash();
			if(useHashBlocks)
			{
				hashBlocks.AddValue(hash);
			}
			if(!useHashBlocks || CacheManager.IsDebugMode())
			{
				hashes.Add(hash);
			}
		}

		/// <summary>
		/// Second pass, using the same signature hash as BeforeAction. Files whose hashes are equal
		/// but whose signatures differ land in one bucket here and are separated in
		/// FinalActionInvokation.
		/// </summary>
		private void Action(Snapshot snapshot, FileSystemNode fileFolder)
		{
			int hash = SubgroupSign(fileFolder).ComputeHash();
			if(repeatedHashes.Contains(hash))
			{
				FileListItem item = new FileListItem(snapshot, fileFolder);
				if(!candidatesByKey.ContainsKey(hash))
				{
					candidatesByKey[hash] = new List<FileListItem> { item };
					return;
				}
				candidatesByKey[hash].Add(item);
			}
		}

		/// <summary>
		/// Keys are copied to an array first because the loop adds gap keys and removes emptied
		/// keys. Within a bucket, items are grouped by full signature, and a bucket is split only
		/// when it holds more than one signature. The first subgroup with two or more items stays
		/// under the original key and each later one moves to a FindGap key. Each single-item
		/// subgroup is removed. Example: signatures A,A,B,C leave A,A under the key.
		/// </summary>
		void FinalActionInvokation()
		{
			foreach(int index in candidatesByKey.Keys.ToArray())
			{
				if(MustStopProcess())
				{
					break;
				}
				Dictionary<string, List<FileListItem>> subgroups = new Dictionary<string, List<FileListItem>>();
				List<FileListItem> currentGroup = candidatesByKey[index];
				foreach(FileListItem item in currentGroup)
				{
					string subgroupSign = SubgroupSign(item);
					if(subgroups.Keys.Contains(subgroupSign))
					{
						subgroups[subgroupSign].Add(item);
					}
					else
					{
						subgroups[subgroupSign] = new List<FileListItem> { item };
					}
				}
				if(subgroups.Keys.Count > 1)
				{
					bool firstSubgroup = false;
					foreach(string key in subgroups.Keys)
					{
						if(subgroups[key].Count > 1)
						{
							if(!firstSubgroup)
							{
								firstSubgroup = true;
							}
							else
							{
								int gap = FindGap();
								if(gap < Int32.MaxValue)
								{
									candidatesByKey[gap] = subgroups[key];
									currentGroup.RemoveAll(f => subgroups[key].Contains(f));
								}
							}
						}
						else if(subgroups[key].Count == 1)
						{
							currentGroup.Remove(subgroups[key][0]);
							if(currentGroup.Count == 0)
							{
								candidatesByKey.Remove(index);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the lowest int, counting up one by one from Int32.MinValue, that is not yet a
		/// key.
		/// </summary>
		private int FindGap()
		{
			int gap = Int32.MinValue;
			while(candidatesByKey.Keys.Contains(gap))
			{
				++gap;
			}
			return gap;
		}

		private string SubgroupSign(FileListItem file)
		{
			return SubgroupSign(file.FileName, file.Length, file.LastWriteTime, file.LastAccessTime, file.CreationTime, file.Attributes);
		}

		private string SubgroupSign(FileSystemNode file)
		{
			return SubgroupSign(file.Name, file.Length, file.LastWriteTime, file.LastAccessTime, file.CreationTime, file.Attributes);
		}

		/// <summary>
		/// Builds the comparison string: name and length always, then the ticks of each selected
		/// time and the converted attributes, joined by UiText.Dublicated(). Equal strings mean
		/// equal under the chosen criteria.
		/// </summary>
		private string SubgroupSign(string path, long length, DateTime lastWriteTime, DateTime lastAccessTime, DateTime creationTime,
					FileAttributes attributes)
		{
			string result = path + UiText.Dublicated() + length.ToString();
			if((GetEquality() & SnapFileEquality.LastWriteTime) != 0)
			{
				result += UiText.Dublicated() + lastWriteTime.Ticks.ToString();
			}
			if((GetEquality() & SnapFileEquality.LastAccessTime) != 0)
			{
				result += UiText.Dublicated() + lastAccessTime.Ticks.ToString();
			}
			if((GetEquality() & SnapFileEquality.CreationTime) != 0)
			{
				result += UiText.Dublicated() + creationTime.Ticks.ToString();
			}
			if((GetEquality() & SnapFileEquality.Attributes) != 0)
			{
				result += UiText.Dublicated() + FileUtil.ConvertFromAttributes(attributes);
			}
			return result;
		}

		private void IndexSorting()
		{
			hashes.Sort();
			EstablishEqualities(hashes);
		}

		/// <summary>
		/// Expects sorted input and adds a value to repeatedHashes once, when its second copy is
		/// reached. Example: [3,5,5,5,7] adds 5 at index 2 only.
		/// </summary>
		private void EstablishEqualities(List<int> references)
		{
			int previous = 0;
			int runLength = 0;
			for(int i = 0; i < references.Count; ++i)
			{
				if(MustStopProcess())
				{
					break;
				}
				int current = references[i];
				if(i == 0 || current != previous)
				{
					runLength = 1;
				}
				else if(++runLength == 2)
				{
					repeatedHashes.Add(current);
				}
				previous = current;
			}
		}

		/// <summary>
		/// Visits blocks in StartIndex order and runs EstablishEqualities on each block's
		/// candidates. Returns the total candidate count for the progress message.
		/// </summary>
		private int CountBlockCandidates()
		{
			int candidatesCount = 0;
			foreach(BlockIndex.IndexBlock block in hashBlocks.Blocks.Values.OrderBy(e => e.StartIndex))
			{
				List<int> candidates = block.Candidates();
				candidatesCount += candidates.Count;
				EstablishEqualities(candidates);
			}
			return candidatesCount;
		}
		#endregion
	}
}
