/*
 * Rename form: CurrentName fills both the label and the edit box, and NewName returns the edited
 * text trimmed. The OK handler sets DialogResult to OK. Enter and Escape work through AcceptButton
 * and CancelButton, and the Cancel button also skips validation.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using a;
using Core;

namespace DriveSnap
{
    public class RenameDialog : Form
    {
        private System.ComponentModel.IContainer components;
        private Button okButton;
        private Button cancelButton;
        private Label volumeLabelLabel;
        private Label newVolumeLabelLabel;
        private TextBox newVolumeLabelTextBox;
        private Label volumeLabelValue;

        public RenameDialog()
        {
            InitializeComponent();
            // The window icon is taken from the running executable.
            Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath);
            FileUtil.SetDarkTitleBar(this);
        }

        internal string CurrentName
        {
            get
            {
                return volumeLabelValue.Text;
            }
            set
            {
                // Pre-filling the edit box means an unchanged OK returns the current name.
                newVolumeLabelTextBox.Text = volumeLabelValue.Text = value;
            }
        }

        internal string NewName
        {
            get
            {
                return newVolumeLabelTextBox.Text.Trim();
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

        private void RenameDialog_Activated(object sender, EventArgs e)
        {
            // Focus moves to the edit box each time the form is activated, not only on first show.
            newVolumeLabelTextBox.Focus();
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
            okButton = new Button();
            cancelButton = new Button();
            volumeLabelLabel = new Label();
            newVolumeLabelLabel = new Label();
            newVolumeLabelTextBox = new TextBox();
            volumeLabelValue = new Label();
            SuspendLayout();
            // okButton
            // 
            okButton.Location = new Point(118, 79);
            okButton.Name = a.UiText.fdc();
            okButton.Size = new Size(75, 23);
            okButton.TabIndex = 0;
            okButton.Text = a.UiText.fdd();
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += new EventHandler(okButton_Click);
            // cancelButton
            // 
            cancelButton.CausesValidation = false;
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new Point(210, 79);
            cancelButton.Name = a.UiText.fde();
            cancelButton.Size = new Size(75, 23);
            cancelButton.TabIndex = 1;
            cancelButton.Text = a.UiText.fdf();
            cancelButton.UseVisualStyleBackColor = true;
            // 
            // volumeLabelLabel
            // 
            volumeLabelLabel.AutoSize = true;
            volumeLabelLabel.Location = new Point(14, 15);
            volumeLabelLabel.Name = a.UiText.fid();
            volumeLabelLabel.Size = new Size(76, 13);
            volumeLabelLabel.TabIndex = 2;
            volumeLabelLabel.Text = a.UiText.fie();
            // 
            // newVolumeLabelLabel
            // 
            newVolumeLabelLabel.AutoSize = true;
            newVolumeLabelLabel.Location = new Point(27, 42);
            newVolumeLabelLabel.Name = a.UiText.fif();
            newVolumeLabelLabel.Size = new Size(63, 13);
            newVolumeLabelLabel.TabIndex = 3;
            newVolumeLabelLabel.Text = a.UiText.fig();
            // 
            // newVolumeLabelTextBox
            // 
            newVolumeLabelTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            newVolumeLabelTextBox.Location = new Point(97, 39);
            newVolumeLabelTextBox.Name = a.UiText.fih();
            newVolumeLabelTextBox.Size = new Size(187, 20);
            newVolumeLabelTextBox.TabIndex = 5;
            // 
            // volumeLabelValue
            // 
            volumeLabelValue.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            volumeLabelValue.Location = new Point(97, 11);
            volumeLabelValue.Name = a.UiText.fii();
            volumeLabelValue.Size = new Size(187, 21);
            volumeLabelValue.TabIndex = 7;
            volumeLabelValue.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // RenameDialog
            // 
            AcceptButton = okButton;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = cancelButton;
            ClientSize = new Size(297, 112);
            ControlBox = false;
            Controls.Add(volumeLabelValue);
            Controls.Add(newVolumeLabelTextBox);
            Controls.Add(newVolumeLabelLabel);
            Controls.Add(volumeLabelLabel);
            Controls.Add(cancelButton);
            Controls.Add(okButton);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = a.UiText.fij();
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = a.UiText.fik();
            Activated += new EventHandler(RenameDialog_Activated);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
