/*
 * A help window that loads rich text from UiText.HelpText() into a read-only box and adds a search
 * panel docked at the bottom. The panel finds text as you type, forward and backward, with or
 * without case sensitivity. Panel visibility, case sensitivity and zoom are read from and written
 * back to CacheManager.Settings. The panel opens with Ctrl+F, from the system menu or via
 * ToggleSearch, and closes with Escape or the close button.
 */
using a;
using App.Archiving;
using Core;
using DriveSnap.Providers;
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;

namespace DriveSnap {
	public class SearchHelpView : View {
		SystemMenuHook systemMenu;
		/// <summary>
		/// Set once the rich text tooltip has been allowed to show; nothing here resets it.
		/// </summary>
		bool showSearch;
		IContainer components;
		RichTextBox richText;
		Panel searchPanel;
		TextBox searchText;
		Label searchLabel;
		Button closeBtn;
		ToolTip tooltip;
		Button findPrevBtn;
		Button findNextBtn;
		CheckBox caseSensitive;

		public SearchHelpView() {
			InitializeComponent();
		}

		internal SearchHost Host {
			get { return base.Controller as SearchHost; }
		}

		void SearchHelpView_Load(object sender, EventArgs e) {
			this.Text = UiText.HelpTitle();
			UpdateToolTipState();
			SetupSystemMenu();
			richText.Font = new Font(richText.Font, FontStyle.Regular);
			FileUtil.LoadRichText(richText, UiText.HelpText());
			// The zoom scales with the font size setting, so a setting of 16.5 gives a ZoomFactor
			// of 2.
			richText.ZoomFactor = CacheManager.Settings.HelpFontSize / 8.25f;
			if (CacheManager.Settings.HelpSearchVisible) {
				Search(true);
			}
			caseSensitive.Checked = CacheManager.Settings.HelpCaseSensitive;
		}

		internal override void UpdateToolTipState() {
			tooltip.Active = CacheManager.Settings.ShowToolTips;
		}

		void SearchHelpView_FontChanged(object sender, EventArgs e) {
			richText.ZoomFactor = CacheManager.Settings.HelpFontSize / 8.25f;
		}

		void SetupSystemMenu() {
			systemMenu = new SystemMenuHook(this);
			systemMenu.AddMenuItem(UiText.DDKToggleSearch(), Messages.DialogService.ToggleHelpSearch, true);
			systemMenu.AddMenuItem(UiText.DDKToggleSearchEx(), ShowSearch, false);
			systemMenu.InstallMenuItems();
		}

		/// <summary>
		/// Clearing the text fires TextChanged when the box held text, which resets the selection
		/// to the start. The chosen visibility is saved so the next Load restores it.
		/// </summary>
		void Search(bool visible = true) {
			searchText.Text = string.Empty;
			searchPanel.Visible = visible;
			searchText.Focus();
			CacheManager.Settings.HelpSearchVisible = visible;
		}

		void SearchHelpView_KeyDown(object sender, KeyEventArgs e) {
			if (e.KeyData == Keys.Escape) {
				Search(false);
				e.SuppressKeyPress = true;
			} else if (e.KeyData == (Keys.F | Keys.Control)) {
				Search();
				e.SuppressKeyPress = true;
			}
		}

		protected override void WndProc(ref Message m) {
			base.WndProc(ref m);
			// systemMenu stays null until Load runs SetupSystemMenu, so messages that arrive
			// before then are passed over.
			systemMenu?.HandleMessage(ref m);
		}

		void richText_LinkClicked(object sender, LinkClickedEventArgs e) {
			try {
				Process.Start(e.LinkText);
			} catch (Exception) {
				CacheManager.LogMessage(UiText.CantOpenLink() + e.LinkText + UiText.GetAvailable(), false);
			}
		}

		void closeBtn_Click(object sender, EventArgs e) {
			Search(false);
		}

		void searchText_TextChanged(object sender, EventArgs e) {
			string txt = searchText.Text;
			if (!string.IsNullOrEmpty(txt)) {
				// Typing always searches from the very start of the text and selects the first
				// match. A miss beeps and leaves the old selection in place.
				int findAt = caseSensitive.Checked
					? richText.Text.IndexOf(txt)
					: richText.Text.ToLower().IndexOf(txt.ToLower());
				if (findAt > -1) {
					richText.SelectionStart = findAt;
					richText.SelectionLength = txt.Length;
				} else {
					CacheManager.PlayWarningBeep(false);
				}
			} else {
				richText.SelectionStart = 0;
				richText.SelectionLength = 0;
			}
		}

		void findNextBtn_Click(object sender, EventArgs e) {
			string txt = searchText.Text;
			if (!string.IsNullOrEmpty(txt)) {
				// The search resumes after the current selection. With a selection at 10 of length
				// 4, it scans from 14, and a match at 3 in the rest selects 17. It does not wrap
				// and beeps at the end.
				int startAfter = 0;
				if (richText.SelectionStart > -1) {
					startAfter = richText.SelectionStart + richText.SelectionLength;
				}
				string remaining = richText.Text.Substring(startAfter);
				int findAt = caseSensitive.Checked
					? remaining.IndexOf(txt)
					: remaining.ToLower().IndexOf(txt.ToLower());
				if (findAt > -1) {
					richText.SelectionStart = startAfter + findAt;
					richText.SelectionLength = txt.Length;
				} else {
					CacheManager.PlayWarningBeep(false);
				}
			} else {
				CacheManager.PlayWarningBeep(false);
			}
		}

		void searchText_KeyDown(object sender, KeyEventArgs e) {
			if (e.KeyCode == Keys.Return) {
				(e.Shift ? findPrevBtn : findNextBtn).PerformClick();
				e.SuppressKeyPress = true;
			}
		}

		void findPrevBtn_Click(object sender, EventArgs e) {
			string txt = searchText.Text;
			if (!string.IsNullOrEmpty(txt)) {
				int startBefore = 0;
				if (richText.SelectionStart > -1) {
					startBefore = richText.SelectionStart;
				}
				// Only text before the selection start is searched, so a match must end before the
				// current selection. LastIndexOf picks the nearest such match.
				string remaining = richText.Text.Substring(0, startBefore);
				int findAt = caseSensitive.Checked
					? remaining.LastIndexOf(txt)
					: remaining.ToLower().LastIndexOf(txt.ToLower());
				if (findAt > -1) {
					richText.SelectionStart = findAt;
					richText.SelectionLength = txt.Length;
				} else {
					CacheManager.PlayWarningBeep(false);
				}
			} else {
				CacheManager.PlayWarningBeep(false);
			}
		}

		private void caseSensitive_CheckedChanged(object sender, EventArgs e) {
			CacheManager.Settings.HelpCaseSensitive = caseSensitive.Checked;
		}

		void richText_PopupOpening(object sender, PopupEventArgs e) {
			if (e.AssociatedControl == richText) {
				// The tooltip for the rich text shows only once, and only while the panel is
				// hidden. After that, every popup for it is cancelled.
				if (!searchPanel.Visible && !showSearch) {
					showSearch = true;
				} else {
					e.Cancel = true;
				}
			}
		}

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		void InitializeComponent() {
			components = new Container();
			richText = new RichTextBox();
			searchPanel = new Panel();
			caseSensitive = new CheckBox();
			findPrevBtn = new Button();
			findNextBtn = new Button();
			closeBtn = new Button();
			searchText = new TextBox();
			searchLabel = new Label();
			tooltip = new ToolTip(components);
			searchPanel.SuspendLayout();
			this.SuspendLayout();
			// richText
			richText.BackColor = SystemColors.Info;
			richText.Dock = DockStyle.Fill;
			richText.HideSelection = false;
			richText.Location = new Point(0, 0);
			richText.Name = UiText.RichTextName();
			richText.ReadOnly = true;
			richText.ShowSelectionMargin = true;
			richText.Size = new Size(590, 422);
			richText.TabIndex = 0;
			richText.Text = UiText.RichTextInitialText();
			tooltip.SetToolTip(richText, UiText.RichTextToolTip());
			richText.LinkClicked += richText_LinkClicked;
			// searchPanel
			searchPanel.Controls.Add(caseSensitive);
			searchPanel.Controls.Add(findPrevBtn);
			searchPanel.Controls.Add(findNextBtn);
			searchPanel.Controls.Add(closeBtn);
			searchPanel.Controls.Add(searchText);
			searchPanel.Controls.Add(searchLabel);
			searchPanel.Dock = DockStyle.Bottom;
			searchPanel.Location = new Point(0, 422);
			searchPanel.Name = UiText.SearchPanelName();
			searchPanel.Size = new Size(590, 28);
			searchPanel.TabIndex = 1;
			searchPanel.Visible = false;
			// caseSensitive
			caseSensitive.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			caseSensitive.AutoSize = true;
			caseSensitive.Location = new Point(449, 6);
			caseSensitive.Name = UiText.CaseSensitiveName();
			caseSensitive.Size = new Size(82, 17);
			caseSensitive.TabIndex = 4;
			caseSensitive.Text = UiText.CaseSensitiveText();
			tooltip.SetToolTip(caseSensitive, UiText.CaseSensitiveToolTip());
			caseSensitive.UseVisualStyleBackColor = true;
			caseSensitive.CheckedChanged += caseSensitive_CheckedChanged;
			// findPrevBtn
			findPrevBtn.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			findPrevBtn.AutoSize = true;
			findPrevBtn.Location = new Point(404, 3);
			findPrevBtn.Name = UiText.FindPrevBtnName();
			findPrevBtn.Size = new Size(39, 23);
			findPrevBtn.TabIndex = 3;
			findPrevBtn.Text = UiText.FindPrevBtnText();
			tooltip.SetToolTip(findPrevBtn, UiText.FindPrevBtnToolTip());
			findPrevBtn.UseVisualStyleBackColor = true;
			findPrevBtn.Click += findPrevBtn_Click;
			// findNextBtn
			findNextBtn.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			findNextBtn.AutoSize = true;
			findNextBtn.Location = new Point(359, 3);
			findNextBtn.Name = UiText.FindNextBtnName();
			findNextBtn.Size = new Size(39, 23);
			findNextBtn.TabIndex = 2;
			findNextBtn.Text = UiText.FindNextBtnText();
			tooltip.SetToolTip(findNextBtn, UiText.FindNextBtnToolTip());
			findNextBtn.UseVisualStyleBackColor = true;
			findNextBtn.Click += findNextBtn_Click;
			// closeBtn
			closeBtn.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			closeBtn.AutoSize = true;
			closeBtn.Location = new Point(537, 3);
			closeBtn.Name = UiText.CloseBtnName();
			closeBtn.Size = new Size(50, 23);
			closeBtn.TabIndex = 5;
			closeBtn.Text = UiText.CloseBtnText();
			tooltip.SetToolTip(closeBtn, UiText.CloseBtnToolTip());
			closeBtn.UseVisualStyleBackColor = true;
			closeBtn.Click += closeBtn_Click;
			// searchText
			searchText.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			searchText.Location = new Point(36, 4);
			searchText.Name = UiText.SearchTextName();
			searchText.Size = new Size(316, 20);
			searchText.TabIndex = 1;
			tooltip.SetToolTip(searchText, UiText.SearchTextToolTip());
			searchText.TextChanged += searchText_TextChanged;
			searchText.KeyDown += searchText_KeyDown;
			// searchLabel
			searchLabel.AutoSize = true;
			searchLabel.Location = new Point(3, 8);
			searchLabel.Name = UiText.SearchLabelName();
			searchLabel.Size = new Size(27, 13);
			searchLabel.TabIndex = 0;
			searchLabel.Text = UiText.SearchLabelText();
			// tooltip
			tooltip.Popup += richText_PopupOpening;
			// SearchHelpView
			this.AutoScaleDimensions = new SizeF(6f, 13f);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(590, 450);
			this.Controls.Add(richText);
			this.Controls.Add(searchPanel);
			this.MinimumSize = new Size(200, 300);
			this.Name = UiText.SearchHelpViewName();
			this.Text = UiText.SearchHelpViewText();
			this.Load += SearchHelpView_Load;
			this.FontChanged += SearchHelpView_FontChanged;
			this.KeyDown += SearchHelpView_KeyDown;
			searchPanel.ResumeLayout(false);
			searchPanel.PerformLayout();
			this.ResumeLayout(false);
		}

		void ShowSearch() {
			Search(true);
		}

		internal void ToggleSearch() {
			Search(!searchPanel.Visible);
		}
	}
}
