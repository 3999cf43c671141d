using a;
using System;
using System.Drawing;
using System.IO;

namespace App.Archiving
{
	/// <summary>
	/// An item in a file list.
	/// </summary>
	internal class FileListItem
	{
		/// <summary>
		/// Owning snapshot (when known).
		/// </summary>
		internal Snapshot Snapshot;

		/// <summary>
		/// File/folder path.
		/// </summary>
		internal string Directory = string.Empty;

		/// <summary>
		/// File/folder name (without path).
		/// </summary>
		internal string FileName = string.Empty;

		/// <summary>
		/// Last write time.
		/// </summary>
		internal DateTime LastWriteTime = DateTime.MinValue;

		/// <summary>
		/// Last access time.
		/// </summary>
		internal DateTime LastAccessTime = DateTime.MinValue;

		/// <summary>
		/// Creation time.
		/// </summary>
		internal DateTime CreationTime = DateTime.MinValue;

		/// <summary>
		/// File/folder attributes.
		/// </summary>
		internal FileAttributes Attributes;

		/// <summary>
		/// File size in Bytes (for folders, the size of all files and subfolders recursively)
		/// </summary>
		internal Int64 Length = -1L;

		/// <summary>
		/// Constructor.
		/// </summary>
		internal FileListItem()
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		internal FileListItem(Snapshot owner, FileSystemNode entry)
		{
			Snapshot = owner;
			// Directory holds the folder path only, without the snapshot root.
			Directory = entry.GetFolderPath();
			FileName = entry.Name;
			LastWriteTime = entry.LastWriteTime;
			LastAccessTime = entry.LastAccessTime;
			CreationTime = entry.CreationTime;
			Attributes = entry.Attributes;
			Length = entry.Length;
		}

		/// <summary>
		/// Returns true if this item is the same as otherItem.
		/// </summary>
		internal bool IsSameAs(FileListItem otherItem)
		{
			// Snapshot is compared by reference and LastAccessTime is left out, so items differing
			// only in access time count as the same.
			return Snapshot == otherItem.Snapshot && Directory == otherItem.Directory && FileName == otherItem.FileName && LastWriteTime == otherItem.LastWriteTime && CreationTime == otherItem.CreationTime && Attributes == otherItem.Attributes && Length == otherItem.Length;
		}

		/// <summary>
		/// Returns relative path.
		/// </summary>
		internal string GetFullPath()
		{
			// This is relative to the snapshot root because Directory is relative.
			return Path.Combine(Directory, FileName);
		}

		/// <summary>
		/// Gets the display name of the snapshot's location.
		/// </summary>
		internal string GetSnapshotPath()
		{
			if (Snapshot == null)
				return string.Empty;
			// Assumes the snapshot has a group with a location set.
			return Snapshot.SnapGroup.Location.DisplayName();
		}

		/// <summary>
		/// Gets the snapshot's root.
		/// </summary>
		internal string GetSnapshotRoot()
		{
			if (Snapshot == null)
				return string.Empty;
			return UiText.fal() + Snapshot.SnapGroup.BasePath;
		}

		/// <summary>
		/// Gets the item's file extension.
		/// </summary>
		internal string GetExtension()
		{
			// Unlike the node version, invalid characters in FileName throw here.
			return Path.GetExtension(FileName);
		}

		/// <summary>
		/// Gets the item's file type.
		/// </summary>
		internal ImageEntry GetFileType()
		{
			return CacheManager.ImageStore.GetEntry(GetExtension());
		}

		/// <summary>
		/// Gets the item's image.
		/// </summary>
		internal Image GetIcon()
		{
			ImageEntry entry = GetFileType();
			if (entry == null)
				return null;
			return entry.Image;
		}

		/// <summary>
		/// Gets the item's type name.
		/// </summary>
		internal string GetTypeName()
		{
			ImageEntry entry = GetFileType();
			if (entry == null)
				return null;
			return entry.TypeName;
		}

		/// <summary>
		/// Returns true if this item represents a folder.
		/// </summary>
		internal bool IsDirectory()
		{
			return (Attributes & FileAttributes.Directory) != 0;
		}
	}
}
