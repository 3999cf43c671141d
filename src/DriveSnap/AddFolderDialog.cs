/*
 * Lets the user pick a folder inside one location and registers it there as a snap group. The
 * caller sets Target before showing the dialog, since Load reads it to fill the caption and
 * prefill the text box with the location path. The folder can be typed, auto-completed, corrected
 * on leaving the box, or chosen in a folder browser. On OK, the text is checked against the
 * location and its existing groups. A failure resets DialogResult so the dialog stays open;
 * success strips the location prefix and stores the new group in LastResult.
 */
using System;
using System.Windows.Forms;
using a;
using App.Archiving;
using Core;
using Control = System.Windows.Forms.Control;
using Image = System.Drawing.Image;

namespace DriveSnap
{
	public class AddFolderDialog : LimitSizingForm
	{
		/// <summary>
		/// Must be set before the form is shown, because the Load handler dereferences it.
		/// </summary>
		internal LocationBase Target;
		/// <summary>
		/// Holds the group returned by AddSnapGroup after a valid OK; left untouched when
		/// validation fails.
		/// </summary>
		internal SnapGroup LastResult;

		private System.ComponentModel.IContainer components;
		private TextBox txbxServerAnsicherheit;
		private Button btnPickFolder;
		private Label lblFolder;
		private Button btnOk;
		private Button btnCancel;
		private ToolTip tttActionTips;
		private CheckBox chkFolderAsShare;

		#region Constructor

		public AddFolderDialog()
		{
			InitializeComponent();
		}

		#endregion Constructor

		#region Form Events

		private void Handle_Form_Load(object sender, EventArgs e)
		{
			FileUtil.SetDarkTitleBar(this);

			Text = UiText.AddFolderCaption() + Target.DisplayName();
			txbxServerAnsicherheit.Text = Target.LocationPath();
			// The share option is offered, and checked by default, only when the location has a
			// non-empty path.
			chkFolderAsShare.Checked = chkFolderAsShare.Enabled = !String.IsNullOrEmpty(Target.LocationPath());
			txbxServerAnsicherheit.Select();
			// The caret goes to the end so a sub folder can be typed straight after the prefilled
			// location path.
			txbxServerAnsicherheit.SelectionStart = txbxServerAnsicherheit.Text.Length;
			ApplyTooltipState();
		}

		internal void ApplyTooltipState()
		{
			tttActionTips.Active = CacheManager.Settings.ShowToolTips;
		}

		#endregion Form Events

		#region ConfigureSubFolder

		private void MessageBoxError(string errorMessage)
		{
			// btnOk carries DialogResult.OK, so clicking it would close the modal form; setting
			// None keeps the dialog open for a correction.
			DialogResult = DialogResult.None;

			Messages.DialogService.ShowMessage(this, errorMessage, System.Windows.Forms.MessageBoxIcon.Error, false);
			txbxServerAnsicherheit.Focus();
		}

		private bool IsNewItemValid(string itemName)
		{
			if (string.IsNullOrEmpty(itemName))
			{
				MessageBoxError(UiText.AddFolderMissing());
				return false;
			}
			if ((Target is DriveSnap.Providers.VolumeLocation) && (!Target.TryConnect(true)))
			{
				MessageBoxError(string.Concat(UiText.AddFolderUnsharedDrive(), Target.DisplayName(), UiText.AddFolderUnsharedDrive2()));
				return false;
			}
			// Both sides are lowercased, so D:\Data\Photos passes for a location D:\data\. The
			// Substring in HandleOk_Click relies on this prefix being present.
			if (!itemName.ToLower().StartsWith(Target.LocationPath().ToLower()))
			{
				MessageBoxError(string.Concat(UiText.AddFolderNotDrive1(), itemName, UiText.AddFolderNotPath2(), Target.DisplayName(), UiText.AddFolderNotTemplateDriveName()));
				return false;
			}
			else if (Target.HasSnapGroup(itemName))
			{
				MessageBoxError(string.Concat(UiText.AddFolderNotDrive1(), itemName, UiText.AddFolderNotResultSize(), Environment.NewLine, UiText.AddFolderNotTemplate(), Target.DisplayName(), UiText.AddFolderNotTemplateDriveName()));
				return false;
			}
			return true;
		}

		private void PickFolder(object sender, EventArgs e)
		{
			if (Target.TryConnect(true))
			{
				string selectedPath = txbxServerAnsicherheit.Text;
				// A typed folder outside the location, compared without regard to case, falls back
				// to the location path.
				if (!FileUtil.IsValidFolder(selectedPath, 100) || !selectedPath.StartsWith(Target.LocationPath(), StringComparison.OrdinalIgnoreCase))
				{
					selectedPath = Target.LocationPath();
				}
				FolderBrowserDialog fbd = new FolderBrowserDialog()
				{
					SelectedPath = selectedPath,
					Description = string.Concat(UiText.AddFolderPickDescription(), Target.DisplayName(), UiText.AddFolderPickDescription2()),
					ShowNewFolderButton = true,
				};

				// The browser's choice replaces the text only on OK, and the browser is disposed
				// either way.
				if (fbd.ShowDialog(this.FindForm()) == System.Windows.Forms.DialogResult.OK)
				{
					txbxServerAnsicherheit.Text = fbd.SelectedPath;
				}
				fbd.Dispose();
			}
			else
			{
				Messages.DialogService.ShowMessage(this, Target.DisplayName() + UiText.AddFolderPickMissing(), MessageBoxIcon.Error, false);
			}
		}

		private void FixFolderPath(object sender, EventArgs e)
		{
			string correctedPath;
			if (FileUtil.TryFindPath(txbxServerAnsicherheit.Text, out correctedPath, 5000))
			{
				txbxServerAnsicherheit.Text = correctedPath;
			}
		}

		private void HandleOk_Click(object sender, EventArgs e)
		{
			string itemName = txbxServerAnsicherheit.Text.Trim();
			if (IsNewItemValid(itemName))
			{
				// Example: location D:\data\ and item D:\data\Photos leave Photos as the group
				// name.
				string nameWithoutTemplate = itemName.Substring(Target.LocationPath().Length);
				LastResult = Target.AddSnapGroup(nameWithoutTemplate, chkFolderAsShare.Checked);
			}
		}

		#endregion ConfigureSubFolder

		#region Designer

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			txbxServerAnsicherheit = new TextBox();
			btnPickFolder = new Button();
			lblFolder = new Label();
			btnOk = new Button();
			btnCancel = new Button();
			tttActionTips = new ToolTip(components);
			chkFolderAsShare = new CheckBox();
			SuspendLayout();
			// 
			// txbxServerAnsicherheit
			// 
			txbxServerAnsicherheit.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			txbxServerAnsicherheit.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
			txbxServerAnsicherheit.AutoCompleteSource = AutoCompleteSource.FileSystemDirectories;
			txbxServerAnsicherheit.Location = new System.Drawing.Point(12, 31);
			txbxServerAnsicherheit.Name = UiText.FolderTextBoxName();
			txbxServerAnsicherheit.Size = new System.Drawing.Size(311, 20);
			txbxServerAnsicherheit.TabIndex = 2;
			txbxServerAnsicherheit.Leave += new EventHandler(FixFolderPath);
			// 
			// btnPickFolder
			// 
			btnPickFolder.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			btnPickFolder.Location = new System.Drawing.Point(329, 29);
			btnPickFolder.Name = UiText.PickButtonName();
			btnPickFolder.Size = new System.Drawing.Size(46, 23);
			btnPickFolder.TabIndex = 3;
			btnPickFolder.Text = UiText.PickButtonText();
			btnPickFolder.UseVisualStyleBackColor = true;
			btnPickFolder.Click += new EventHandler(PickFolder);
			// 
			// lblFolder
			// 
			lblFolder.AutoSize = true;
			lblFolder.Location = new System.Drawing.Point(12, 13);
			lblFolder.Name = UiText.FolderLabelName();
			lblFolder.Size = new System.Drawing.Size(116, 13);
			lblFolder.TabIndex = 0;
			lblFolder.Text = UiText.AddFolderLabelText();
			// 
			// btnOk
			// 
			btnOk.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			btnOk.DialogResult = DialogResult.OK;
			btnOk.Location = new System.Drawing.Point(219, 68);
			btnOk.Name = UiText.OkButtonName();
			btnOk.Size = new System.Drawing.Size(75, 23);
			btnOk.TabIndex = 4;
			btnOk.Text = UiText.OkButtonText();
			btnOk.UseVisualStyleBackColor = true;
			btnOk.Click += new EventHandler(HandleOk_Click);
			// 
			// btnCancel
			// 
			btnCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.Location = new System.Drawing.Point(300, 68);
			btnCancel.Name = UiText.CancelButtonName();
			btnCancel.Size = new System.Drawing.Size(75, 23);
			btnCancel.TabIndex = 5;
			btnCancel.Text = UiText.CancelButtonText();
			btnCancel.UseVisualStyleBackColor = true;
			// 
			// chkFolderAsShare
			// 
			chkFolderAsShare.AutoSize = true;
			chkFolderAsShare.Checked = true;
			chkFolderAsShare.CheckState = CheckState.Checked;
			chkFolderAsShare.Location = new System.Drawing.Point(134, 12);
			chkFolderAsShare.Name = UiText.FolderAsShareCheckName();
			chkFolderAsShare.Size = new System.Drawing.Size(74, 17);
			chkFolderAsShare.TabIndex = 1;
			chkFolderAsShare.Text = UiText.FolderAsShareCheckText();
			tttActionTips.SetToolTip(chkFolderAsShare, UiText.FolderAsShareCheckTip());
			chkFolderAsShare.UseVisualStyleBackColor = true;
			// 
			// AddFolderDialog
			// 
			AcceptButton = btnOk;
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = btnCancel;
			ClientSize = new System.Drawing.Size(387, 103);
			Controls.Add(chkFolderAsShare);
			Controls.Add(txbxServerAnsicherheit);
			Controls.Add(btnPickFolder);
			Controls.Add(lblFolder);
			Controls.Add(btnOk);
			Controls.Add(btnCancel);
			MaximizeBox = false;
			MaximumSize = new System.Drawing.Size(2000, 142);
			MinimizeBox = false;
			MinimumSize = new System.Drawing.Size(300, 142);
			Name = UiText.AddFolderFormName();
			StartPosition = FormStartPosition.CenterParent;
			Text = UiText.AddFolderTitle();
			Load += new EventHandler(Handle_Form_Load);
			ResumeLayout(false);
			PerformLayout();
		}

		#endregion Designer
	}
}
