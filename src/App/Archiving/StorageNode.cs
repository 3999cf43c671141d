using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace App.Archiving
{
    /// <summary>
    /// Row wrapper of a location, a folder (SnapGroup) or a snapshot in the storage grids. It
    /// holds no state of its own: two wrappers of the same object are told apart only by
    /// reference, so the grids compare and key on GetNode(). The check (expanded) state is the
    /// Expanded flag of the wrapped location or group.
    /// </summary>
    internal class StorageNode
    {
        private readonly LocationBase location;

        private readonly SnapGroup group;

        private readonly Snapshot snapshot;

        internal StorageNode(LocationBase location)
        {
            this.location = location;
        }

        internal StorageNode(SnapGroup group)
        {
            this.group = group;
        }

        internal StorageNode(Snapshot snapshot)
        {
            this.snapshot = snapshot;
        }

        internal object GetNode()
        {
            return (object)location ?? (object)group ?? snapshot;
        }

        /// <summary>
        /// The wrapper of the containing group or location; null for a location.
        /// </summary>
        internal StorageNode GetParent()
        {
            if (snapshot != null)
            {
                return new StorageNode(snapshot.SnapGroup);
            }
            if (group != null)
            {
                return new StorageNode(group.Location);
            }
            return null;
        }

        internal StorageNode GetRoot()
        {
            StorageNode root = this;
            while (root.GetParent() != null)
            {
                root = root.GetParent();
            }
            return root;
        }

        internal IEnumerable<StorageNode> GetChildren()
        {
            if (location != null)
            {
                return location.SnapGroups.Select(child => new StorageNode(child));
            }
            if (group != null)
            {
                return group.Snapshots.Select(child => new StorageNode(child));
            }
            return new StorageNode[0];
        }

        internal int GetChildrenCount()
        {
            return GetChildren().Count();
        }

        /// <summary>
        /// 0 for a location, 1 for a group and 2 for a snapshot.
        /// </summary>
        internal int GetIndent()
        {
            return GetParent() == null ? 0 : GetParent().GetIndent() + 1;
        }

        internal bool IsChecked()
        {
            return location != null ? location.Expanded : group != null ? group.Expanded : true;
        }

        internal void SetChecked(bool value)
        {
            if (location != null)
            {
                location.Expanded = value;
            }
            else if (group != null)
            {
                group.Expanded = value;
            }
        }

        /// <summary>
        /// Sets this node and everything below it.
        /// </summary>
        internal void SetChildrenChecked(bool value)
        {
            SetChecked(value);
            foreach (StorageNode child in GetChildren())
            {
                child.SetChildrenChecked(value);
            }
        }

        /// <summary>
        /// Expands every ancestor, so that the node's row becomes visible.
        /// </summary>
        internal void SetExpanded()
        {
            for (StorageNode parent = GetParent(); parent != null; parent = parent.GetParent())
            {
                parent.SetChecked(true);
            }
        }

        internal string GetName()
        {
            return location != null ? location.DisplayName() : group != null ? group.BasePath : snapshot.TimestampText();
        }

        internal string GetPath()
        {
            return location != null ? location.LocationPath() : group != null ? group.FullPath() : snapshot.FilePath();
        }

        /// <summary>
        /// Null when the node has no tooltip of its own.
        /// </summary>
        internal string GetToolTipText()
        {
            return snapshot != null ? null : GetPath();
        }

        /// <summary>
        /// The statistics shown in the count columns: those of the snapshot, or of the group's
        /// latest snapshot; null for a location.
        /// </summary>
        private ScanStatistics GetStats()
        {
            return snapshot != null ? snapshot.Stats : group?.LatestSnapshot()?.Stats;
        }

        /// <summary>
        /// -1 means there is no value.
        /// </summary>
        internal int GetFileCount()
        {
            return GetStats()?.FileCount ?? -1;
        }

        internal int GetFolderCount()
        {
            return GetStats()?.FolderCount ?? -1;
        }

        internal long GetSize()
        {
            return GetStats()?.TotalLength ?? -1L;
        }

        /// <summary>
        /// The time a snapshot took; TimeSpan.MinValue for anything else.
        /// </summary>
        internal TimeSpan GetDuration()
        {
            return snapshot?.Stats?.ElapsedTime ?? TimeSpan.MinValue;
        }

        /// <summary>
        /// The snapshot time or the group's last run; DateTime.MaxValue when there is none.
        /// </summary>
        internal DateTime GetModificationDate()
        {
            if (snapshot != null)
            {
                return snapshot.Timestamp;
            }
            return group != null && group.LastRun > DateTime.MinValue ? group.LastRun : DateTime.MaxValue;
        }

        /// <summary>
        /// The files counted so far by a running group; -1 for anything else.
        /// </summary>
        internal int GetReferenceCount()
        {
            return group != null && group.IsRunning && group.Stats != null ? group.Stats.FileCount : -1;
        }

        /// <summary>
        /// Flattens the locations into display order: each parent before its children, siblings
        /// sorted by keySelector (descending when asked).
        /// </summary>
        internal static List<StorageNode> SortWithSubdirectories<T>(List<LocationBase> locations, Func<StorageNode, T> keySelector, bool descending)
        {
            List<StorageNode> result = new List<StorageNode>();
            AddSorted(result, locations.Select(location => new StorageNode(location)), keySelector, descending);
            return result;
        }

        private static void AddSorted<T>(List<StorageNode> result, IEnumerable<StorageNode> siblings, Func<StorageNode, T> keySelector, bool descending)
        {
            foreach (StorageNode node in descending ? siblings.OrderByDescending(keySelector) : siblings.OrderBy(keySelector))
            {
                result.Add(node);
                AddSorted(result, node.GetChildren(), keySelector, descending);
            }
        }
    }
}
