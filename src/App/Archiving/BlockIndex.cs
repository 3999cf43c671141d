/*
 * Keeps a multiset of integers split into blocks, each covering its own ascending range of values
 * and keyed in Blocks by the largest value it may hold. AddValue picks the first block whose
 * MaxKey reaches the value, or stretches the last block, and AddToBlock appends the value to that
 * block's in-memory list. Once a block passes MaxBlockValues, it merges its file back in, sorts,
 * and splits into two halves that are written to disk and emptied from memory. Each IndexBlock
 * owns one binary file of 32-bit integers in the snapshot folder.
 */
using a;
using Core;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace App.Archiving
{
    internal class BlockIndex
    {
        /// <summary>
        /// A block splits once it holds more than this many values.
        /// </summary>
        private const int MaxBlockValues = 1000000;
        /// <summary>
        /// Keyed by each block's MaxKey, so any change to MaxKey must remove and re-add the entry,
        /// as AddValue and AddToBlock do.
        /// </summary>
        internal Dictionary<int, BlockIndex.IndexBlock> Blocks = new Dictionary<int, BlockIndex.IndexBlock>();

        internal void AddValue(int value)
        {
            BlockIndex.IndexBlock block = null;
            IEnumerable<int> sortedKeys = from key in Blocks.Keys
                         orderby key
                         select key;
            // Blocks are scanned from the smallest MaxKey up, so the first block whose MaxKey
            // reaches the value is the one whose range holds it. With keys 10 and 50, value 30
            // goes to block 50 and value 5 goes to block 10.
            foreach (int key in sortedKeys)
            {
                BlockIndex.IndexBlock item = Blocks[key];
                if (value <= item.MaxKey)
                {
                    block = item;
                    break;
                }
            }
            if (block == null)
            {
                if (sortedKeys.Count<int>() == 0)
                {
                    block = new BlockIndex.IndexBlock()
                    {
                        MaxKey = value
                    };
                    Blocks[value] = block;
                }
                else
                {
                    // The value is above every MaxKey, so the last block's range is widened up to
                    // it and its dictionary entry is re-keyed. With keys 10 and 50, value 70 moves
                    // block 50 to key 70.
                    block = Blocks[sortedKeys.Last<int>()];
                    Blocks.Remove(block.MaxKey);
                    block.MaxKey = value;
                    Blocks[block.MaxKey] = block;
                }
            }
            AddToBlock(block, value);
        }

        /// <summary>
        /// Removes every block's file; values still held in Values lists stay in memory, and the
        /// blocks stay in Blocks.
        /// </summary>
        internal void FlushAll()
        {
            foreach (BlockIndex.IndexBlock value in Blocks.Values)
            {
                value.DeleteFile();
            }
        }

        private void AddToBlock(BlockIndex.IndexBlock block, int value)
        {
            block.Values.Add(value);
            if (block.Values.Count <= MaxBlockValues)
            {
                return;
            }
            block.LoadAndMerge();
            // Starts at the middle, then moves past any run equal to the value just below, so
            // equal values never end up in both halves. For example, 1,000,001 values give splitIndex =
            // 500,000.
            int splitIndex = block.Values.Count / 2;
            while (splitIndex < block.Values.Count - 1 && block.Values[splitIndex - 1] == block.Values[splitIndex])
            {
                splitIndex++;
            }
            // When equal values run to the end, there is no split point, so the block stays whole
            // and keeps its merged values in memory.
            if (splitIndex >= block.Values.Count - 1)
            {
                return;
            }
            // The lower half ends at the value just before splitIndex, which is strictly less than
            // the upper half's first value, so the two new ranges don't overlap.
            BlockIndex.IndexBlock lower = new BlockIndex.IndexBlock()
            {
                MaxKey = block.Values[splitIndex - 1]
            };
            lower.Values = block.Values.GetRange(0, splitIndex);
            BlockIndex.IndexBlock upper = new BlockIndex.IndexBlock()
            {
                MaxKey = block.Values.Last<int>()
            };
            upper.Values = block.Values.GetRange(splitIndex, block.Values.Count - splitIndex);
            // The old entry is removed before the halves are added, because the upper half can
            // take the same MaxKey when the last value equals it.
            Blocks.Remove(block.MaxKey);
            block.DeleteFile();
            Blocks.Add(lower.MaxKey, lower);
            Blocks.Add(upper.MaxKey, upper);
            lower.Spill();
            upper.Spill();
        }

        /// <summary>
        /// One range of the index: MaxKey bounds its values, Values buffers values in memory, and
        /// the file named by fileId holds the values written by Spill.
        /// </summary>
        internal class IndexBlock
        {
            internal int MaxKey;
            internal List<int> Values = new List<int>();
            private string fileId = Guid.NewGuid().ToString();

            /// <summary>
            /// Blocks cover disjoint ranges, so ordering them by MaxKey orders them by where they
            /// start.
            /// </summary>
            internal int StartIndex => MaxKey;

            /// <summary>
            /// All values of the block, from memory and file, sorted so equal values are adjacent.
            /// </summary>
            internal List<int> Candidates()
            {
                // Returns the block's own Values list, not a copy.
                return LoadAndMerge();
            }

            private string GetFilePath()
            {
                return Path.Combine(CacheManager.GetSnapshotFolder(), fileId + UiText.fxv());
            }

            internal List<int> LoadAndMerge()
            {
                Values.AddRange(ReadAndClear());
                Values.Sort();
                return Values;
            }

            internal List<int> ReadAndClear()
            {
                List<int> ints = new List<int>();
                if (File.Exists(GetFilePath()))
                {
                    using (BinaryReader binaryReader = new BinaryReader(File.OpenRead(GetFilePath())))
                    {
                        while (binaryReader.BaseStream.Position < binaryReader.BaseStream.Length)
                        {
                            ints.Add(binaryReader.ReadInt32());
                        }
                    }
                    // Recreates the file empty, so values now in memory are not read a second time
                    // by a later merge.
                    using (FileStream fileStream = File.Create(GetFilePath()))
                    {
                    }
                }
                return ints;
            }

            private void WriteValues()
            {
                using (BinaryWriter binaryWriter = new BinaryWriter(File.Create(GetFilePath())))
                {
                    foreach (int value in Values)
                    {
                        binaryWriter.Write(value);
                    }
                }
            }

            internal void Spill()
            {
                WriteValues();
                Values = new List<int>();
            }

            internal void DeleteFile()
            {
                FileUtil.DeleteFile(GetFilePath(), true);
            }
        }
    }
}
