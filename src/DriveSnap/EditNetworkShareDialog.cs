/*
 * Edits a FolderLocation handed in through Share, which must be set before the form loads because
 * the Load handler reads it to fill the controls. Changes reach Share only in the OK click
 * handler, so cancelling leaves it untouched. The two name radios share one handler that enables
 * the name box and, for the default option, puts the folder path into it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using a;
using App.Archiving;
using Core;
using DriveSnap.Providers;

namespace DriveSnap
{
	/// <summary>
	/// A dialog to edit the properties of a network share.
	/// </summary>
	public class EditNetworkShareDialog : LimitSizingForm
	{
		/// <summary>
		/// The share to be edited [IN-OUT].
		/// </summary>
		internal FolderLocation Share;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private IContainer components;

		private GroupBox groupBoxName;

		private RadioButton radioDefaultName;

		private RadioButton radioCustomName;

		private TextBox textBoxName;

		private Button buttonOK;

		private Button buttonCancel;

		private ToolTip toolTip;

		private Button buttonManageCredentials;

		private ResourceCredentialControl resourceCredentialControl;

		private CheckBox checkBoxPromptToMount;

		private Label labelFolderPathValue;

		private Label labelFolderPath;

		private Label labelTimeAdded;

		/// <summary>
		/// Constructor.
		/// </summary>
		public EditNetworkShareDialog()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Initialization routine.
		/// </summary>
		private void EditNetworkShareDialog_Load(object sender, EventArgs e)
		{
			FileUtil.SetDarkTitleBar(this);
			Text = UiText.hmh() + this.Share.DisplayName();
			this.checkBoxPromptToMount.Checked = this.Share.PromptToMount;
			this.resourceCredentialControl.SetUsesCredentials(this.Share.UseResourceCredentials);
			this.resourceCredentialControl.SetPath(this.Share.FolderPath);
			this.labelFolderPathValue.Text = this.Share.FolderPath;
			// Checking the custom radio raises RadioName_CheckedChanged, which leaves the box text
			// alone because the default radio is unchecked; the name is filled on the next line.
			this.radioCustomName.Checked = true;
			this.textBoxName.Text = this.Share.DisplayName();
			this.radioDefaultName.Text = UiText.hmi() + this.Share.FolderPath;
			// Appends to the label's designer text instead of replacing it.
			this.labelTimeAdded.Text += UiText.fto() + DateTimeFormatter.FormatDate(this.Share.TimeAdded);
			this.UpdateToolTipActive();
			// Runs last so the name box state matches the radio chosen above.
			this.UpdateNameEnabled();
		}

		/// <summary>
		/// Turns the tooltips on or off according to the settings.
		/// </summary>
		internal void UpdateToolTipActive()
		{
			this.toolTip.Active = CacheManager.Settings.ShowToolTips;
		}

		/// <summary>
		/// Enables the name box only when a custom name is chosen.
		/// </summary>
		private void UpdateNameEnabled()
		{
			this.textBoxName.Enabled = this.radioCustomName.Checked;
		}

		/// <summary>
		/// When the user confirms the dialog, apply the changes.
		/// </summary>
		private void ButtonOK_Click(object sender, EventArgs e)
		{
			// Whichever radio is chosen, the box text is stored; with the default option it holds
			// FolderPath, copied in by RadioName_CheckedChanged. The button's DialogResult closes
			// the form with OK after this handler.
			this.Share.HiddenName = this.textBoxName.Text.Trim();
			this.Share.PromptToMount = this.checkBoxPromptToMount.Checked;
			this.Share.UseResourceCredentials = this.resourceCredentialControl.UsesCredentials();
		}

		/// <summary>
		/// Reacts to a change of the chosen name option.
		/// </summary>
		private void RadioName_CheckedChanged(object sender, EventArgs e)
		{
			// Both radios raise this handler, so it runs on any switch between them.
			if (this.radioDefaultName.Checked)
			{
				this.textBoxName.Text = this.Share.FolderPath;
			}
			this.UpdateNameEnabled();
		}

		/// <summary>
		/// Opens the credentials manager.
		/// </summary>
		private void ButtonManageCredentials_Click(object sender, EventArgs e)
		{
			using (ManageCredentialsDialog dialog = new ManageCredentialsDialog())
			{
				dialog.ShowDialog(this);
			}
			// Reloads the list after the modal manager closes so changes made there show up.
			this.resourceCredentialControl.UpdateStorageList();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// components owns the tooltip, so disposing it releases that too.
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			this.groupBoxName = new GroupBox();
			this.radioDefaultName = new RadioButton();
			this.radioCustomName = new RadioButton();
			this.textBoxName = new TextBox();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			this.toolTip = new ToolTip(this.components);
			this.buttonManageCredentials = new Button();
			this.resourceCredentialControl = new ResourceCredentialControl();
			this.checkBoxPromptToMount = new CheckBox();
			this.labelFolderPathValue = new Label();
			this.labelFolderPath = new Label();
			this.labelTimeAdded = new Label();
			this.groupBoxName.SuspendLayout();
			SuspendLayout();
			this.groupBoxName.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.groupBoxName.Controls.Add(this.radioDefaultName);
			this.groupBoxName.Controls.Add(this.radioCustomName);
			this.groupBoxName.Controls.Add(this.textBoxName);
			this.groupBoxName.Location = new System.Drawing.Point(12, 99);
			this.groupBoxName.Name = UiText.fsv();
			this.groupBoxName.Size = new System.Drawing.Size(359, 80);
			this.groupBoxName.TabIndex = 5;
			this.groupBoxName.TabStop = false;
			this.groupBoxName.Text = UiText.hmj();
			this.radioDefaultName.AutoSize = true;
			this.radioDefaultName.Location = new System.Drawing.Point(31, 19);
			this.radioDefaultName.Name = UiText.hmk();
			this.radioDefaultName.Size = new System.Drawing.Size(72, 17);
			this.radioDefaultName.TabIndex = 0;
			this.radioDefaultName.TabStop = true;
			this.radioDefaultName.Text = UiText.hml();
			this.radioDefaultName.UseVisualStyleBackColor = true;
			this.radioDefaultName.CheckedChanged += this.RadioName_CheckedChanged;
			this.radioCustomName.AutoSize = true;
			this.radioCustomName.Location = new System.Drawing.Point(32, 45);
			this.radioCustomName.Name = UiText.fsx();
			this.radioCustomName.Size = new System.Drawing.Size(14, 13);
			this.radioCustomName.TabIndex = 1;
			this.radioCustomName.TabStop = true;
			this.radioCustomName.UseVisualStyleBackColor = true;
			this.radioCustomName.CheckedChanged += this.RadioName_CheckedChanged;
			this.textBoxName.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.textBoxName.Location = new System.Drawing.Point(52, 42);
			this.textBoxName.Name = UiText.fsb();
			this.textBoxName.Size = new System.Drawing.Size(291, 20);
			this.textBoxName.TabIndex = 2;
			this.buttonOK.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.buttonOK.DialogResult = DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(380, 127);
			this.buttonOK.Name = UiText.fdc();
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 6;
			this.buttonOK.Text = UiText.fdd();
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += this.ButtonOK_Click;
			this.buttonCancel.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(380, 156);
			this.buttonCancel.Name = UiText.fde();
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 7;
			this.buttonCancel.Text = UiText.fdf();
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonManageCredentials.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.buttonManageCredentials.AutoSize = true;
			this.buttonManageCredentials.Location = new System.Drawing.Point(340, 59);
			this.buttonManageCredentials.Name = UiText.ggb();
			this.buttonManageCredentials.Size = new System.Drawing.Size(112, 23);
			this.buttonManageCredentials.TabIndex = 4;
			this.buttonManageCredentials.Text = UiText.fqm();
			this.toolTip.SetToolTip(this.buttonManageCredentials, UiText.ggc());
			this.buttonManageCredentials.UseVisualStyleBackColor = true;
			this.buttonManageCredentials.Click += this.ButtonManageCredentials_Click;
			this.resourceCredentialControl.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			this.resourceCredentialControl.Location = new System.Drawing.Point(40, 39);
			this.resourceCredentialControl.Name = UiText.hcs();
			this.resourceCredentialControl.Size = new System.Drawing.Size(412, 14);
			this.resourceCredentialControl.TabIndex = 2;
			this.toolTip.SetToolTip(this.resourceCredentialControl, UiText.hct());
			this.checkBoxPromptToMount.AutoSize = true;
			this.checkBoxPromptToMount.Checked = true;
			this.checkBoxPromptToMount.CheckState = CheckState.Checked;
			this.checkBoxPromptToMount.Location = new System.Drawing.Point(42, 63);
			this.checkBoxPromptToMount.Name = UiText.fsn();
			this.checkBoxPromptToMount.Size = new System.Drawing.Size(103, 17);
			this.checkBoxPromptToMount.TabIndex = 3;
			this.checkBoxPromptToMount.Text = UiText.fso();
			this.toolTip.SetToolTip(this.checkBoxPromptToMount, UiText.fsp());
			this.checkBoxPromptToMount.UseVisualStyleBackColor = true;
			this.labelFolderPathValue.AutoSize = true;
			this.labelFolderPathValue.Location = new System.Drawing.Point(97, 13);
			this.labelFolderPathValue.Name = UiText.hcw();
			this.labelFolderPathValue.Size = new System.Drawing.Size(116, 13);
			this.labelFolderPathValue.TabIndex = 1;
			this.labelFolderPathValue.Text = UiText.hcx();
			this.labelFolderPathValue.TextAlign = ContentAlignment.MiddleLeft;
			this.labelFolderPath.AutoSize = true;
			this.labelFolderPath.Location = new System.Drawing.Point(12, 13);
			this.labelFolderPath.Name = UiText.hcu();
			this.labelFolderPath.Size = new System.Drawing.Size(81, 13);
			this.labelFolderPath.TabIndex = 0;
			this.labelFolderPath.Text = UiText.hcv();
			this.labelTimeAdded.AutoSize = true;
			this.labelTimeAdded.Location = new System.Drawing.Point(21, 190);
			this.labelTimeAdded.Name = UiText.hmm();
			this.labelTimeAdded.Size = new System.Drawing.Size(109, 13);
			this.labelTimeAdded.TabIndex = 8;
			this.labelTimeAdded.Text = UiText.hmn();
			base.AcceptButton = this.buttonOK;
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.CancelButton = this.buttonCancel;
			base.ClientSize = new System.Drawing.Size(464, 213);
			base.Controls.Add(this.labelTimeAdded);
			base.Controls.Add(this.labelFolderPathValue);
			base.Controls.Add(this.labelFolderPath);
			base.Controls.Add(this.buttonManageCredentials);
			base.Controls.Add(this.resourceCredentialControl);
			base.Controls.Add(this.checkBoxPromptToMount);
			base.Controls.Add(this.groupBoxName);
			base.Controls.Add(this.buttonOK);
			base.Controls.Add(this.buttonCancel);
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(2000, 252);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(480, 252);
			base.Name = UiText.hmo();
			base.StartPosition = FormStartPosition.CenterParent;
			Text = UiText.hmo();
			base.Load += this.EditNetworkShareDialog_Load;
			this.groupBoxName.ResumeLayout(false);
			this.groupBoxName.PerformLayout();
			ResumeLayout(false);
			base.PerformLayout();
		}
	}
}
