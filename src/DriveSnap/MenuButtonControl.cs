using System;
using System.Drawing;
using System.Windows.Forms;

namespace DriveSnap
{
    /// <summary>
    /// Text button that opens a drop-down menu of items, each with a hint, below itself.
    /// </summary>
    internal class MenuButtonControl : UserControl
    {
        /// <summary>
        /// All shows each item's hint next to its text in the menu; DropDown shows the text only
        /// and the hint as the item's tooltip.
        /// </summary>
        internal enum MenuButtonStyle { All, DropDown }

        private ContextMenuStrip dropDownMenu = new ContextMenuStrip();
        private Button menuButton = new Button();

        public MenuButtonControl()
        {
            menuButton.Dock = DockStyle.Fill;
            menuButton.FlatStyle = FlatStyle.Flat;
            menuButton.Click += menuButton_Click;
            Controls.Add(menuButton);
            dropDownMenu.ShowImageMargin = false;
        }

        public Color DropDownColor
        {
            get { return dropDownMenu.BackColor; }
            set { dropDownMenu.BackColor = value; }
        }

        public string MenuButtonText
        {
            get { return menuButton.Text; }
            set { menuButton.Text = value; }
        }

        internal MenuButtonStyle MenuStyle { get; set; }

        /// <summary>
        /// Removes every item, so the menu can be rebuilt.
        /// </summary>
        internal void ClearItems()
        {
            dropDownMenu.Items.Clear();
        }

        internal void InsertSeparator()
        {
            dropDownMenu.Items.Add(new ToolStripSeparator());
        }

        internal void InsertItem(string text, string toolTip, EventHandler click, string shortcut)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(text);
            item.ToolTipText = toolTip;
            item.ShortcutKeyDisplayString = shortcut;
            item.Click += click;
            dropDownMenu.Items.Add(item);
        }

        /// <summary>
        /// Shows the given tooltip text on the button itself.
        /// </summary>
        internal void SetButtonToolTip(ToolTip toolTip, string text)
        {
            toolTip.SetToolTip(menuButton, text);
        }

        private void menuButton_Click(object sender, EventArgs e)
        {
            foreach (ToolStripItem item in dropDownMenu.Items)
            {
                if (item is ToolStripMenuItem menuItem && MenuStyle == MenuButtonStyle.All)
                {
                    menuItem.ShortcutKeyDisplayString = menuItem.ToolTipText;
                }
            }
            dropDownMenu.ShowItemToolTips = MenuStyle == MenuButtonStyle.DropDown;
            dropDownMenu.Font = Font;
            // One pixel up so the menu overlaps the button's bottom border.
            dropDownMenu.Show(menuButton, new Point(0, menuButton.Height - 1));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                dropDownMenu.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
