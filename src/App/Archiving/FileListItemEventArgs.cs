using System;

namespace App.Archiving
{
	/// <summary>
	/// Event data carrying a file list item.
	/// </summary>
	internal class FileListItemEventArgs : EventArgs
	{
		private readonly FileListItem item;

		/// <summary>
		/// Constructor.
		/// </summary>
		public FileListItemEventArgs(FileListItem item)
		{
			// The item is stored as given and may be null.
			this.item = item;
		}

		/// <summary>
		/// Gets the file list item.
		/// </summary>
		public FileListItem Item()
		{
			return item;
		}
	}
}
