/*
 * A borderless form that lists five file columns as checkboxes and keeps the choice as FileColumns
 * flags in selectedColumns. On Load it replaces the designer's placeholder strings with items that
 * carry their flag, each checked according to selectedColumns. Each later check change sets or
 * clears that flag and raises the event registered through AddColumnsChangedHandler. The popup
 * closes on Escape or as soon as it loses activation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DriveSnap.Properties;
using a;

namespace DriveSnap
{
	public class FileColumnsPopup : Form
	{
		#region private fields
		/// <summary>
		/// Check changes are ignored until Load has filled the list, so the initial states set by
		/// AddItem raise no change notification.
		/// </summary>
		private bool loaded;
		private IContainer components;
		private CheckedListBox checkedListBox1;
		#endregion
		internal FileColumns selectedColumns = FileColumns.All;

		public FileColumnsPopup()
		{
			InitializeComponent();
		}

		private void FileColumnsPopup_Load(object sender, EventArgs e)
		{
			checkedListBox1.Items.Clear();
			AddItem(FileColumns.FileSize, Resources.columnSize);
			AddItem(FileColumns.FileLastWriteTime, Resources.columnModified);
			AddItem(FileColumns.FileCreationTime, Resources.columnCreated);
			AddItem(FileColumns.FileLastAccessTime, Resources.columnAccessed);
			AddItem(FileColumns.FileAttributes, Resources.columnAttributes);
			loaded = true;
		}

		private void AddItem(FileColumns flag, string name)
		{
			FileColumnOption item = new FileColumnOption();
			item.Column = flag;
			item.Title = name;
			checkedListBox1.Items.Add(item, selectedColumns.HasFlag(flag));
		}

		private void checkedListBox1_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			if (loaded)
			{
				CheckedListBox list = sender as CheckedListBox;
				FileColumnOption item = list.SelectedItem as FileColumnOption;
				if(e.NewValue == CheckState.Checked)
				{
					// For example, with only FileSize set, checking the attributes item gives
					// FileSize | FileAttributes; unchecking it clears that bit and leaves the
					// others.
					selectedColumns |= item.Column;
				}
				else
				{
					selectedColumns &= (~item.Column);
				}
				FileColumnsChanged_Invoke();
			}
		}
		void checkedListBox1_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				this.Close();
			}
		}


		void FileColumnsPopup_Deactivate(object sender, EventArgs e)
		{
			// Changing the focus close the popup
			this.Close();
		}

		/// <summary>
		/// Fired when fileColumns has been changed.
		/// </summary>
		private event EventHandler<EventArgs> FileColumnsChanged;
		internal void AddColumnsChangedHandler(EventHandler<EventArgs> handler)
		{
			FileColumnsChanged += handler;
		}
		internal void RemoveColumnsChangedHandler(EventHandler<EventArgs> handler)
		{
			FileColumnsChanged -= handler;
		}
		private void FileColumnsChanged_Invoke()
		{
			if(FileColumnsChanged != null) FileColumnsChanged(this, new EventArgs());
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.checkedListBox1 = new CheckedListBox();
			this.SuspendLayout();
			// 
			// checkedListBox1
			// 
			this.checkedListBox1.BackColor = SystemColors.Control;
			this.checkedListBox1.BorderStyle = BorderStyle.FixedSingle;
			this.checkedListBox1.CheckOnClick = true;
			this.checkedListBox1.Dock = DockStyle.Fill;
			this.checkedListBox1.FormattingEnabled = true;
			this.checkedListBox1.Items.AddRange(new object[] {
				Resources.columnSize,
				Resources.columnModified,
				Resources.columnCreated,
				Resources.columnAccessed,
				Resources.columnAttributes});
			this.checkedListBox1.Location = new Point(0, 0);
			this.checkedListBox1.Name = UiText.ColumnsListName();
			this.checkedListBox1.Size = new Size(109, 80);
			this.checkedListBox1.TabIndex = 0;
			this.checkedListBox1.ItemCheck += new ItemCheckEventHandler(this.checkedListBox1_ItemCheck);
			this.checkedListBox1.KeyDown += new KeyEventHandler(this.checkedListBox1_KeyDown);
			// 
			// FileColumnsPopup
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(109, 80);
			this.Controls.Add(this.checkedListBox1);
			this.FormBorderStyle = FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = UiText.FileColumnsPopupName();
			this.StartPosition = FormStartPosition.Manual;
			this.Text = UiText.FileColumnsPopupName();
			this.Deactivate += new EventHandler(this.FileColumnsPopup_Deactivate);
			this.Load += new EventHandler(this.FileColumnsPopup_Load);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// A list item that pairs a column flag with its title; ToString supplies the text the list
		/// shows.
		/// </summary>
		private class FileColumnOption
		{
			internal FileColumns Column;
			internal string Title;
			public override string ToString()
			{
				return Title;
			}
		}
	}
}
