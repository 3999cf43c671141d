using System;
using System.Windows.Forms;
using a;
using App.Archiving;

namespace DriveSnap
{
    /// <summary>
    /// The share's "use stored credentials" choice. Its text names the stored credential that a
    /// connection to the share path would use (the one FolderLocation.TryConnect picks).
    /// </summary>
    internal class ResourceCredentialControl : UserControl
    {
        private CheckBox checkBoxUse;
        private string path = string.Empty;

        public ResourceCredentialControl()
        {
            checkBoxUse = new CheckBox();
            checkBoxUse.Dock = DockStyle.Fill;
            Controls.Add(checkBoxUse);
            UpdateStorageList();
        }

        internal void SetPath(string path)
        {
            this.path = path;
            UpdateStorageList();
        }

        internal void SetUsesCredentials(bool use)
        {
            checkBoxUse.Checked = use;
        }

        internal bool UsesCredentials()
        {
            return checkBoxUse.Checked;
        }

        /// <summary>
        /// Looks the path up again in the stored credentials, which may have changed since.
        /// </summary>
        internal void UpdateStorageList()
        {
            NetworkConnection connection = CacheManager.FindShortcutForText(path);
            checkBoxUse.Text = (connection != null) ? UiText.CredentialStoredFor() + connection.SharePath : UiText.CredentialNoneStored();
        }
    }
}
