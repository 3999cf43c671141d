/*
 * Registers a network folder as a new source. The root of the typed path becomes a FolderLocation
 * added to CacheManager.Sources, and the rest of the path becomes a snap group under it. When the
 * path changes, through the picker or by leaving the text box, UpdateControlStates shows the
 * derived root and passes the path to the credential control. On OK, ValidateCustomRoot checks the
 * path and derives the root. Any error resets DialogResult, which HandleOk_Click reads as its
 * signal to stop, so the dialog stays open. A root that CacheManager already knows is refused too,
 * and the finished share is left in Share.
 */
using System;
using System.IO;
using System.Windows.Forms;
using a;
using App.Archiving;
using Core;
using DriveSnap.Providers;
using Control = System.Windows.Forms.Control;

namespace DriveSnap
{
	/// <summary>
	/// Dialog for creating a share to an UNC-path
	/// </summary>
	public class AddNetworkShareDialog : LimitSizingForm
	{
		/// <summary>
		/// Assigned only after every check passes; stays unset when the dialog is cancelled or each
		/// OK attempt fails.
		/// </summary>
		internal FolderLocation Share;

		private System.ComponentModel.IContainer components;
		private TextBox txbParentFolder;
		private Button btnPickFolder;
		private Label lblParentFolder;
		private Button btnOk;
		private Button btnCancel;
		private ToolTip tttActionTips;
		private Label lblTemplateCaption;
		private Label lblTemplateFolderName;
		private Label lblInfo;
		private TextBox txbHiddenName;
		private Label lblHiddenName;
		private Label lblHint;
		private CheckBox chkPromptToMount;
		private ResourceCredentialControl cctResCredentialControl;
		private Button btnManageCredentials;
		private CheckBox chkParentFolderAsShare;

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="AddNetworkShareDialog" /> class.
		/// </summary>
		public AddNetworkShareDialog()
		{
			InitializeComponent();
		}

		#endregion Constructor

		#region Form Events

		private void Handle_Form_Load(object sender, EventArgs e)
		{
			// init UI
			lblTemplateFolderName.Text = string.Empty;
			// The empty path resets the credential control until a folder is entered.
			cctResCredentialControl.SetPath(string.Empty);
			FileUtil.SetDarkTitleBar(this);
			ApplyTooltipState();
		}

		internal void ApplyTooltipState()
		{
			tttActionTips.Active = CacheManager.Settings.ShowToolTips;
		}

		private void UpdateControlStates()
		{
			lblTemplateFolderName.Text = GetRootFolderFromPath(txbParentFolder.Text);
			cctResCredentialControl.SetPath(txbParentFolder.Text);
		}

		#endregion Form Events

		#region AddNewNetworkShare

		private void MessageBoxError(string errorMessage)
		{
			DialogResult = DialogResult.None;
			Messages.DialogService.ShowMessage(this, errorMessage, System.Windows.Forms.MessageBoxIcon.Error, false);
		}

		private void PickFolder(object sender, EventArgs e)
		{
			string selectedPath = txbParentFolder.Text;
			// An unusable typed path makes the browser start in the user's Personal folder
			// instead.
			if (!FileUtil.IsValidFolder(selectedPath, 100))
			{
				selectedPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			}
			FolderBrowserDialog fbd = new FolderBrowserDialog()
			{
				SelectedPath = selectedPath,
				Description = UiText.AddCustomRootPickDescription(),
				ShowNewFolderButton = true,
			};

			if (fbd.ShowDialog(this.FindForm()) == System.Windows.Forms.DialogResult.OK)
			{
				// Only paths with the UNC prefix are accepted; any other path is reported, and the
				// text box keeps its old value.
				if (fbd.SelectedPath.StartsWith(UiText.UncPrefix()))
				{
					cctResCredentialControl.SetPath(fbd.SelectedPath);
					txbParentFolder.Text = fbd.SelectedPath;
						
					UpdateControlStates();
				}
				else
				{
					Messages.DialogService.ShowMessage(this, UiText.PathNotAccepted() + fbd.SelectedPath + UiText.NetworkPathOnly(), System.Windows.Forms.MessageBoxIcon.Error, false);
				}
			}
			fbd.Dispose();
		}

		private string GetRootFolderFromPath(string path)
		{
			string rootFolder = string.Empty;
			if (!string.IsNullOrEmpty(path))
			{
				// Any exception from building the DirectoryInfo or finding the root leaves
				// rootFolder empty, and ValidateCustomRoot reports an empty root as not a network
				// path.
				try
				{
					DirectoryInfo di = new DirectoryInfo(path);
					// The top of the path; for a UNC path this is the "\\server\share" root, where
					// a walk up the DirectoryInfo parents stops on Windows.
					rootFolder = ShareConnector.Root(path);
				}
				catch (Exception) { }
			}
			// Without the trailing backslash, the root's length cuts exactly the share part off
			// the full path in HandleOk_Click.
			return rootFolder.TrimEnd('\\');
		}

		/// <summary>
		/// Runs three checks in order (empty, not a valid folder, no root). It returns the root, or
		/// an empty string after showing an error and setting DialogResult to None.
		/// </summary>
		private string ValidateCustomRoot(string customRoot)
		{
			string rootFolder = string.Empty;
			if (string.IsNullOrEmpty(customRoot))
			{
				MessageBoxError(UiText.AddFolderMissing());
			}
			else if (!FileUtil.IsValidFolder(customRoot, 1000))
			{
				MessageBoxError(UiText.AddCustomRootInvalid() + customRoot + UiText.AddCustomRootInvalid2());
			}
			else
			{
				rootFolder = GetRootFolderFromPath(customRoot);
				if (string.IsNullOrEmpty(rootFolder))
				{
					MessageBoxError(UiText.AddCustomRootInvalid() + customRoot + UiText.NetworkPathOnly());
				}
			}
			// Focus goes back to the path box whether or not validation passed.
			txbParentFolder.Focus();
			return rootFolder;
		}

		private void HandleOk_Click(object sender, EventArgs e)
		{
			string customRoot = txbParentFolder.Text;
			string rootFolder = ValidateCustomRoot(customRoot);
			// The OK button has already set DialogResult to OK and only MessageBoxError changes
			// it, so a value that is still OK means validation passed.
			if (DialogResult == DialogResult.OK)
			{
				// Example: the path \\srv\data\photos with root \\srv\data gives photos; typing
				// the root alone gives an empty sub folder.
				string subfolder = customRoot.Substring(rootFolder.Length).Trim('\\');
				// An existing source with this root stops here, so the dialog stays open and Share
				// is not assigned.
				if (CacheManager.FindFolderByPath(rootFolder) != null)
				{
					MessageBoxError(UiText.AddCustomRootExists() + rootFolder + UiText.AddCustomRootExists2());
					return;
				}
				Share = new FolderLocation()
				{
					IsAvailable = true,
					FolderPath = rootFolder
				};
				Share.HiddenName = txbHiddenName.Text.Trim();
				// If the creation time cannot be read, the failure is ignored and the property
				// keeps its default.
				try
				{
					Share.CreationTime = System.IO.File.GetCreationTime(rootFolder);
				}
				catch (Exception) { }
				Share.TimeAdded = DateTime.Now;
				Share.UseResourceCredentials = cctResCredentialControl.UsesCredentials();
				Share.PromptToMount = chkPromptToMount.Checked;
				// add the root element to the sources before adding its sub folder
				lock (CacheManager.Sources)
				{
					// Locking the shared list serializes this add with any other code that locks
					// CacheManager.Sources.
					CacheManager.Sources.Add(Share);
				}
				Share.AddSnapGroup(subfolder, chkParentFolderAsShare.Checked);
			}
		}

		/// <summary>
		/// Handles the Leave event of the txbParentFolder control. 
		/// Tries to correct the typed path.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void FixParentFolder(object sender, EventArgs e)
		{
			string correctedPath;
			if (FileUtil.TryFindPath(txbParentFolder.Text, out correctedPath, 5000))
			{
				txbParentFolder.Text = correctedPath;
			}
			// Runs even when no correction is found, so the root label and the credential control
			// follow whatever was typed.
			UpdateControlStates();
		}

		#endregion AddNewNetworkShare

		#region ChangeCredentialsClick

		/// <summary>
		/// Handles the Click event of the btnManageCredentials control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void ChangeCredentialsClick(object sender, EventArgs e)
		{
			// ShowDialog does not dispose the form when it closes, so it is disposed here. The
			// storage list is then reloaded so that credentials changed in that dialog show up.
			ManageCredentialsDialog mcd = new ManageCredentialsDialog();
			mcd.ShowDialog(this);
			mcd.Dispose();
			cctResCredentialControl.UpdateStorageList();
		}

		#endregion ChangeCredentialsClick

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddNetworkShareDialog));
			txbParentFolder = new TextBox();
			btnPickFolder = new Button();
			lblParentFolder = new Label();
			btnOk = new Button();
			btnCancel = new Button();
			tttActionTips = new ToolTip(components);
			txbHiddenName = new TextBox();
			chkPromptToMount = new CheckBox();
			cctResCredentialControl = new ResourceCredentialControl();
			btnManageCredentials = new Button();
			chkParentFolderAsShare = new CheckBox();
			lblTemplateCaption = new Label();
			lblTemplateFolderName = new Label();
			lblInfo = new Label();
			lblHiddenName = new Label();
			lblHint = new Label();
			SuspendLayout();
			// 
			// txbParentFolder
			// 
			txbParentFolder.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			txbParentFolder.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
			txbParentFolder.AutoCompleteSource = AutoCompleteSource.FileSystemDirectories;
			txbParentFolder.Location = new System.Drawing.Point(98, 161);
			txbParentFolder.Name = UiText.FolderTextBoxName();
			txbParentFolder.Size = new System.Drawing.Size(320, 20);
			txbParentFolder.TabIndex = 5;
			tttActionTips.SetToolTip(txbParentFolder, UiText.FolderTextBoxTip());
			txbParentFolder.Leave += new EventHandler(FixParentFolder);
			// 
			// btnPickFolder
			// 
			btnPickFolder.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			btnPickFolder.Location = new System.Drawing.Point(428, 159);
			btnPickFolder.Name = UiText.PickButtonName();
			btnPickFolder.Size = new System.Drawing.Size(46, 23);
			btnPickFolder.TabIndex = 6;
			btnPickFolder.Text = UiText.PickButtonText();
			tttActionTips.SetToolTip(btnPickFolder, UiText.PickButtonTip());
			btnPickFolder.UseVisualStyleBackColor = true;
			btnPickFolder.Click += new EventHandler(PickFolder);
			// 
			// lblParentFolder
			// 
			lblParentFolder.AutoSize = true;
			lblParentFolder.Location = new System.Drawing.Point(11, 164);
			lblParentFolder.Name = UiText.FolderLabelName();
			lblParentFolder.Size = new System.Drawing.Size(83, 13);
			lblParentFolder.TabIndex = 4;
			lblParentFolder.Text = UiText.ParentFolderLabelText();
			// 
			// btnOk
			// 
			btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btnOk.DialogResult = DialogResult.OK;
			btnOk.Location = new System.Drawing.Point(316, 276);
			btnOk.Name = UiText.OkButtonName();
			btnOk.Size = new System.Drawing.Size(75, 23);
			btnOk.TabIndex = 13;
			btnOk.Text = UiText.OkButtonText();
			btnOk.UseVisualStyleBackColor = true;
			btnOk.Click += new EventHandler(HandleOk_Click);
			// 
			// btnCancel
			// 
			btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.Location = new System.Drawing.Point(397, 276);
			btnCancel.Name = UiText.CancelButtonName();
			btnCancel.Size = new System.Drawing.Size(75, 23);
			btnCancel.TabIndex = 14;
			btnCancel.Text = UiText.CancelButtonText();
			btnCancel.UseVisualStyleBackColor = true;
			// 
			// txbHiddenName
			// 
			txbHiddenName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			txbHiddenName.Location = new System.Drawing.Point(98, 246);
			txbHiddenName.Name = UiText.HiddenNameTextBoxName();
			txbHiddenName.Size = new System.Drawing.Size(376, 20);
			txbHiddenName.TabIndex = 12;
			tttActionTips.SetToolTip(txbHiddenName, UiText.HiddenNameTip());
			// 
			// chkPromptToMount
			// 
			chkPromptToMount.AutoSize = true;
			chkPromptToMount.Checked = true;
			chkPromptToMount.CheckState = CheckState.Checked;
			chkPromptToMount.Location = new System.Drawing.Point(98, 211);
			chkPromptToMount.Name = UiText.MountCheckName();
			chkPromptToMount.Size = new System.Drawing.Size(103, 17);
			chkPromptToMount.TabIndex = 8;
			chkPromptToMount.Text = UiText.MountCheckText();
			tttActionTips.SetToolTip(chkPromptToMount, UiText.MountCheckTip());
			chkPromptToMount.UseVisualStyleBackColor = true;
			// 
			// cctResCredentialControl
			// 
			cctResCredentialControl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			cctResCredentialControl.Location = new System.Drawing.Point(96, 187);
			cctResCredentialControl.Name = UiText.CredentialControlName();
			cctResCredentialControl.Size = new System.Drawing.Size(374, 14);
			cctResCredentialControl.TabIndex = 7;
			tttActionTips.SetToolTip(cctResCredentialControl, UiText.CredentialControlTip());
			// 
			// btnManageCredentials
			// 
			btnManageCredentials.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			btnManageCredentials.AutoSize = true;
			btnManageCredentials.Location = new System.Drawing.Point(362, 207);
			btnManageCredentials.Name = UiText.ManageCredentialsButtonName();
			btnManageCredentials.Size = new System.Drawing.Size(112, 23);
			btnManageCredentials.TabIndex = 10;
			btnManageCredentials.Text = UiText.ManageCredentialsButtonText();
			tttActionTips.SetToolTip(btnManageCredentials, UiText.ManageCredentialsButtonTip());
			btnManageCredentials.UseVisualStyleBackColor = true;
			btnManageCredentials.Click += new EventHandler(ChangeCredentialsClick);
			// 
			// chkParentFolderAsShare
			// 
			chkParentFolderAsShare.AutoSize = true;
			chkParentFolderAsShare.Checked = true;
			chkParentFolderAsShare.CheckState = CheckState.Checked;
			chkParentFolderAsShare.Location = new System.Drawing.Point(207, 211);
			chkParentFolderAsShare.Name = UiText.FolderAsShareCheckName();
			chkParentFolderAsShare.Size = new System.Drawing.Size(74, 17);
			chkParentFolderAsShare.TabIndex = 9;
			chkParentFolderAsShare.Text = UiText.FolderAsShareCheckText();
			tttActionTips.SetToolTip(chkParentFolderAsShare, UiText.FolderAsShareCheckTip());
			chkParentFolderAsShare.UseVisualStyleBackColor = true;
			// 
			// lblTemplateCaption
			// 
			lblTemplateCaption.AutoSize = true;
			lblTemplateCaption.Location = new System.Drawing.Point(13, 40);
			lblTemplateCaption.Name = UiText.TemplateCaptionLabelName();
			lblTemplateCaption.Size = new System.Drawing.Size(81, 13);
			lblTemplateCaption.TabIndex = 1;
			lblTemplateCaption.Text = UiText.TemplateCaptionLabelText();
			// 
			// lblTemplateFolderName
			// 
			lblTemplateFolderName.AutoSize = true;
			lblTemplateFolderName.Location = new System.Drawing.Point(98, 40);
			lblTemplateFolderName.Name = UiText.TemplateFolderLabelName();
			lblTemplateFolderName.Size = new System.Drawing.Size(116, 13);
			lblTemplateFolderName.TabIndex = 2;
			lblTemplateFolderName.Text = UiText.TemplateFolderLabelText();
			lblTemplateFolderName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblInfo
			// 
			lblInfo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			lblInfo.BackColor = System.Drawing.SystemColors.Info;
			lblInfo.BorderStyle = BorderStyle.FixedSingle;
			lblInfo.Location = new System.Drawing.Point(11, 11);
			lblInfo.Name = UiText.InfoLabelName();
			lblInfo.Padding = new Padding(3, 0, 0, 0);
			lblInfo.Size = new System.Drawing.Size(463, 23);
			lblInfo.TabIndex = 0;
			lblInfo.Text = UiText.InfoLabelText();
			lblInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblHiddenName
			// 
			lblHiddenName.AutoSize = true;
			lblHiddenName.Location = new System.Drawing.Point(25, 249);
			lblHiddenName.Name = UiText.HiddenNameLabelName();
			lblHiddenName.Size = new System.Drawing.Size(69, 13);
			lblHiddenName.TabIndex = 11;
			lblHiddenName.Text = UiText.HiddenNameLabelText();
			// 
			// lblHint
			// 
			lblHint.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			lblHint.BackColor = System.Drawing.SystemColors.Info;
			lblHint.BorderStyle = BorderStyle.FixedSingle;
			lblHint.Location = new System.Drawing.Point(11, 73);
			lblHint.Name = UiText.HintLabelName();
			lblHint.Padding = new Padding(3, 0, 0, 0);
			lblHint.Size = new System.Drawing.Size(463, 81);
			lblHint.TabIndex = 3;
			lblHint.Text = UiText.HintLabelText();
			lblHint.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// AddNetworkShareDialog
			// 
			AcceptButton = btnOk;
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = btnCancel;
			ClientSize = new System.Drawing.Size(484, 307);
			Controls.Add(chkParentFolderAsShare);
			Controls.Add(btnManageCredentials);
			Controls.Add(cctResCredentialControl);
			Controls.Add(chkPromptToMount);
			Controls.Add(lblHint);
			Controls.Add(lblHiddenName);
			Controls.Add(txbHiddenName);
			Controls.Add(lblInfo);
			Controls.Add(lblTemplateFolderName);
			Controls.Add(lblTemplateCaption);
			Controls.Add(txbParentFolder);
			Controls.Add(btnPickFolder);
			Controls.Add(lblParentFolder);
			Controls.Add(btnOk);
			Controls.Add(btnCancel);
			MaximizeBox = false;
			MaximumSize = new System.Drawing.Size(1000, 346);
			MinimizeBox = false;
			MinimumSize = new System.Drawing.Size(500, 346);
			Name = UiText.AddNetworkShareFormName();
			StartPosition = FormStartPosition.CenterParent;
			Text = UiText.AddNetworkShareTitle();
			Load += new EventHandler(Handle_Form_Load);
			ResumeLayout(false);
			PerformLayout();
		}

		#endregion Designer
	}
}
