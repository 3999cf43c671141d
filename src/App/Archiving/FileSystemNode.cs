using a;
using Core;
using DriveSnap;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace App.Archiving
{
	/// <summary>
	/// A snapshot entry.
	/// </summary>
	internal class FileSystemNode
	{
		/// <summary>
		/// File/folder name (without path).
		/// </summary>
		internal string Name;

		/// <summary>
		/// File/folder parent (null if top-level folder).
		/// </summary>
		internal FileSystemNode Parent;

		/// <summary>
		/// Last write time.
		/// </summary>
		internal DateTime LastWriteTime;

		/// <summary>
		/// Last access time.
		/// </summary>
		internal DateTime LastAccessTime;

		/// <summary>
		/// Creation time.
		/// </summary>
		internal DateTime CreationTime;

		/// <summary>
		/// File/folder attributes.
		/// </summary>
		internal FileAttributes Attributes;

		/// <summary>
		/// List of children files/folders.
		/// </summary>
		internal List<FileSystemNode> Children;

		/// <summary>
		/// File size in Bytes (for folders, the size of all files and subfolders recursively)
		/// </summary>
		internal Int64 Length;

		/// <summary>
		/// Constructor.
		/// </summary>
		internal FileSystemNode()
		{
		}

		/// <summary>
		/// Constructor. Crawls through the specified DirectoryInfo enumerating all subfolders/files.
		/// </summary>
		internal FileSystemNode(DirectoryInfo directory, ref bool cancel, ScanStatistics statistics)
		{
			// Folder sizes are not summed here; Length stays zero until CalculateLength runs over
			// the tree.
			Name = directory.Name;
			LastWriteTime = directory.LastWriteTime;
			LastAccessTime = directory.LastAccessTime;
			CreationTime = directory.CreationTime;
			Attributes = directory.Attributes;
			statistics.FolderCount++;
			try
			{
				// Subfolders are added before files and both are sorted by name, so Children lists
				// folders first, each group in name order.
				foreach (DirectoryInfo subDirectory in from info in directory.GetDirectories()
											  where (info.Attributes & FileAttributes.ReparsePoint) == 0
											  orderby info.Name
											  select info)
				{
					// Cancellation only stops the walk; the partial tree built so far is kept and
					// returned to the caller.
					if (cancel)
						return;
					if (Children == null)
						Children = new List<FileSystemNode>();
					// The flag is passed by ref so a cancel set during a deep recursion is seen by
					// every level above it.
					Children.Add(new FileSystemNode(subDirectory, ref cancel, statistics)
					{
						Parent = this
					});
				}
			}
			catch (UnauthorizedAccessException)
			{
			}
			catch (Exception ex)
			{
				// Any other failure while listing subfolders is logged and the crawl still goes on
				// to this folder's files.
				CacheManager.LogMessage(UiText.fyj() + directory.FullName + UiText.fyk() + ex.Message + UiText.ftg(), false);
			}
			// Files are listed even if the folder listing failed, so a folder can end up with file
			// children only.
			foreach (FileEntry file in from entry in FileEntry.GetFiles(directory.FullName, UiText.fgn(), SearchOption.TopDirectoryOnly)
							   orderby entry.Name
							   select entry)
			{
				if (cancel)
					return;
				if (Children == null)
					Children = new List<FileSystemNode>();
				statistics.FileCount++;
				// TotalLength counts file bytes only; folders add nothing to it.
				statistics.TotalLength += file.Length;
				Children.Add(new FileSystemNode(file)
				{
					Parent = this
				});
			}
		}

		/// <summary>
		/// Constructor. Look at the specified FileEntry.
		/// </summary>
		internal FileSystemNode(FileEntry file)
		{
			Name = file.Name;
			LastWriteTime = file.LastWriteTime();
			LastAccessTime = file.LastAccessTime();
			CreationTime = file.CreationTime();
			Attributes = file.Attributes;
			Length = file.Length;
		}

		/// <summary>
		/// Gets this entry's path relative to the root.
		/// </summary>
		internal string RelativePath()
		{
			// The root yields an empty string, so its children's paths start with their own names.
			string text = string.Empty;
			if (Parent != null)
				text = Path.Combine(Parent.RelativePath(), Name);
			return text;
		}

		/// <summary>
		/// Gets this entry's full local path.
		/// </summary>
		internal string GetFullPath()
		{
			return Path.Combine(UiText.ezp(), RelativePath());
		}

		/// <summary>
		/// Gets the path of the folders leading to this entry (file names are not included).
		/// </summary>
		internal string GetFolderPath()
		{
			string path = string.Empty;
			if (Parent != null)
			{
				path = Parent.GetFolderPath();
				// File names are skipped, so a file gives the same folder path as its parent
				// folder.
				if (IsDirectory())
				{
					if (!string.IsNullOrEmpty(path))
						path = path + Path.DirectorySeparatorChar;
					path += Name;
				}
			}
			return path;
		}

		/// <summary>
		/// Gets the full local path of the folders leading to this entry.
		/// </summary>
		internal string GetFolderFullPath()
		{
			return Path.Combine(UiText.ezp(), GetFolderPath());
		}

		/// <summary>
		/// Gets the path composed of the names of this entry and all its parents.
		/// </summary>
		internal string GetNamePath()
		{
			string result = Name;
			if (Parent != null)
				result = Path.Combine(Parent.GetNamePath(), Name);
			return result;
		}

		/// <summary>
		/// Returns an auto-completion list of fully-qualified paths composed of this folder, and its children recursively.
		/// </summary>
		internal AutoCompleteStringCollection GetAutoCompleteList()
		{
			AutoCompleteStringCollection list = new AutoCompleteStringCollection();
			FillAutoComplete(list);
			return list;
		}

		/// <summary>
		/// Returns the auto-completion list of this folder and its subfolders (same as GetAutoCompleteList).
		/// </summary>
		internal AutoCompleteStringCollection SubfolderSuggestions()
		{
			return GetAutoCompleteList();
		}

		/// <summary>
		/// Recursive function to fill the specified auto-complete string collection with paths composed of this node.
		/// </summary>
		private void FillAutoComplete(AutoCompleteStringCollection source)
		{
			string path = UiText.ezp();
			string relativePath = this.RelativePath();
			// The root adds only the base text, and no separator is appended for it.
			if (!string.IsNullOrEmpty(relativePath))
				path = path + UiText.fal() + relativePath;
			source.Add(path);
			if (Children == null)
				return;
			// Only folders are offered for auto-completion; files are skipped.
			foreach (FileSystemNode child in Children.FindAll((FileSystemNode node) => node.IsDirectory()))
			{
				child.FillAutoComplete(source);
			}
		}

		/// <summary>
		/// Finds the folder at the specified relative path below this node, or null if there is none.
		/// </summary>
		internal FileSystemNode FindChild(string path)
		{
			FileSystemNode current = this;
			// A leading prefix is stripped before splitting, and empty parts from doubled
			// separators are dropped.
			if (path.StartsWith(UiText.ezp()))
				path = path.Substring(UiText.ezp().Length);
			foreach (string part in path.Split(new char[] { Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries))
			{
				bool found = false;
				if (current.Children != null)
				{
					foreach (FileSystemNode child in current.Children)
					{
						// Names match without regard to case, and only folders can be stepped
						// into; the first match wins.
						if (child.IsDirectory() && string.Compare(child.Name, part, true) == 0)
						{
							current = child;
							found = true;
							break;
						}
					}
				}
				// One missing segment makes the whole lookup return null. An empty path returns
				// this node.
				if (!found)
				{
					current = null;
					break;
				}
			}
			return current;
		}

		/// <summary>
		/// Finds the folder at the specified relative path below this node (same as FindChild).
		/// </summary>
		internal FileSystemNode FindNode(string path)
		{
			return FindChild(path);
		}

		/// <summary>
		/// Gets all files below this node, recursively.
		/// </summary>
		internal List<FileSystemNode> GetDescendants()
		{
			List<FileSystemNode> list = new List<FileSystemNode>();
			CollectDescendants(ref list);
			return list;
		}

		/// <summary>
		/// Recursive function to add all files below this node to the specified list.
		/// </summary>
		private void CollectDescendants(ref List<FileSystemNode> list)
		{
			if (Children == null)
				return;
			foreach (FileSystemNode child in Children)
			{
				// Folders are not added but are still descended into, so the list holds files from
				// every depth.
				if (!child.IsDirectory())
					list.Add(child);
				child.CollectDescendants(ref list);
			}
		}

		/// <summary>
		/// Writes this node and its children, recursively, to the specified writer.
		/// </summary>
		internal void WriteTo(BinaryWriter writer, Dictionary<FileSystemNode, int> ids, ref int lastId)
		{
			// An id is written only the first time a node is seen; Load reads an id for every
			// record, so each node must be new to the map.
			if (!ids.ContainsKey(this))
			{
				lastId++;
				ids.Add(this, lastId);
				writer.Write(lastId);
			}
			// A parent of 0 marks a record with no parent; Load treats it as the root.
			if (Parent == null)
				writer.Write(0);
			else if (ids.ContainsKey(Parent))
				writer.Write(ids[Parent]);
			// Each record is id, parent id, name length and UTF-8 bytes, three tick counts,
			// attributes as Int32, then Length as Int64.
			byte[] nameBytes = Encoding.UTF8.GetBytes(Name);
			writer.Write(nameBytes.Length);
			writer.Write(nameBytes);
			writer.Write(LastWriteTime.Ticks);
			writer.Write(LastAccessTime.Ticks);
			writer.Write(CreationTime.Ticks);
			writer.Write((int)Attributes);
			writer.Write(Length);
			if (Children == null)
				return;
			// Children are written after their parent, so a parent id always refers to an earlier
			// record when read back.
			foreach (FileSystemNode child in Children)
			{
				child.WriteTo(writer, ids, ref lastId);
			}
		}

		/// <summary>
		/// Saves this node and its children to the specified file.
		/// </summary>
		internal void SaveTo(string path, out byte[] hash)
		{
			CacheManager.LogMessage(UiText.fym() + path + UiText.ezp(), false);
			using (FileStream stream = File.Create(path, 65536))
			{
				using (BinaryWriter writer = new BinaryWriter(stream))
				{
					Dictionary<FileSystemNode, int> ids = new Dictionary<FileSystemNode, int>();
					int lastId = 0;
					// When saving a subtree, its parent gets id 1 but is never written; the saved
					// root then points to an id Load cannot resolve and stays parentless.
					if (Parent != null)
					{
						lastId++;
						ids.Add(Parent, lastId);
					}
					// Format version; Load rejects any other value.
					writer.Write(1);
					WriteTo(writer, ids, ref lastId);
					// Flush before hashing so the buffered bytes are in the stream.
					writer.Flush();
					hash = FileUtil.ComputeHash(writer.BaseStream);
				}
			}
		}

		/// <summary>
		/// Loads a node tree from the specified file; returns null if the file has an unknown version.
		/// </summary>
		internal static FileSystemNode Load(string path, out byte[] hash)
		{
			FileSystemNode root = null;
			using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
			{
				// The hash is taken right after opening, before any record is read.
				hash = FileUtil.ComputeHash(reader.BaseStream);
				Dictionary<int, FileSystemNode> nodes = new Dictionary<int, FileSystemNode>();
				if (reader.ReadInt32() != 1)
					return null;
				while (reader.BaseStream.Position < reader.BaseStream.Length)
				{
					FileSystemNode node = new FileSystemNode();
					// The first record read becomes the root of the returned tree.
					if (root == null)
						root = node;
					int id = reader.ReadInt32();
					if (!nodes.ContainsKey(id))
						nodes.Add(id, node);
					int parentId = reader.ReadInt32();
					// A parent id that was not seen earlier leaves the node detached but still
					// counted in the dictionary.
					if (parentId != 0 && nodes.ContainsKey(parentId))
					{
						node.Parent = nodes[parentId];
						if (node.Parent.Children == null)
							node.Parent.Children = new List<FileSystemNode>();
						node.Parent.Children.Add(node);
					}
					int nameLength = reader.ReadInt32();
					byte[] nameBytes = reader.ReadBytes(nameLength);
					node.Name = Encoding.UTF8.GetString(nameBytes);
					node.LastWriteTime = new DateTime(reader.ReadInt64());
					node.LastAccessTime = new DateTime(reader.ReadInt64());
					node.CreationTime = new DateTime(reader.ReadInt64());
					node.Attributes = (FileAttributes)reader.ReadInt32();
					node.Length = reader.ReadInt64();
				}
			}
			return root;
		}

		/// <summary>
		/// Recalculates the size of folders from their children, recursively.
		/// </summary>
		internal long CalculateLength()
		{
			// Files and empty folders keep their stored Length; only folders with children are
			// recomputed.
			if (Children != null && IsDirectory())
			{
				Length = 0L;
				foreach (FileSystemNode child in Children)
				{
					Length += child.CalculateLength();
				}
			}
			return Length;
		}

		/// <summary>
		/// Returns true if both nodes are equal according to the specified comparison options.
		/// </summary>
		internal static bool IsEquivalentTo(FileSystemNode first, FileSystemNode second, SnapFileEquality equality)
		{
			// Length is always compared; the times and the attributes only when their flag is given.
			bool equal = first.Length == second.Length;
			if (equal && (equality & SnapFileEquality.CreationTime) != 0)
				equal = first.CreationTime == second.CreationTime;
			if (equal && (equality & SnapFileEquality.LastWriteTime) != 0)
				equal = first.LastWriteTime == second.LastWriteTime;
			if (equal && (equality & SnapFileEquality.LastAccessTime) != 0)
				equal = first.LastAccessTime == second.LastAccessTime;
			if (equal && (equality & SnapFileEquality.Attributes) != 0)
				equal = first.Attributes == second.Attributes;
			return equal;
		}

		/// <summary>
		/// Gets the children sorted by their relative path.
		/// </summary>
		internal List<FileSystemNode> GetSortedChildren()
		{
			if (Children == null)
				return new List<FileSystemNode>();
			// Every child shares the same parent path, so this ends up ordering by name.
			return Children.OrderBy(child => child.RelativePath()).ToList();
		}

		/// <summary>
		/// Gets the entry's file extension.
		/// </summary>
		internal string GetExtension()
		{
			try
			{
				// Path.GetExtension throws on invalid path characters on this framework; the name
				// then has no extension.
				return Path.GetExtension(Name);
			}
			catch (Exception)
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Gets the entry's file type.
		/// </summary>
		internal ImageEntry GetFileType()
		{
			return CacheManager.ImageStore.GetEntry(GetExtension());
		}

		/// <summary>
		/// Gets the entry's icon.
		/// </summary>
		internal Image GetIcon()
		{
			ImageEntry entry = GetFileType();
			if (entry == null)
				return null;
			return entry.Image;
		}

		/// <summary>
		/// Gets the entry's type name.
		/// </summary>
		internal string GetTypeName()
		{
			ImageEntry entry = GetFileType();
			if (entry == null)
				return null;
			return entry.TypeName;
		}

		/// <summary>
		/// Returns true if this entry represents a folder.
		/// </summary>
		internal bool IsDirectory()
		{
			return (Attributes & FileAttributes.Directory) != 0;
		}
	}
}
