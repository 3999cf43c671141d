using System.Windows.Forms;
using a;
namespace DriveSnap
{
	public partial class EditFolderDialog : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components = null;

		#region Windows Form Designer generated code

		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.chkEnabled = new System.Windows.Forms.CheckBox();
            this.m_panelSnapRetention = new DriveSnap.SnapRetentionPanel();
            this.m_pnlSchedules = new DriveSnap.SchedulesControl();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(406, 412);
            this.btnCancel.Name = UiText.CancelButtonName();
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = UiText.CancelButtonText();
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(406, 383);
            this.btnOk.Name = UiText.OkButtonName();
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 3;
            this.btnOk.Text = UiText.OkButtonText();
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.HandleOKButtonClicked);
            // 
            // chkEnabled
            // 
            this.chkEnabled.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.chkEnabled.AutoSize = true;
            this.chkEnabled.Location = new System.Drawing.Point(31, 403);
            this.chkEnabled.Name = UiText.EnabledCheckBoxName();
            this.chkEnabled.Size = new System.Drawing.Size(190, 17);
            this.chkEnabled.TabIndex = 2;
            this.chkEnabled.Text = UiText.EnabledCheckBoxText();
            this.chkEnabled.UseVisualStyleBackColor = true;
            // 
            // m_panelSnapRetention
            // 
            this.m_panelSnapRetention.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_panelSnapRetention.Location = new System.Drawing.Point(12, 253);
            this.m_panelSnapRetention.MinimumSize = new System.Drawing.Size(330, 120);
            this.m_panelSnapRetention.Name = UiText.RetentionPanelName();
            this.m_panelSnapRetention.Size = new System.Drawing.Size(330, 144);
            this.m_panelSnapRetention.TabIndex = 1;
            // 
            // m_pnlSchedules
            // 
            this.m_pnlSchedules.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_pnlSchedules.Location = new System.Drawing.Point(9, 12);
            this.m_pnlSchedules.Name = UiText.SchedulesPanelName();
            this.m_pnlSchedules.Size = new System.Drawing.Size(476, 235);
            this.m_pnlSchedules.TabIndex = 0;
            // 
            // EditFolderDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(493, 445);
            this.Controls.Add(this.chkEnabled);
            this.Controls.Add(this.m_panelSnapRetention);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.m_pnlSchedules);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(509, 484);
            this.Name = UiText.EditFolderDialogName();
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = UiText.EditFolderDialogText();
            this.Load += new System.EventHandler(this.HandleLoad);
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		#endregion

		private SchedulesControl m_pnlSchedules;
		private Button btnOk;
		private Button btnCancel;
		private SnapRetentionPanel m_panelSnapRetention;
		private CheckBox chkEnabled;
	}
}
