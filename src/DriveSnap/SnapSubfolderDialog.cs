/*
 * Asks for a subfolder, offers completions drawn from SubfolderCatalog's tree, and reports the
 * accepted text in SelectedPath. The caller sets SubfolderCatalog, and optionally SelectedPath,
 * before showing the dialog, because Load reads them. OK trims the text, drops trailing k.Slash
 * characters and accepts empty input as an empty SelectedPath. Any other text must start with
 * k.StarterOrange and match a suggestion case-insensitively, and a failed check keeps the dialog
 * open through Refuse.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Windows.Forms;
using App.Archiving;
using Core;

namespace DriveSnap
{
    public class SnapSubfolderDialog : LimitSizingForm
    {
        /// <summary>
        /// Must be set before the dialog loads, because Load calls Tree() on it.
        /// </summary>
        internal Snapshot SubfolderCatalog;
        private System.ComponentModel.IContainer components = null;
        private DriveSnap.CueTextBox TB_Subfolder_Name;
        private System.Windows.Forms.Label Lab_Subfolder;
        private System.Windows.Forms.Button Button_OK;
        private System.Windows.Forms.Button Button_Cancel;
        private System.Windows.Forms.Button Clear;
        internal string SelectedPath = string.Empty;

        public SnapSubfolderDialog()
        {
            InitializeComponent();
        }

        private void Snap_Subfolder_Dialog_Load(object s, EventArgs e)
        {
            FileUtil.SetDarkTitleBar(this);
            TB_Subfolder_Name.AutoCompleteSource = AutoCompleteSource.CustomSource;
            TB_Subfolder_Name.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
            // These suggestions replace the file-system directory source set in
            // InitializeComponent, and they are also the list CorrectSubfolder checks against.
            TB_Subfolder_Name.AutoCompleteCustomSource = SubfolderCatalog.Tree().SubfolderSuggestions();
            TB_Subfolder_Name.CueText = MainUIstrings.Contextual_Help.Snap_Subfolder_Dialog_Suggestion_Tip;
            if (!string.IsNullOrEmpty(this.SelectedPath))
            {
                // A preset path gets the k.StarterOrange prefix if it does not already start with
                // it.
                TB_Subfolder_Name.Text = this.SelectedPath.StartsWith(k.StarterOrange) ? this.SelectedPath : k.StarterOrange + this.SelectedPath;
            }
            TB_Subfolder_Name.Select();
            // Puts the caret at the end so that typing extends the preset text.
            TB_Subfolder_Name.SelectionStart = TB_Subfolder_Name.Text.Length;
        }

        private void Refuse(string msg)
        {
            // Button_OK's DialogResult is OK, so without this reset the form would close after an
            // error.
            this.DialogResult = DialogResult.None;
            Messages.DialogService.ShowMessage(this, msg, MessageBoxIcon.Error, false);
            TB_Subfolder_Name.Focus();
        }
        
        private void Button_OK_Click(object s, EventArgs e)
        {            
            string subfolder = TB_Subfolder_Name.Text.Trim();
            // Trailing slashes are stripped unless the text ends with k.StarterOrange, so that
            // ending is kept.
            if (subfolder.EndsWith(k.Slash) && !subfolder.EndsWith(k.StarterOrange))
            {
                subfolder = subfolder.TrimEnd(k.Slash.ToCharArray());
            }
            if (string.IsNullOrEmpty(subfolder) || subfolder == k.StarterOrange)
            {
                // Returning without Refuse lets the OK result close the dialog with nothing
                // selected.
                this.SelectedPath = string.Empty;
                return;
            }

            if (!subfolder.StartsWith(k.StarterOrange))
            {
                Refuse(MainUIstrings.Contextual_Help.Snap_Subfolder_Dialog_Alert);
                return;
            }

            if (!CorrectSubfolder(ref subfolder))
            {
                Refuse(MainUIstrings.Contextual_Help.Snap_Subfolder_Dialog_Needs_Cap_Left + subfolder + MainUIstrings.Contextual_Help.Snap_Subfolder_Dialog_Needs_Cap_Right);
                return;
            }
                            
            this.SelectedPath = subfolder;
        }
                
        /// <summary>
        /// Returns true on a case-insensitive match and rewrites subfolder to the suggestion's own casing;
        /// subfolder is left unchanged when nothing matches.
        /// </summary>
        private bool CorrectSubfolder(ref string subfolder)
        {
            bool found = false;
            if (subfolder == k.StarterOrange)
            {
                found = true;
            }
            else
            {
                // Both sides are lowered the same way, and the first suggestion that matches
                // supplies the stored casing.
                string lowered = subfolder.ToLower();
                foreach (string s in TB_Subfolder_Name.AutoCompleteCustomSource)
                {
                    if (s.ToLower() == lowered)
                    {
                        subfolder = s;
                        found = true;
                        break;
                    }
                }
            }
            return found;
        }

        private void Clear_Click(object s, EventArgs e)
        {
            TB_Subfolder_Name.Text = string.Empty;            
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
            this.TB_Subfolder_Name = new DriveSnap.CueTextBox();
            this.Lab_Subfolder = new System.Windows.Forms.Label();
            this.Button_OK = new System.Windows.Forms.Button();
            this.Button_Cancel = new System.Windows.Forms.Button();
            this.Clear = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // TB_Subfolder_Name
            // 
            this.TB_Subfolder_Name.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.TB_Subfolder_Name.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.TB_Subfolder_Name.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystemDirectories;
            this.TB_Subfolder_Name.CueText = null;
            this.TB_Subfolder_Name.Location = new System.Drawing.Point(12, 37);
            this.TB_Subfolder_Name.Name = "TB_Subfolder_Name";
            this.TB_Subfolder_Name.Size = new System.Drawing.Size(305, 20);
            this.TB_Subfolder_Name.TabIndex = 2;
            // 
            // Lab_Subfolder
            // 
            this.Lab_Subfolder.AutoSize = true;
            this.Lab_Subfolder.Location = new System.Drawing.Point(12, 15);
            this.Lab_Subfolder.Name = "Lab_Subfolder";
            this.Lab_Subfolder.Size = new System.Drawing.Size(194, 13);
            this.Lab_Subfolder.TabIndex = 0;
            this.Lab_Subfolder.Text = "Subfolder of Destination for Snapshot";
            // 
            // Button_OK
            // 
            this.Button_OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.Button_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Button_OK.Location = new System.Drawing.Point(161, 66);
            this.Button_OK.Name = "Button_OK";
            this.Button_OK.Size = new System.Drawing.Size(75, 23);
            this.Button_OK.TabIndex = 3;
            this.Button_OK.Text = "OK";
            this.Button_OK.UseVisualStyleBackColor = true;
            this.Button_OK.Click += new System.EventHandler(this.Button_OK_Click);
            // 
            // Button_Cancel
            // 
            this.Button_Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.Button_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Button_Cancel.Location = new System.Drawing.Point(242, 66);
            this.Button_Cancel.Name = "Button_Cancel";
            this.Button_Cancel.Size = new System.Drawing.Size(75, 23);
            this.Button_Cancel.TabIndex = 4;
            this.Button_Cancel.Text = "Cancel";
            this.Button_Cancel.UseVisualStyleBackColor = true;
            // 
            // Clear
            // 
            this.Clear.AutoSize = true;
            this.Clear.Location = new System.Drawing.Point(276, 10);
            this.Clear.Name = "Clear";
            this.Clear.Size = new System.Drawing.Size(41, 23);
            this.Clear.TabIndex = 1;
            this.Clear.Text = "Clear";
            this.Clear.UseVisualStyleBackColor = true;
            this.Clear.Click += new System.EventHandler(this.Clear_Click);
            // 
            // Snap_Subfolder_Dialog
            // 
            this.AcceptButton = this.Button_OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Button_Cancel;
            this.ClientSize = new System.Drawing.Size(329, 96);
            this.Controls.Add(this.Clear);
            this.Controls.Add(this.TB_Subfolder_Name);
            this.Controls.Add(this.Lab_Subfolder);
            this.Controls.Add(this.Button_OK);
            this.Controls.Add(this.Button_Cancel);
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(2000, 135);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(300, 135);
            this.Name = "Snap_Subfolder_Dialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Subfolder";
            this.Load += new System.EventHandler(this.Snap_Subfolder_Dialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
