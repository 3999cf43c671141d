/*
 * Offers every KnownColor that is not a system colour, by name, in a list and exposes the pick as
 * Color. A double-click or OK closes the dialog with DialogResult OK. Setting Color before showing
 * the dialog preselects that colour's name when the list holds it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using a;

namespace DriveSnap
{
    /// <summary>
    /// Picks a colour from the list of named (known, non-system) colours.
    /// </summary>
    internal class NamedColorDialog : Form
    {
        private ListBox colorList = new ListBox();
        private Color color;

        internal NamedColorDialog()
        {
            foreach (KnownColor known in Enum.GetValues(typeof(KnownColor)))
            {
                // System colours such as Control are skipped; each remaining colour is listed by
                // its enum name, which Color.FromName turns back into the colour.
                if (!Color.FromKnownColor(known).IsSystemColor)
                {
                    colorList.Items.Add(known.ToString());
                }
            }
            colorList.Dock = DockStyle.Fill;
            // Setting DialogResult closes the form when it is shown modally.
            colorList.DoubleClick += (sender, e) => DialogResult = DialogResult.OK;
            Button okButton = new Button { Text = UiText.OkButtonText(), DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Button cancelButton = new Button { Text = UiText.CancelButtonText(), DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
            Controls.Add(colorList);
            Controls.Add(okButton);
            Controls.Add(cancelButton);
            AcceptButton = okButton;
            CancelButton = cancelButton;
            Text = UiText.NamedColorDialogCaption();
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
        }

        /// <summary>
        /// The selected named colour; when no name is selected, the colour last set.
        /// </summary>
        internal Color Color
        {
            get { return colorList.SelectedIndex < 0 ? color : Color.FromName((string)colorList.SelectedItem); }
            set
            {
                color = value;
                // IndexOf gives -1 for a name not in the list, such as a system colour or one
                // built from ARGB values; that clears the selection, so the getter returns the
                // stored colour.
                colorList.SelectedIndex = colorList.Items.IndexOf(value.Name);
            }
        }
    }
}
