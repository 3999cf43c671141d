/*
 * Shows one legend entry as a bordered label whose background is the entry's color, and lets the
 * user change that color by double-click or a context menu. BindEntry copies the color and text
 * from a LegendEntry and builds the tooltip. Each menu action and the double-click set LegendColor
 * and then call StoreColor. In showNameOnly mode the choice is committed, saved and announced at
 * once; otherwise it stays on the swatch until ApplyColorToEntry commits it or RefreshColorState
 * discards it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using App.Archiving;
using DriveSnap.Properties;
using a;

namespace DriveSnap
{
	public class ColorLegendControl : UserControl
	{
		#region private fields
		/// <summary>
		/// Set by BindEntry; every color action reads or writes it, so it must be bound first.
		/// </summary>
		internal LegendEntry Entry;
		private bool showNameOnly;
		private IContainer components;
		private Label legendLabel;
		private ToolTip toolTip1;
		private ContextMenuStrip colorMenu;
		private ToolStripMenuItem nearestColorToolStripMenuItem;
		private ToolStripMenuItem resetColorToolStripMenuItem;
		private ToolStripMenuItem defaultColorToolStripMenuItem;
		private ColorDialog colorDialog;
		private ToolStripMenuItem selectColorToolStripMenuItem;
		#endregion

		public ColorLegendControl()
		{
			InitializeComponent();
		}

		#region public methods and properties

		/// <summary>
		/// Returns true only when the swatch differs from the entry, so a caller can skip saving
		/// when nothing changed.
		/// </summary>
		internal bool ApplyColorToEntry()
		{
			bool changed = false;
			if (Entry.color != LegendColor)
			{
				Entry.color = LegendColor;
				changed = true;
			}
			return changed;
		}


		/// <summary>
		/// Fired when legendColor has changed.
		/// </summary>
		[Browsable(true), Category("Legend")]
		public event EventHandler ChangeColorEvent;
		protected void RaiseChangeColorEvent()
		{
			ChangeColorEvent?.Invoke(this, new EventArgs());
		}

		/// <summary>
		/// The color is held only in the label's BackColor; there is no separate field for it.
		/// </summary>
		[Browsable(true), Category("Legend")]
		public Color LegendColor
		{
			get { return legendLabel.BackColor; }
			set { legendLabel.BackColor = value; }
		}
		[Browsable(true), Category("Legend")]
		public string LegendText
		{
			get { return legendLabel.Text; }
			set { legendLabel.Text = value; }
		}
		[Browsable(true), Category("Legend")]
		public ContentAlignment TextAlign
		{
			get { return legendLabel.TextAlign; }
			set { legendLabel.TextAlign = value; }
		}

		#endregion

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			selectColorToolStripMenuItem.Click += selectColorToolStripMenuItem_Click;
			resetColorToolStripMenuItem.Click += resetColorToolStripMenuItem_Click;
			defaultColorToolStripMenuItem.Click += defaultColorToolStripMenuItem_Click;
			nearestColorToolStripMenuItem.Click += nearestColorToolStripMenuItem_Click;
		}

		internal void BindEntry(LegendEntry entry, bool showNameOnly = false, string text = "")
		{
			this.Entry = entry;
			this.showNameOnly = showNameOnly;
			// The tooltip is built from the entry's own text, then a line break if that text is
			// not blank, then the shared help text.
			string toolTip = Entry.toolTipText;
			if (!String.IsNullOrWhiteSpace(toolTip))
			{
				toolTip += Environment.NewLine;
			}
			toolTip += Resources.HelpToolTip;
			this.toolTip1.SetToolTip(this.legendLabel, toolTip);
			if (Entry != null)
			{
				LegendColor = Entry.color;
				// A non-empty text argument replaces the entry's own label text.
				LegendText = (!String.IsNullOrEmpty(text)) ? text : Entry.text;
			}
			RefreshColorState();
		}
		internal void ResetToDefaultColor()
		{
			LegendColor = Entry.defaultColor;
		}

		void legendLabel_DoubleClick(object sender, EventArgs e)
		{
			selectColorToolStripMenuItem_Click();
		}
		void selectColorToolStripMenuItem_Click(object sender, EventArgs e)
		{
			selectColorToolStripMenuItem_Click();
		}
		void selectColorToolStripMenuItem_Click()
		{
			NamedColorDialog dialog = new NamedColorDialog();
			dialog.Color = LegendColor;
			if (dialog.ShowDialog(this.FindForm()) == DialogResult.OK)
			{
				LegendColor = dialog.Color;
				StoreColor();
			}
			dialog.Dispose();
		}
		/// <summary>
		/// Writes back and saves settings, and tells the listeners, only in showNameOnly mode;
		/// otherwise the choice stays on the swatch until ApplyColorToEntry is called.
		/// </summary>
		void StoreColor()
		{
			if (showNameOnly)
			{
				Entry.color = LegendColor;
				CacheManager.Settings.Save();
				RaiseChangeColorEvent();
			}
		}
		void nearestColorToolStripMenuItem_Click(object sender, EventArgs e)
		{
			nearestColorToolStripMenuItem_Click();
		}
		void nearestColorToolStripMenuItem_Click()
		{
			colorDialog.Color = LegendColor;
			if (colorDialog.ShowDialog(this.FindForm()) == DialogResult.OK)
			{
				LegendColor = colorDialog.Color;
				StoreColor();
			}
		}
		void resetColorToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Restores the entry's own default color, unlike the handler below, which uses the
			// system control color.
			LegendColor = Entry.defaultColor;
			StoreColor();
		}
		void defaultColorToolStripMenuItem_Click(object sender, EventArgs e)
		{
			LegendColor = SystemColors.Control;
			StoreColor();
		}

		internal void RefreshColorState()
		{
			LegendColor = Entry.color;
			// Reloads the swatch from the entry, dropping any pending choice, and turns the
			// tooltip on or off to match the ShowToolTips setting.
			toolTip1.Active = CacheManager.Settings.ShowToolTips;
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
			this.components = new Container();
			this.legendLabel = new Label();
			this.colorMenu = new ContextMenuStrip(this.components);
			this.selectColorToolStripMenuItem = new ToolStripMenuItem();
			this.nearestColorToolStripMenuItem = new ToolStripMenuItem();
			this.resetColorToolStripMenuItem = new ToolStripMenuItem();
			this.defaultColorToolStripMenuItem = new ToolStripMenuItem();
			this.toolTip1 = new ToolTip(this.components);
			this.colorDialog = new ColorDialog();
			this.colorMenu.SuspendLayout();
			this.SuspendLayout();
			// 
			// legendLabel
			// 
			this.legendLabel.BorderStyle = BorderStyle.FixedSingle;
			this.legendLabel.ContextMenuStrip = this.colorMenu;
			this.legendLabel.Dock = DockStyle.Fill;
			this.legendLabel.Location = new Point(0, 0);
			this.legendLabel.Name = UiText.LegendLabelName();
			this.legendLabel.Size = new Size(80, 21);
			this.legendLabel.TabIndex = 0;
			this.legendLabel.Text = UiText.LegendLabelText();
			this.legendLabel.TextAlign = ContentAlignment.MiddleCenter;
			this.legendLabel.DoubleClick += new EventHandler(this.legendLabel_DoubleClick);
			// 
			// colorMenu
			// 
			this.colorMenu.Items.AddRange(new ToolStripItem[] {
				this.selectColorToolStripMenuItem,
				this.nearestColorToolStripMenuItem,
				this.resetColorToolStripMenuItem,
				this.defaultColorToolStripMenuItem});
			this.colorMenu.Name = UiText.ColorMenuName();
			this.colorMenu.ShowImageMargin = false;
			this.colorMenu.Size = new Size(151, 92);
			// 
			// selectColorToolStripMenuItem
			// 
			this.selectColorToolStripMenuItem.Name = UiText.SelectColorItemName();
			this.selectColorToolStripMenuItem.Size = new Size(150, 22);
			this.selectColorToolStripMenuItem.Text = UiText.SelectColorItemText();
			// 
			// nearestColorToolStripMenuItem
			// 
			this.nearestColorToolStripMenuItem.Name = UiText.NearestColorItemName();
			this.nearestColorToolStripMenuItem.Size = new Size(150, 22);
			this.nearestColorToolStripMenuItem.Text = UiText.NearestColorItemText();
			// 
			// resetColorToolStripMenuItem
			// 
			this.resetColorToolStripMenuItem.Name = UiText.ResetColorItemName();
			this.resetColorToolStripMenuItem.Size = new Size(150, 22);
			this.resetColorToolStripMenuItem.Text = UiText.ResetColorItemText();
			// 
			// defaultColorToolStripMenuItem
			// 
			this.defaultColorToolStripMenuItem.Name = UiText.DefaultColorItemName();
			this.defaultColorToolStripMenuItem.Size = new Size(150, 22);
			this.defaultColorToolStripMenuItem.Text = UiText.DefaultColorItemText();
			// 
			// colorDialog
			// 
			this.colorDialog.AnyColor = true;
			this.colorDialog.FullOpen = true;
			this.colorDialog.ShowHelp = true;
			// 
			// ColorLegendControl
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.legendLabel);
			this.Name = UiText.ColorLegendControlName();
			this.Size = new Size(80, 21);
			this.colorMenu.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
