/*
 * Shows a button that opens a FileColumnsPopup beneath itself for choosing which file columns are
 * visible. Before the popup is shown, FileColumnsNeeded lets the owner update selectedColumns,
 * which is then handed to the popup. Each change the popup reports is copied back into
 * selectedColumns and passed on through FileColumnsChanged.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using App.Archiving;
using a;

namespace DriveSnap
{
	public class FileColumnsButton : UserControl
	{
		#region private fields
		private IContainer components;
		private Button button;
		private ToolTip toolTip1;
		#endregion
		/// <summary>
		/// Starts with every column selected; an owner may overwrite it from a FileColumnsNeeded
		/// handler.
		/// </summary>
		internal FileColumns selectedColumns = FileColumns.All;

		public FileColumnsButton()
		{
			InitializeComponent();
		}

		void ForwardToDropDown(object sender, EventArgs e)
		{
			FileColumnsPopup popup = new FileColumnsPopup();
			popup.Font = this.Font;
			popup.AddColumnsChangedHandler(popup_SetValues);
			// Puts the popup's top-left corner at the button's bottom-left corner, in screen
			// coordinates.
			popup.Location = button.PointToScreen(new Point(button.ClientRectangle.Left, button.ClientRectangle.Bottom));
			// Raised before the copy below so that the owner's update reaches the popup.
			FileColumnsNeeded_Invoke();
			popup.selectedColumns = selectedColumns;
			popup.Show(this.FindForm());
		}
		void popup_SetValues(object sender, EventArgs e)
		{
			// The sender is the popup that raised its change event.
			FileColumnsPopup popup = sender as FileColumnsPopup;
			selectedColumns = popup.selectedColumns;
			FileColumnsChanged_Invoke(popup.selectedColumns);
		}

		/// <summary>
		/// Fired when owner must set fileColumns.
		/// </summary>
		[Category("Miscellaneous"), Description("Fired when owner must set fileColumns.")]
		public event EventHandler<EventArgs> FileColumnsNeeded;
		private void FileColumnsNeeded_Invoke()
		{
			FileColumnsNeeded?.Invoke(this, new EventArgs());
		}

		/// <summary>
		/// Fired when fileColumns has been changed.
		/// </summary>
		[Category("Miscellaneous"), Description("Fired when fileColumns has been changed.")]
		public event EventHandler<FileColumnsEventArgs> FileColumnsChanged;
		private void FileColumnsChanged_Invoke(FileColumns flags)
		{
			FileColumnsChanged?.Invoke(this, new FileColumnsEventArgs(flags));
		}

		internal void RefreshToolTipState()
		{
			toolTip1.Active = CacheManager.Settings.ShowToolTips;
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
			this.components = new Container();
			this.button = new Button();
			this.toolTip1 = new ToolTip(this.components);
			this.SuspendLayout();
			// 
			// button
			// 
			this.button.AutoSize = true;
			this.button.Location = new Point(0, 0);
			this.button.Name = UiText.ColumnsButtonName();
			this.button.Size = new Size(58, 23);
			this.button.TabIndex = 0;
			this.button.Text = UiText.ColumnsButtonText();
			this.toolTip1.SetToolTip(this.button, UiText.ColumnsButtonToolTip());
			this.button.UseVisualStyleBackColor = true;
			this.button.Click += new EventHandler(this.ForwardToDropDown);
			// 
			// FileColumnsButton
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.button);
			this.Name = UiText.FileColumnsButtonName();
			this.Size = new Size(58, 23);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
