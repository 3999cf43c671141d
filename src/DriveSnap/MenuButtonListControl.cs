/*
 * A small flat button that opens a checkable menu built from a list of strings and reports which
 * item was clicked. A click first raises ListNeeded so that the owner can fill menuItems and
 * selectedIndex. The menu is then rebuilt with the selected item checked and shown under the
 * button. Choosing an item raises SelectedIndexChanged with its position; the control itself does
 * not update selectedIndex. A custom renderer lines up shortcut text in a column after the widest
 * item text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Core;
using a;

namespace DriveSnap
{
	public class MenuButtonListControl : UserControl
	{
		/// <summary>
		/// -1 leaves every item unchecked when the menu is built, as does any index outside
		/// menuItems.
		/// </summary>
		internal int selectedIndex = -1;
		/// <summary>
		/// The list of item descriptions that will compose the drop down menu.
		/// </summary>
		internal List<string> menuItems;
		private IContainer components;
		private ContextMenuStrip dropDownMenu;
		private Button menuButton;

		public MenuButtonListControl()
		{
			InitializeComponent();
			dropDownMenu.Renderer = new MenuItemShortcutRenderer();
		}
		private enum DropDownAlignment
		{
			Left = 0,
			Right = 1,
		}

		#region public properties

		/// <summary>
		/// Background color of the drop down menu
		/// </summary>
		[Category("Miscellaneous"), Description("Background color of the drop down menu.")]
		public Color DropDownColor
		{
			get { return dropDownMenu.BackColor; }
			set { dropDownMenu.BackColor = value; }
		}
		/// <summary>
		/// Background color of the menu button
		/// </summary>
		[Category("Miscellaneous"), Description("Background color of the menu button.")]
		public Color ButtonBackColor
		{
			get { return menuButton.BackColor; }
			set { menuButton.BackColor = value; }
		}

		#endregion

		private DropDownAlignment dropDownAlignment = DropDownAlignment.Left;

		#region private methods

		private void AddItem(string text, bool select)
		{
			ToolStripMenuItem item = new ToolStripMenuItem();
			item.Text = text;
			// Items take the hosting form's font, so the control must be on a form when the menu
			// opens.
			item.Font = this.FindForm().Font;
			item.Checked = select;
			dropDownMenu.Items.Add(item);
			item.Click += Item_Click;
		}

		#region Single selection

		private void Item_Click(object sender, EventArgs e)
		{
			// An item's position in the menu equals its index in menuItems, because the menu is
			// rebuilt from that list, in order, on every click.
			int newIndex = dropDownMenu.Items.IndexOf(sender as ToolStripMenuItem);
			SelectedIndexChanged_Invoke(newIndex);
		}

		#endregion

		private void menuButton_Click(object sender, EventArgs e)
		{
			// Must run before the rebuild so that the owner's updates to menuItems and
			// selectedIndex are used.
			ListNeeded_Invoke();
			dropDownMenu.Items.Clear();
			for (int i = 0; i < menuItems.Count; i++)
			{
				AddItem(menuItems[i], i == selectedIndex);
			}
			// Forces layout of the newly added items before dropDownMenu.Width is read below.
			dropDownMenu.PerformLayout();
			// The menu's top sits one pixel above the button's bottom edge; a 21-pixel button
			// gives Y = 20.
			Point location = new System.Drawing.Point(0, menuButton.Size.Height - 1);
			if (dropDownAlignment == DropDownAlignment.Left)
			{
				location.X = 1;
			}
			else if (dropDownAlignment == DropDownAlignment.Right)
			{
				// Puts the menu's right edge one pixel inside the button's right edge: a 100-pixel
				// menu under a 20-pixel button gives X = -100 + 20 - 1 = -81.
				location.X = -dropDownMenu.Width + menuButton.Size.Width - 1;
			}
			dropDownMenu.Show(menuButton, location);
		}
		#endregion
		#region Even thrower
		/// <summary>
		/// Fired when selection changes.
		/// </summary>
		private event EventHandler<SelectedIndexEventArgs> SelectedIndexChanged;
		internal void AddSelectedIndexChangedHandler(EventHandler<SelectedIndexEventArgs> handler)
		{
			SelectedIndexChanged += handler;
		}
		internal void RemoveSelectedIndexChangedHandler(EventHandler<SelectedIndexEventArgs> handler)
		{
			SelectedIndexChanged -= handler;
		}
		private void SelectedIndexChanged_Invoke(int newIndex)
		{
			// Both events are raised with a null sender, so handlers cannot use the sender to find
			// the control.
			if (SelectedIndexChanged != null) SelectedIndexChanged(null, new SelectedIndexEventArgs(newIndex));
		}
		/// <summary>
		/// Fired when owner must set drop down list.
		/// </summary>
		private event EventHandler<EventArgs> ListNeeded;
		internal void AddDropDownOpeningHandler(EventHandler<EventArgs> handler)
		{
			ListNeeded += handler;
		}
		internal void RemoveDropDownOpeningHandler(EventHandler<EventArgs> handler)
		{
			ListNeeded -= handler;
		}
		private void ListNeeded_Invoke()
		{
			if (ListNeeded != null) ListNeeded(null, new EventArgs());
		}
		internal void SetButtonToolTip(ToolTip tooltip, string text)
		{
			tooltip.SetToolTip(menuButton, text);
		}
		internal class SelectedIndexEventArgs : EventArgs
		{
			private readonly int newIndex;
			internal SelectedIndexEventArgs(int newIndex)
			{
				this.newIndex = newIndex;
			}
			internal int Index()
			{
				return newIndex;
			}
		}
		#endregion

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
			this.components = new Container();
			this.dropDownMenu = new ContextMenuStrip(this.components);
			this.menuButton = new Button();
			this.SuspendLayout();
			// 
			// dropDownMenu
			// 
			this.dropDownMenu.BackColor = SystemColors.Control;
			this.dropDownMenu.Name = UiText.DropDownMenuName();
			this.dropDownMenu.ShowCheckMargin = true;
			this.dropDownMenu.ShowImageMargin = false;
			this.dropDownMenu.ShowItemToolTips = false;
			this.dropDownMenu.Size = new Size(61, 4);
			// 
			// menuButton
			// 
			this.menuButton.BackColor = Color.LemonChiffon;
			this.menuButton.BackgroundImage = ButtonImages.MenuArrow();
			this.menuButton.BackgroundImageLayout = ImageLayout.Center;
			this.menuButton.FlatStyle = FlatStyle.Flat;
			this.menuButton.ImageAlign = ContentAlignment.MiddleRight;
			this.menuButton.Location = new Point(0, 0);
			this.menuButton.Name = UiText.MenuButtonName();
			this.menuButton.Size = new Size(20, 21);
			this.menuButton.TabIndex = 4;
			this.menuButton.UseVisualStyleBackColor = false;
			this.menuButton.Click += new EventHandler(this.menuButton_Click);
			// 
			// MenuButtonListControl
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.menuButton);
			this.Margin = new Padding(0);
			this.Name = UiText.MenuButtonListControlName();
			this.Size = new Size(20, 21);
			this.ResumeLayout(false);
		}

		private class MenuItemShortcutRenderer : ToolStripProfessionalRenderer
		{
			protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
			{
				if (e.Item.IsOnDropDown)
				{
					ToolStripMenuItem menuItem = e.Item as ToolStripMenuItem;
					// Only the shortcut text of a drop-down item matches ShortcutKeyDisplayString.
					// That text loses its right alignment and starts just after the widest item
					// text.
					if (e.Text == menuItem.ShortcutKeyDisplayString)
					{
						// Remove right alignment from flags
						e.TextFormat &= ~TextFormatFlags.Right;
						// Get initial TextRectangle
						Rectangle r = e.TextRectangle;
						// Shift the TextRectangle past the widest item text
						int shift = GetMaxStringWidth(menuItem, e.Graphics, e.TextFont);
						e.TextRectangle = new Rectangle(r.X + shift, r.Y, r.Width - shift, r.Height);
					}
				}
				base.OnRenderItemText(e);
			}

			private int GetMaxStringWidth(ToolStripMenuItem menuItem, Graphics g, Font font)
			{
				int width = 0;
				foreach (object itm in menuItem.Owner.Items)
				{
					ToolStripMenuItem mnuItem = itm as ToolStripMenuItem;
					if (mnuItem != null)
					{
						// Measures the text of each menu item on the same menu and keeps the
						// widest, truncated to whole pixels.
						int w = (int)g.MeasureString(mnuItem.Text, font).Width;
						if (w > width)
						{
							width = w;
						}
					}
				}
				return width;
			}
		}
	}
}
