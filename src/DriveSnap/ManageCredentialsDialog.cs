/*
 * Lists the stored network connections by share path and lets the user add one from the path, user
 * and password boxes or remove the selected one. Every change goes through
 * CacheManager.AddShortcut or RemoveShortcut. After each add or remove click the list is rebuilt
 * from CacheManager.Shortcuts, so it shows what CacheManager holds rather than the dialog's own
 * state.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using a;
using App.Archiving;

namespace DriveSnap
{
    /// <summary>
    /// Adds and removes the stored network credentials (CacheManager.Shortcuts).
    /// </summary>
    internal class ManageCredentialsDialog : Form
    {
        private ListBox listCredentials;
        private TextBox textBoxPath;
        private TextBox textBoxUser;
        private TextBox textBoxPassword;

        public ManageCredentialsDialog()
        {
            listCredentials = new ListBox { Location = new Point(12, 12), Size = new Size(336, 121) };
            textBoxPath = new TextBox { Location = new Point(100, 143), Size = new Size(248, 20) };
            textBoxUser = new TextBox { Location = new Point(100, 169), Size = new Size(248, 20) };
            // Masks the typed password on screen; the text itself goes to NetworkConnection
            // unchanged.
            textBoxPassword = new TextBox { Location = new Point(100, 195), Size = new Size(248, 20), UseSystemPasswordChar = true };
            Button buttonAdd = new Button { Location = new Point(12, 225), Size = new Size(75, 23), Text = UiText.AddButtonText() };
            Button buttonRemove = new Button { Location = new Point(93, 225), Size = new Size(75, 23), Text = UiText.RemoveButtonText() };
            // With DialogResult Cancel and CancelButton, both a click and the Esc key close the
            // dialog.
            Button buttonClose = new Button { Location = new Point(273, 225), Size = new Size(75, 23), Text = UiText.CloseBtnText(), DialogResult = DialogResult.Cancel };
            buttonAdd.Click += ButtonAdd_Click;
            buttonRemove.Click += ButtonRemove_Click;
            Controls.AddRange(new Control[] {
                listCredentials,
                new Label { Location = new Point(12, 146), AutoSize = true, Text = UiText.CredentialPathLabelText() },
                textBoxPath,
                new Label { Location = new Point(12, 172), AutoSize = true, Text = UiText.CredentialUserLabelText() },
                textBoxUser,
                new Label { Location = new Point(12, 198), AutoSize = true, Text = UiText.CredentialPasswordLabelText() },
                textBoxPassword,
                buttonAdd, buttonRemove, buttonClose });
            CancelButton = buttonClose;
            ClientSize = new Size(360, 260);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = UiText.ManageCredentialsTitle();
            FillList();
        }

        /// <summary>
        /// Clears and refills the list with only each connection's SharePath; the remove click
        /// relies on that text to name the connection.
        /// </summary>
        private void FillList()
        {
            listCredentials.Items.Clear();
            foreach (NetworkConnection connection in CacheManager.Shortcuts)
            {
                listCredentials.Items.Add(connection.SharePath);
            }
        }

        private void ButtonAdd_Click(object sender, EventArgs e)
        {
            // A blank path is refused, as the add dialogs refuse one; a path that is stored already
            // is refused too (compared without case).
            string path = textBoxPath.Text.Trim();
            // A path of spaces only trims to length 0 and is refused here; the user and password
            // are not trimmed.
            if (path.Length == 0)
            {
                Messages.DialogService.ShowMessage(this, UiText.AddFolderMissing(), MessageBoxIcon.Error, false);
            }
            else if (!CacheManager.AddShortcut(new NetworkConnection(path, textBoxUser.Text, textBoxPassword.Text)))
            {
                Messages.DialogService.ShowMessage(this, UiText.CredentialExists() + path, MessageBoxIcon.Error, false);
            }
            // The list is rebuilt whether or not the add went through; the text boxes keep their
            // contents, so a refused entry can be corrected and tried again.
            FillList();
        }

        private void ButtonRemove_Click(object sender, EventArgs e)
        {
            // With nothing selected the click does nothing.
            if (listCredentials.SelectedItem != null)
            {
                // The selected item is the share path string, so RemoveShortcut receives the path,
                // not the NetworkConnection.
                CacheManager.RemoveShortcut((string)listCredentials.SelectedItem);
                FillList();
            }
        }
    }
}
