/*
 * Declares the enumerations for file columns, network resource scope and type, snapshot diff
 * filters, equality criteria and search styles. Each [Flags] member is a single bit, and members
 * are combined with bitwise OR.
 */
namespace DriveSnap {
	using System;
	using System.IO;
	using System.Management;
	using System.Windows.Forms;
	using System.Xml.Serialization;
	
	
	////////////////////////////////////////////////////////////////////////////////
	[Flags]
	public enum FileColumns {
		None = 0x0,
		FileSize = 0x1,
		FileLastWriteTime = 0x2,
		FileCreationTime = 0x4,
		FileLastAccessTime = 0x8,
		FileAttributes = 0x10,
		/// <summary>
		/// Equals 0x1F, the OR of all five column bits.
		/// </summary>
		All = FileSize | FileLastWriteTime | FileCreationTime | FileLastAccessTime | FileAttributes
	}
	
	
	////////////////////////////////////////////////////////////////////////////////
	public enum ResourceScope {
		/// <summary>
		/// Numbering starts at 1, so default(ResourceScope) is 0 and matches no member.
		/// </summary>
		Connected = 0x1,
		GlobalNetwork = 0x2,
		Remembered = 0x3,
		Recent = 0x4,
		Context = 0x5
	}
	
	
	////////////////////////////////////////////////////////////////////////////////
	public enum ResourceType {
		Any = 0x0,
		Disk = 0x1,
		Print = 0x2,
		Reserved = 0x8
	}
	
	
	////////////////////////////////////////////////////////////////////////////////
	[Flags]
	public enum SnapFileDiffFilter {
		None = 0x0,
		FirstOnly = 0x1,
		SecondOnly = 0x2,
		Different = 0x4,
		Identical = 0x8,
		MovedOnly = 0x10,
		/// <summary>
		/// Equals 0xF and leaves out MovedOnly (0x10), so a filter of All does not carry that bit.
		/// </summary>
		All = FirstOnly | SecondOnly | Different | Identical
	}
	
	
	////////////////////////////////////////////////////////////////////////////////
	[Flags]
	public enum SnapFileEquality {
		None = 0x0,
		LastWriteTime = 0x1,
		CreationTime = 0x2,
		LastAccessTime = 0x4,
		Attributes = 0x8,
		All = LastWriteTime | CreationTime | LastAccessTime | Attributes
	}
	
	
	public enum SnapSearchType {
		Normal,
		WildCards,
		Regex,
		/// <summary>
		/// Max is 3, the count of search styles declared before it.
		/// </summary>
		Max
	}
}
