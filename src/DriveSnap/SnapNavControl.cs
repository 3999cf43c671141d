/*
 * A navigation bar with two halves: a path box with back, forward, up, history and search buttons,
 * and a filter box with match-case, wildcard and regex toggles. It does not load folders or filter
 * anything itself. It checks input, keeps a back/forward list of paths, and reports what the user
 * chose by raising path-changed, search, add-to-cache and advanced-mode events to handlers
 * registered through the Add/Remove methods. BindOptions must run after construction and before
 * search type or match case change, because those handlers write into Options. SetCurrentPath sets
 * the accepted path that the leave handlers fall back to.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using a;
using App.Archiving;
using Core;
using DriveSnap.Providers;

namespace DriveSnap {

	public class SnapNavControl : UserControl {

		#region Members

		internal SearchOptions Options;
		bool advancedMode;
		const string regexHelpTitle = "Regular Expression Help";

		private EventHandler<AdvancedModeEventArgs> dcAdvancedModeChanged;
		private EventHandler<EventArgs> dcAddToCache;
		private EventHandler<SearchSubmittedEventArgs> dcSearch;
		SnapSearchType searchType;
		private EventHandler<PathChangedEventArgs> dcPathChanged;

		const int pathHistoryCapacity = 25;
		/// <summary>
		/// The last accepted path; leaving the path box without searching puts this text back, and
		/// up navigation and tooltips are derived from it.
		/// </summary>
		string searchedPath = UiText.ezp();
		private List<string> _pathHistory = new List<string>();
		/// <summary>
		/// Position of the current entry in _pathHistory; -1 means the list is empty, otherwise it
		/// lies between 0 and Count - 1.
		/// </summary>
		private int _pathHistoryIndex = -1;

		private IContainer components;
		private TextBox txtSearchPath;
		private NavSplitContainer splitContainer;
		private Button btnClear;
		private CueTextBox txtSearchFilter;
		private Button btnGoUp;
		private Button btnSearch;
		private ToolTip toolTip;
		private ImageList imageList;
		private Button btnAdvancedMode;
		private ImageList imageListModes;
		private CheckBox cbMatchCase;
		private CheckBox cbWildcards;
		private CheckBox cbRegEx;
		private Panel searchPathPanel;
		private Panel searchButtonPanel;
		private Panel navButtonsPanel;
		private Panel advancedModePanel;
		private Panel regexHelpPanel;
		private Panel matchCasePanel;
		private Panel clearPanel;
		private Panel filterPanel;
		private Panel applyFilterPanel;
		private Button btnApplyFilter;
		private MenuButtonControl btnRegexHelp;
		private Panel addToCachePanel;
		private Button btnAddToCache;
		private Button btnGoForward;
		private Button btnGoBack;
		private MenuButtonListControl menuButtonList;

		#endregion


		//##################################################################


		#region Constructor

		public SnapNavControl() {
			InitializeComponent();
		}

		/// <summary>
		/// One-time setup that needs runtime state (settings, search histories), so it runs after
		/// InitializeComponent. It hooks the history drop-down to _pathHistory, hides the regex
		/// help panel, sets the clear button state and the filter autocomplete source, and enables
		/// search.
		/// </summary>
		internal void BindOptions(SearchOptions options) {
			Options = options;

			splitContainer.DisableTabStop();
			FileUtil.SetButtonEnabled(btnGoUp, true, Color.LemonChiffon);
			FileUtil.SetButtonEnabled(btnSearch, true, Color.LemonChiffon);
			btnAdvancedMode.ImageIndex = 0;
			advancedMode = false;
			menuButtonList.AddDropDownOpeningHandler(new EventHandler<EventArgs>(pathHistory_SelectionChange));
			menuButtonList.AddSelectedIndexChangedHandler(new EventHandler<MenuButtonListControl.SelectedIndexEventArgs>(popularPath_ButtonClick));
			menuButtonList.menuItems = _pathHistory;
			// With tooltips turned off in settings the drop-down button gets an empty tooltip
			// instead of its designer text.
			menuButtonList.SetButtonToolTip(toolTip, CacheManager.Settings.ShowToolTips ? toolTip.GetToolTip(menuButtonList) : string.Empty);
			showApplyFilterPanel(true);
			regularExpressionHelpPanel_init(false);
			btnClear_refresh();
			SetBusy(false);
			btnClear_init();
		}

		internal void ResetView() {
		}

		#endregion


		//##################################################################


		#region Combo List

		void popularPath_ButtonClick(object sender, MenuButtonListControl.SelectedIndexEventArgs e) {
			// Jumping to an entry moves the back/forward position there without adding to the
			// list, so entries after it stay reachable with forward.
			OnPathChanged(_pathHistory[_pathHistoryIndex = e.Index()]);
		}

		void pathHistory_SelectionChange(object sender, EventArgs e) {
			// Before the drop-down opens, the current history position is marked as its selected
			// item.
			menuButtonList.selectedIndex = _pathHistoryIndex;
		}

		#endregion


		//##################################################################
		

		#region Clear Button

		void btnClear_init() {
			txtSearchFilter.AutoCompleteSource = AutoCompleteSource.CustomSource;
			txtSearchFilter.AutoCompleteMode = AutoCompleteMode.Suggest; // Search the begining of the word using a drop down.
			// Each search type has its own suggestion list, picked by the enum's integer value, so
			// this runs again whenever the type changes.
			txtSearchFilter.AutoCompleteCustomSource = CacheManager.SearchHistories[(int)GetSearchType()];
		}


		void setSearchFilterCueBanner() {
			string searchModeDesc = string.Empty;
			if (GetSearchType() == SnapSearchType.WildCards) {
				searchModeDesc = UiText.gvp();
			} else if (GetSearchType() == SnapSearchType.Regex) {
				searchModeDesc = UiText.gvq();
			}
			// In normal mode the current path is appended to the cue, showing where the filter
			// will apply; in advanced mode the path is left out.
			txtSearchFilter.CueText = advancedMode ? UiText.gvr() + searchModeDesc : 
				UiText.gvr() + searchModeDesc + UiText.gol() + txtSearchPath.Text;
		}

		#endregion


		//##################################################################


		#region Advanced Mode

		internal bool IsAdvancedMode() {
			return advancedMode;
		}


		internal void SetAdvancedMode(bool value) {
			advancedMode_apply(value);
		}


		/// <summary>
		/// Only a user click raises AdvancedModeChanged; SetAdvancedMode changes the same state
		/// silently.
		/// </summary>
		void btnAdvancedMode_Click(object sender, EventArgs m) {
			advancedMode_apply(!advancedMode);
			OnAdvancedModeChanged(advancedMode);
		}


		void advancedMode_apply(bool value) {
			advancedMode = value;
			btnAdvancedMode.ImageIndex = advancedMode ? 1 : 0;
			toolTip.SetToolTip(btnAdvancedMode, advancedMode ? UiText.gvt() : UiText.gvs());
			setSearchFilterCueBanner();
		}

		#endregion


		//##################################################################


		#region Search Path

		internal void SetPathAutoComplete(AutoCompleteStringCollection collection) {
			txtSearchPath.AutoCompleteSource = AutoCompleteSource.CustomSource;
			txtSearchPath.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
			txtSearchPath.AutoCompleteCustomSource = collection;
		}


		internal string GetCurrentPath() {
			return searchedPath;
		}


		internal void SetCurrentPath(string path) {
			searchedPath = txtSearchPath.Text = path;
			setSearchPath_toolTips();
			setSearchFilterCueBanner();
		}


		void setSearchPath_toolTips() {
			toolTip.SetToolTip(btnSearch, UiText.gvu() + searchedPath + UiText.fqt());

			// Parent folder is found by cutting off the last segment and the separator before it,
			// as in NavigateUp; a path with no separator gets no up tooltip.
			string[] parts = searchedPath.Split(System.IO.Path.DirectorySeparatorChar);
			if (parts.Length > 1) {
				var lastFolder = parts[parts.Length - 1];
				var parentFolder = searchedPath.Substring(0, searchedPath.Length - lastFolder.Length - 1);
				toolTip.SetToolTip(btnGoUp, UiText.gvv() + parentFolder + UiText.gvw());
			} else {
				toolTip.SetToolTip(btnGoUp, string.Empty);
			}
		}


		/// <summary>
		/// Returns the collection's own spelling of the first case-insensitive match, or an empty
		/// string when the input is not in the autocomplete collection.
		/// </summary>
		string getPathInput_lookup(string pathInput) {
			string path = string.Empty;
			foreach (string cachedItem in txtSearchPath.AutoCompleteCustomSource) {
				if (string.Compare(cachedItem, pathInput, true) == 0) { // Case-insensitive comparison (in the current locale).
					path = cachedItem; // Found a cached item.
					break;
				}
			}
			return path;
		}


		internal void SetBusy(bool busy) {
			// Passing true turns off search and add-to-cache.
			btnSearch.Enabled = btnAddToCache.Enabled = !busy;
		}


		void btnSearch_Click(object sender, EventArgs m) {
			// Trailing separators are trimmed so the typed text can match a stored entry. With \
			// as separator, "c:\data\" becomes "c:\data", and if "C:\Data" is stored the event
			// carries "C:\Data".
			string pathInput = txtSearchPath.Text.TrimEnd(new char[] { System.IO.Path.DirectorySeparatorChar });

			string path = getPathInput_lookup(pathInput); // Lookup via the cached collection.

			if (!string.IsNullOrEmpty(path)) {
				OnPathChanged(path);
				AddToHistory(path);
			} else {
				// Unknown or blank input is rejected: a blank box gets one message, anything else
				// gets a message quoting the text. The box then reverts to the last accepted path
				// with the caret at its end.
				Messages.DialogService.ShowMessage(this.ParentForm, !string.IsNullOrWhiteSpace(txtSearchPath.Text) ? UiText.ftg() + txtSearchPath.Text + 
					UiText.gvy() : 
					UiText.gvx(), MessageBoxIcon.Error, false);
				txtSearchPath.Text = searchedPath;
				txtSearchPath.SelectionStart = txtSearchPath.Text.Length; // Goto the end of the text.
				txtSearchPath.Focus();
			}
		}


		void btnSearch_Leave(object sender, EventArgs m) {
			// Leaving the button for the path box keeps the typed text. Moving anywhere else
			// discards the edit, the same rule txtSearchPath_Leave applies from the other side.
			if (!txtSearchPath.Focused) {
				txtSearchPath.Text = searchedPath;
			}
		}


		void txtSearchPath_TextChanged(object sender, EventArgs m) {
			// The tooltip follows what is typed, while setSearchPath_toolTips uses the accepted
			// path.
			toolTip.SetToolTip(btnSearch, UiText.gvu() + txtSearchPath.Text + UiText.fqt());
		}


		void txtSearchPath_Leave(object sender, EventArgs m) {
			// Leaving for the search button keeps the typed text so the click can submit it.
			if (!btnSearch.Focused) {
				txtSearchPath.Text = searchedPath;
			}
		}


		void txtSearchPath_KeyDown(object sender, KeyEventArgs m) {
			if (m.KeyCode == Keys.Return) {
				btnSearch.PerformClick();
			}
		}


		// Used to put the cursor to the end of the text.
		void txtSearchPath_Enter(object sender, EventArgs e) {
			txtSearchPath.SelectionStart = txtSearchPath.Text.Length;
		}


		void btnAddToCache_Click(object sender, EventArgs m) {
			requestAddToCache();
		}


		void showApplyFilterPanel(bool visible) {
			applyFilterPanel.Visible = visible;
			// Docking is switched off when hidden, so the hidden panel takes no space among the
			// right-docked panels.
			applyFilterPanel.Dock = visible ? DockStyle.Right : DockStyle.None;
		}


		void regularExpressionHelpPanel_init(bool visible) {
			regexHelpPanel.Visible = visible;
			if (visible)
				regexHelpMenu_init();
			regexHelpPanel.Dock = visible ? DockStyle.Right : DockStyle.None;
		}

		#endregion


		//##################################################################


		#region Search Filter

		internal void ClearSearch() {
			txtSearchFilter.Text = string.Empty;
			// An empty search text is how listeners learn the filter was cleared; the current
			// match-case state is still passed along.
			OnSearch(string.Empty, IsMatchCase());

			btnClear_refresh();
		}


		void btnClear_Click(object sender, EventArgs m) {
			ClearSearch();
		}


		internal bool IsMatchCase() {
			return cbMatchCase.Checked;
		}


		internal void SetMatchCase(bool value) {
			cbMatchCase.Checked = value;
		}


		void btnClear_refresh() {
			// The clear button is enabled only when the filter has non-blank text.
			bool hasFilter = !string.IsNullOrEmpty(txtSearchFilter.Text.Trim());
			FileUtil.SetButtonEnabled(btnClear, hasFilter, Color.Coral);
		}


		void searchHistory_add() {
			CacheManager.AddSearchHistory(txtSearchFilter.Text.Trim(), GetSearchType());
		}


		/// <summary>
		/// Determine if the input is valid.
		/// </summary>
		void filterApply() {
			// Validation runs before any event. Blank input shows an error and empties the box.
			string searchFilter = txtSearchFilter.Text.Trim();
			if (string.IsNullOrEmpty(searchFilter)) {
				Messages.DialogService.ShowMessage(this.FindForm(), UiText.fjs(), MessageBoxIcon.Error, false);
				txtSearchFilter.Text = string.Empty;
				txtSearchFilter.Focus();
				return;
			}
			bool matchCase = cbMatchCase.Checked;
			if (GetSearchType() == SnapSearchType.Regex) {
				try {
					// The pattern is compiled only to test its syntax, with the same case option
					// the search will use. On a parse error the message is shown and no search
					// event is raised.
					new Regex(searchFilter, matchCase ? RegexOptions.None : RegexOptions.IgnoreCase);
				} catch (Exception ex) {
					Messages.DialogService.ShowMessage(this.FindForm(), UiText.fjt() + Environment.NewLine +
						UiText.fju() + ex.Message, MessageBoxIcon.Error, false);
					return;
				}
			}

			OnSearch(searchFilter, matchCase);
			btnClear_refresh();
			// Only filters that passed validation are stored in the history for the current search
			// type.
			searchHistory_add();
		}


		void btnApplyFilter_Click(object sender, EventArgs m) {
			filterApply();
		}

		#endregion


		//##################################################################


		#region Events

		internal SnapSearchType GetSearchType() {
			return searchType;
		}


		/// <summary>
		/// Changing the type empties the filter box, since a pattern written for one mode may not
		/// suit another. Setting the same type again does nothing.
		/// </summary>
		internal void SetSearchType(SnapSearchType value) {
			if (searchType != value) {
				txtSearchFilter.Text = string.Empty;
				// searchType is assigned before the check boxes are set, so the CheckedChanged
				// calls those assignments may cause find the type unchanged and return at once.
				searchType = value;
				Options.FilterSearchType = searchType;
				cbWildcards.Checked = searchType == SnapSearchType.WildCards;
				cbRegEx.Checked = searchType == SnapSearchType.Regex;

				setSearchFilterCueBanner();
				regularExpressionHelpPanel_init(searchType == SnapSearchType.Regex);
				btnClear_init();
			}
		}


		void cbSearchType_CheckedChanged(object sender, EventArgs m) {
			// The user's choice: checking one box unchecks the other, as in the file-name search
			// of the compare and duplicates views; neither checked is a normal search.
			if (((CheckBox)sender).Checked) {
				(sender == cbWildcards ? cbRegEx : cbWildcards).Checked = false;
			}
			// Trace: with wildcards on, checking RegEx unchecks wildcards. That re-enters this
			// handler and sets Regex, so this outer call then finds the type unchanged.
			SetSearchType(cbWildcards.Checked ? SnapSearchType.WildCards : cbRegEx.Checked ? SnapSearchType.Regex : SnapSearchType.Normal);
		}


		void cbMatchCase_CheckedChanged(object sender, EventArgs m) {
			// The new match-case state is stored in Options at once, and a non-blank filter is
			// submitted again with it.
			Options.FilterMatchCase = IsMatchCase();

			if (!string.IsNullOrEmpty(txtSearchFilter.Text.Trim())) {
				filterApply();
			}
		}


		void txtSearchText_KeyDown(object sender, KeyEventArgs m) {
			string search = txtSearchFilter.Text.Trim();
			if (m.KeyCode == Keys.Return && !string.IsNullOrEmpty(search)) {
				txtSearchFilter.SelectionStart = txtSearchFilter.SelectionLength;
				filterApply();
				m.SuppressKeyPress = true; // This suppresses a window beep
			}
		}


		void txtSearchText_TextChanged(object sender, EventArgs m) {
			// The cue banner is refreshed only while the box is blank, which is the only time it
			// is shown.
			if (string.IsNullOrEmpty(txtSearchFilter.Text.Trim())) {
				setSearchFilterCueBanner();
			}
		}


		void SnapNavControl_FontChanged(object sender, EventArgs m) {
			// The help menu is rebuilt when the font changes.
			regexHelpMenu_init();
		}

		#endregion


		//##################################################################
		

		#region Advanced Mode Events

		internal void AddAdvancedModeChangedHandler(EventHandler<AdvancedModeEventArgs> handler) {
			// Event subscription goes through these Add/Remove pairs over private delegates. The
			// On methods invoke them with ?., so raising with no subscribers does nothing.
			dcAdvancedModeChanged += handler;
		}


		internal void RemoveAdvancedModeChangedHandler(EventHandler<AdvancedModeEventArgs> handler) {
			dcAdvancedModeChanged -= handler;
		}


		void OnAdvancedModeChanged(AdvancedModeEventArgs e) {
			dcAdvancedModeChanged?.Invoke(this, e);
		}


		void OnAdvancedModeChanged(bool isAdvanced) {
			OnAdvancedModeChanged(new AdvancedModeEventArgs(isAdvanced));
		}

		#endregion


		//##################################################################
		

		#region Add Session to Cache

		internal void AddAddToCacheHandler(EventHandler<EventArgs> handler) {
			dcAddToCache += handler;
		}


		internal void RemoveAddToCacheHandler(EventHandler<EventArgs> handler) {
			dcAddToCache -= handler;
		}


		void OnAddToCache(EventArgs e) {
			dcAddToCache?.Invoke(this, e);
		}


		void requestAddToCache() {
			OnAddToCache(new EventArgs());
		}

		#endregion


		//##################################################################


		#region Search Event

		internal void AddSearchHandler(EventHandler<SearchSubmittedEventArgs> handler) {
			dcSearch += handler;
		}


		internal void RemoveSearchHandler(EventHandler<SearchSubmittedEventArgs> handler) {
			dcSearch -= handler;
		}


		void SearchEvent(SearchSubmittedEventArgs e) {
			dcSearch?.Invoke(this, e);
		}


		void OnSearch(string searchFilter, bool searchMatchCase) {
			SearchEvent(new SearchSubmittedEventArgs(searchFilter, searchMatchCase));
		}

		#endregion


		//##################################################################


		#region Path Changed Event

		internal void AddPathChangedHandler(EventHandler<PathChangedEventArgs> handler) {
			dcPathChanged += handler;
		}


		internal void RemovePathChangedHandler(EventHandler<PathChangedEventArgs> handler) {
			dcPathChanged -= handler;
		}


		void OnPathChanged(PathChangedEventArgs e) {
			dcPathChanged?.Invoke(this, e);
		}


		void OnPathChanged(string path) {
			OnPathChanged(new PathChangedEventArgs(path));
		}

		#endregion


		//##################################################################


		#region Regular Expression Help

		internal void RefreshTooltips() {
			toolTip.Active = CacheManager.Settings.ShowToolTips;
			regexHelpMenu_init();
		}


		void regexHelpMenu_init() {
			// Each row holds a menu text and its hint. A row with empty text becomes a separator
			// in the loop below.
			string[,] items = new string[,] {
				{ UiText.ezp(), UiText.fil() },
				{ UiText.fim(), UiText.fin() },
				{ UiText.fio(), UiText.fip() },
				{ UiText.fiq(), UiText.fir() },
				{ UiText.fis(), UiText.fit() },
				{ UiText.fiu(), UiText.fiv() },
				{ UiText.fiw(), UiText.fix() },
				{ UiText.epi(), UiText.epi() },
				{ UiText.fiy(), UiText.fiz() },
				{ UiText.fgn(), UiText.fja() },
				{ UiText.fbh(), UiText.fjb() },
				{ UiText.fjc(), UiText.fjd() },
				{ UiText.epi(), UiText.epi() },
				{ UiText.fje(), UiText.fjf() },
				{ UiText.fjg(), UiText.fjh() },
				{ UiText.epi(), UiText.epi() },
				{ UiText.fji(), UiText.fjj() },
				{ UiText.fjk(), UiText.fjl() },
				{ UiText.epi(), UiText.epi() },
				{ UiText.fjm(), UiText.fjn() },
			};

			// Existing items are removed first, so rebuilding on font or tooltip changes does not
			// repeat entries.
			btnRegexHelp.ClearItems();
			for (int i = 0; i < items.GetLength(0); i++) {
				string text = items[i, 0];
				string hint = items[i, 1];
				if (string.IsNullOrEmpty(text)) {
					btnRegexHelp.InsertSeparator();
				} else {
					btnRegexHelp.InsertItem(text, hint, new EventHandler(regexHelpItem_Click), UiText.epi());
				}
			}
			btnRegexHelp.MenuStyle = MenuButtonControl.MenuButtonStyle.DropDown;
			if (CacheManager.Settings.ShowToolTips) {
				btnRegexHelp.SetButtonToolTip(toolTip, toolTip.GetToolTip(btnRegexHelp));
			}
		}


		/// <summary>
		/// Inserts the selected expression at the caret, or opens the help page.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="m"></param>
		void regexHelpItem_Click(object sender, EventArgs m) {
			// The clicked item's own text is what gets inserted, so menu text and inserted text
			// are the same string.
			string insert = ((ToolStripMenuItem)sender).Text;
			if (insert == UiText.fjm()) {
				try {
					// Items whose text matches fjm start fjo through the shell. Any exception from
					// starting it is caught and ignored.
					Process.Start(UiText.fjo());
				} catch (Exception) {
				}
			} else {
				TextBox tb = txtSearchFilter;
				// The selection is replaced by the item text. With "abcd", caret at 2 and nothing
				// selected, inserting "\d" gives "ab\dcd", and the caret moves to 4, after the
				// insert.
				string start = tb.Text.Substring(0, tb.SelectionStart);
				string end = tb.Text.Substring(tb.SelectionStart + tb.SelectedText.Length);

				tb.Text = start + insert + end;
				tb.SelectionStart = (start + insert).Length;
				tb.Focus();
			}
		}

		#endregion


		//##################################################################


		#region Navigate Up / Back / Forward.

		internal void NavigateUp() {
			if (searchedPath.Split(System.IO.Path.DirectorySeparatorChar).Length > 1) {
				// Drops the last segment and the separator before it. With \ as separator,
				// "C:\Data\Logs" (12 chars, last part "Logs") becomes Substring(0, 12 - 4 - 1) =
				// "C:\Data". A path with no separator, such as "C:", only beeps.
				searchedPath = searchedPath.Substring(0, searchedPath.Length - searchedPath.Split(System.IO.Path.DirectorySeparatorChar)[searchedPath.Split(System.IO.Path.DirectorySeparatorChar).Length - 1].Length - 1);

				txtSearchPath.Text = searchedPath; // Update the Search Text Path for next calculation.
				// Goes through btnSearch_Click, so the parent must also be found in the
				// autocomplete collection before it is accepted and added to history.
				btnSearch.PerformClick();

			} else {
				CacheManager.PlayWarningBeep(false);
			}
		}


		void btnGoUp_Click(object sender, EventArgs m) {
			NavigateUp();
		}


		internal void ClearHistory() {
			_pathHistory.Clear();
			_pathHistoryIndex = -1;
		}


		internal void AddToHistory(string path) {
			// Only a repeat of the last entry is skipped. A new path is always appended at the
			// end, and entries after the current position are kept.
			if (_pathHistory.Count == 0 || _pathHistory[_pathHistory.Count - 1] != path) {
				_pathHistory.Add(path);
			}
			if (_pathHistory.Count > pathHistoryCapacity) {
				// Once the list passes 25 entries the oldest ones are dropped from the front. A
				// 26th add removes 1 entry and leaves 25.
				_pathHistory.RemoveRange(0, _pathHistory.Count - pathHistoryCapacity);
			}
			_pathHistoryIndex = _pathHistory.Count - 1; // Move to the last index.
		}


		internal void GoBack() {
			// With history [A, B, C] at position 2, going back raises B and leaves the position at
			// 1. At position 0 it only beeps.
			if (_pathHistory.Count > 0 && _pathHistoryIndex > 0) {
				OnPathChanged(_pathHistory[--_pathHistoryIndex]);
			} else {
				CacheManager.PlayWarningBeep(false);
			}
		}


		internal void GoForward() {
			// Going forward is the mirror of GoBack: it stops with a beep at the last entry.
			if (_pathHistory.Count > 0 && _pathHistoryIndex < _pathHistory.Count - 1) {
				OnPathChanged(_pathHistory[++_pathHistoryIndex]);
			} else {
				CacheManager.PlayWarningBeep(false);
			}
		}


		void btnGoBack_Click(object sender, EventArgs m) {
			GoBack();
		}


		void btnGoForward_Click(object sender, EventArgs m) {
			GoForward();
		}

		#endregion


		//##################################################################


		#region Component Designer generated code

		protected override void Dispose(bool disposing) {
			// Disposes the components container, which owns the image lists and tooltip created
			// from it, then lets the base class dispose the child controls.
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}


		/// <summary>
		/// Builds the layout. The path half holds the advanced-mode, navigation, path, search and
		/// add-to-cache panels; the filter half holds the filter box, apply, clear, match-case and
		/// regex help panels and the two search-type toggles. Layout is suspended while controls
		/// are added and resumed at the end.
		/// </summary>
		private void InitializeComponent() {
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(SnapNavControl));
			this.splitContainer = new NavSplitContainer();
			this.imageList = new ImageList(this.components);
			this.searchPathPanel = new Panel();
			this.txtSearchPath = new TextBox();
			this.navButtonsPanel = new Panel();
			this.menuButtonList = new MenuButtonListControl();
			this.btnGoBack = new Button();
			this.btnGoForward = new Button();
			this.btnGoUp = new Button();
			this.advancedModePanel = new Panel();
			this.btnAdvancedMode = new Button();
			this.imageListModes = new ImageList(this.components);
			this.searchButtonPanel = new Panel();
			this.btnSearch = new Button();
			this.addToCachePanel = new Panel();
			this.btnAddToCache = new Button();
			this.filterPanel = new Panel();
			this.txtSearchFilter = new CueTextBox();
			this.applyFilterPanel = new Panel();
			this.btnApplyFilter = new Button();
			this.clearPanel = new Panel();
			this.btnClear = new Button();
			this.matchCasePanel = new Panel();
			this.cbMatchCase = new CheckBox();
			this.cbWildcards = new CheckBox();
			this.cbRegEx = new CheckBox();
			this.regexHelpPanel = new Panel();
			this.btnRegexHelp = new MenuButtonControl();
			this.toolTip = new ToolTip(this.components);
			((ISupportInitialize)(this.splitContainer)).BeginInit();
			this.splitContainer.Panel1.SuspendLayout();
			this.splitContainer.Panel2.SuspendLayout();
			this.splitContainer.SuspendLayout();
			this.searchPathPanel.SuspendLayout();
			this.navButtonsPanel.SuspendLayout();
			this.advancedModePanel.SuspendLayout();
			this.searchButtonPanel.SuspendLayout();
			this.addToCachePanel.SuspendLayout();
			this.filterPanel.SuspendLayout();
			this.applyFilterPanel.SuspendLayout();
			this.clearPanel.SuspendLayout();
			this.matchCasePanel.SuspendLayout();
			this.regexHelpPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// imageList
			// 
			this.imageList.Images.AddRange(new Image[] { new Bitmap(16, 16), new Bitmap(16, 16), new Bitmap(16, 16), new Bitmap(16, 16), new Bitmap(16, 16) });
			this.imageList.TransparentColor = Color.Transparent;
			this.imageList.Images.SetKeyName(0, UiText.fjw());
			this.imageList.Images.SetKeyName(1, UiText.fjx());
			this.imageList.Images.SetKeyName(2, UiText.fjy());
			this.imageList.Images.SetKeyName(3, UiText.fjz());
			this.imageList.Images.SetKeyName(4, UiText.gvz());
			// 
			// splitContainer
			// 
			this.splitContainer.BackColor = SystemColors.ControlLight;
			this.splitContainer.Dock = DockStyle.Fill;
			this.splitContainer.Location = new Point(0, 0);
			this.splitContainer.Name = UiText.gwa();
			this.splitContainer.Panel1.Controls.Add(this.searchPathPanel);
			this.splitContainer.Panel1.Controls.Add(this.navButtonsPanel);
			this.splitContainer.Panel1.Controls.Add(this.advancedModePanel);
			this.splitContainer.Panel1.Controls.Add(this.searchButtonPanel);
			this.splitContainer.Panel1.Controls.Add(this.addToCachePanel);
			this.splitContainer.Panel1MinSize = 200;
			this.splitContainer.Panel2.Controls.Add(this.filterPanel);
			this.splitContainer.Panel2.Controls.Add(this.applyFilterPanel);
			this.splitContainer.Panel2.Controls.Add(this.clearPanel);
			this.splitContainer.Panel2.Controls.Add(this.matchCasePanel);
			this.splitContainer.Panel2.Controls.Add(this.regexHelpPanel);
			this.splitContainer.Panel2.Controls.Add(this.cbWildcards);
			this.splitContainer.Panel2.Controls.Add(this.cbRegEx);
			this.splitContainer.Panel2MinSize = 200;
			this.splitContainer.Size = new Size(496, 22);
			this.splitContainer.SplitterDistance = 265;
			this.splitContainer.SplitterWidth = 6;
			this.splitContainer.TabIndex = 0;
			// 
			// searchPathPanel
			// 
			this.searchPathPanel.Controls.Add(this.txtSearchPath);
			this.searchPathPanel.Dock = DockStyle.Fill;
			this.searchPathPanel.Location = new Point(109, 0);
			this.searchPathPanel.Name = UiText.gwb();
			this.searchPathPanel.Padding = new Padding(0, 1, 0, 0);
			this.searchPathPanel.Size = new Size(110, 22);
			this.searchPathPanel.TabIndex = 5;
			this.searchPathPanel.TabStop = true;
			// 
			// txtSearchPath
			// 
			this.txtSearchPath.BorderStyle = BorderStyle.FixedSingle;
			this.txtSearchPath.Dock = DockStyle.Fill;
			this.txtSearchPath.Location = new Point(0, 1);
			this.txtSearchPath.Name = UiText.gwc();
			this.txtSearchPath.Size = new Size(110, 20);
			this.txtSearchPath.TabIndex = 0;
			this.txtSearchPath.TextChanged += new EventHandler(this.txtSearchPath_TextChanged);
			this.txtSearchPath.Enter += new EventHandler(this.txtSearchPath_Enter);
			this.txtSearchPath.KeyDown += new KeyEventHandler(this.txtSearchPath_KeyDown);
			this.txtSearchPath.Leave += new EventHandler(this.txtSearchPath_Leave);
			// 
			// navButtonsPanel
			// 
			this.navButtonsPanel.Controls.Add(this.menuButtonList);
			this.navButtonsPanel.Controls.Add(this.btnGoBack);
			this.navButtonsPanel.Controls.Add(this.btnGoForward);
			this.navButtonsPanel.Controls.Add(this.btnGoUp);
			this.navButtonsPanel.Dock = DockStyle.Left;
			this.navButtonsPanel.Location = new Point(23, 0);
			this.navButtonsPanel.Name = UiText.gwd();
			this.navButtonsPanel.Size = new Size(86, 22);
			this.navButtonsPanel.TabIndex = 1;
			this.navButtonsPanel.TabStop = true;
			// 
			// menuButtonList
			// 
			this.menuButtonList.ButtonBackColor = Color.LemonChiffon;
			this.menuButtonList.DropDownColor = SystemColors.Control;
			this.menuButtonList.Location = new Point(43, 0);
			this.menuButtonList.Margin = new Padding(0);
			this.menuButtonList.Name = UiText.gwe();
			this.menuButtonList.Size = new Size(20, 21);
			this.menuButtonList.TabIndex = 3;
			this.toolTip.SetToolTip(this.menuButtonList, UiText.gwf());
			// 
			// btnGoBack
			// 
			this.btnGoBack.BackColor = Color.LemonChiffon;
			this.btnGoBack.BackgroundImage = ButtonImages.BackArrow();
			this.btnGoBack.BackgroundImageLayout = ImageLayout.Center;
			this.btnGoBack.FlatStyle = FlatStyle.Flat;
			this.btnGoBack.ImageAlign = ContentAlignment.MiddleRight;
			this.btnGoBack.ImageList = this.imageList;
			this.btnGoBack.Location = new Point(1, 0);
			this.btnGoBack.Name = UiText.gwg();
			this.btnGoBack.Size = new Size(20, 21);
			this.btnGoBack.TabIndex = 1;
			this.toolTip.SetToolTip(this.btnGoBack, UiText.gwh());
			this.btnGoBack.UseVisualStyleBackColor = false;
			this.btnGoBack.Click += new EventHandler(this.btnGoBack_Click);
			// 
			// btnGoForward
			// 
			this.btnGoForward.BackColor = Color.LemonChiffon;
			this.btnGoForward.BackgroundImage = ButtonImages.ForwardArrow();
			this.btnGoForward.BackgroundImageLayout = ImageLayout.Center;
			this.btnGoForward.FlatStyle = FlatStyle.Flat;
			this.btnGoForward.ImageAlign = ContentAlignment.MiddleRight;
			this.btnGoForward.ImageList = this.imageList;
			this.btnGoForward.Location = new Point(22, 0);
			this.btnGoForward.Name = UiText.gwi();
			this.btnGoForward.Size = new Size(20, 21);
			this.btnGoForward.TabIndex = 2;
			this.toolTip.SetToolTip(this.btnGoForward, UiText.gwj());
			this.btnGoForward.UseVisualStyleBackColor = false;
			this.btnGoForward.Click += new EventHandler(this.btnGoForward_Click);
			// 
			// btnGoUp
			// 
			this.btnGoUp.BackColor = Color.LemonChiffon;
			this.btnGoUp.FlatStyle = FlatStyle.Flat;
			this.btnGoUp.ImageIndex = 1;
			this.btnGoUp.ImageList = this.imageList;
			this.btnGoUp.Location = new Point(64, 0);
			this.btnGoUp.Name = UiText.gwk();
			this.btnGoUp.Size = new Size(20, 21);
			this.btnGoUp.TabIndex = 4;
			this.toolTip.SetToolTip(this.btnGoUp, UiText.gwl());
			this.btnGoUp.UseVisualStyleBackColor = false;
			this.btnGoUp.Click += new EventHandler(this.btnGoUp_Click);
			// 
			// advancedModePanel
			// 
			this.advancedModePanel.Controls.Add(this.btnAdvancedMode);
			this.advancedModePanel.Dock = DockStyle.Left;
			this.advancedModePanel.Location = new Point(0, 0);
			this.advancedModePanel.Name = UiText.gwm();
			this.advancedModePanel.Size = new Size(23, 22);
			this.advancedModePanel.TabIndex = 0;
			this.advancedModePanel.TabStop = true;
			// 
			// btnAdvancedMode
			// 
			this.btnAdvancedMode.BackColor = SystemColors.ButtonFace;
			this.btnAdvancedMode.FlatStyle = FlatStyle.Flat;
			this.btnAdvancedMode.ImageIndex = 0;
			this.btnAdvancedMode.ImageList = this.imageListModes;
			this.btnAdvancedMode.Location = new Point(0, 0);
			this.btnAdvancedMode.Name = UiText.gwn();
			this.btnAdvancedMode.Padding = new Padding(1, 0, 3, 0);
			this.btnAdvancedMode.Size = new Size(21, 21);
			this.btnAdvancedMode.TabIndex = 0;
			this.btnAdvancedMode.UseVisualStyleBackColor = false;
			this.btnAdvancedMode.Click += new EventHandler(this.btnAdvancedMode_Click);
			// 
			// imageListModes
			// 
			this.imageListModes.Images.AddRange(new Image[] { new Bitmap(16, 16), new Bitmap(16, 16), new Bitmap(16, 16) });
			this.imageListModes.TransparentColor = Color.Transparent;
			this.imageListModes.Images.SetKeyName(0, UiText.gwp());
			this.imageListModes.Images.SetKeyName(1, UiText.gwq());
			this.imageListModes.Images.SetKeyName(2, UiText.gwr());
			// 
			// searchButtonPanel
			// 
			this.searchButtonPanel.Controls.Add(this.btnSearch);
			this.searchButtonPanel.Dock = DockStyle.Right;
			this.searchButtonPanel.Location = new Point(219, 0);
			this.searchButtonPanel.Name = UiText.gws();
			this.searchButtonPanel.Size = new Size(24, 22);
			this.searchButtonPanel.TabIndex = 6;
			this.searchButtonPanel.TabStop = true;
			// 
			// btnSearch
			// 
			this.btnSearch.BackColor = Color.LemonChiffon;
			this.btnSearch.FlatStyle = FlatStyle.Flat;
			this.btnSearch.ForeColor = SystemColors.ControlText;
			this.btnSearch.ImageIndex = 2;
			this.btnSearch.ImageList = this.imageList;
			this.btnSearch.Location = new Point(2, 0);
			this.btnSearch.Name = UiText.gwt();
			this.btnSearch.Size = new Size(20, 21);
			this.btnSearch.TabIndex = 6;
			this.toolTip.SetToolTip(this.btnSearch, UiText.gwu());
			this.btnSearch.UseVisualStyleBackColor = false;
			this.btnSearch.Click += new EventHandler(this.btnSearch_Click);
			this.btnSearch.Leave += new EventHandler(this.btnSearch_Leave);
			// 
			// addToCachePanel
			// 
			this.addToCachePanel.Controls.Add(this.btnAddToCache);
			this.addToCachePanel.Dock = DockStyle.Right;
			this.addToCachePanel.Location = new Point(243, 0);
			this.addToCachePanel.Name = UiText.gwv();
			this.addToCachePanel.Size = new Size(22, 22);
			this.addToCachePanel.TabIndex = 7;
			this.addToCachePanel.TabStop = true;
			// 
			// btnAddToCache
			// 
			this.btnAddToCache.BackColor = SystemColors.Control;
			this.btnAddToCache.FlatStyle = FlatStyle.Flat;
			this.btnAddToCache.ForeColor = SystemColors.ControlText;
			this.btnAddToCache.ImageIndex = 2;
			this.btnAddToCache.ImageList = this.imageListModes;
			this.btnAddToCache.Location = new Point(0, 0);
			this.btnAddToCache.Name = UiText.gww();
			this.btnAddToCache.Size = new Size(22, 21);
			this.btnAddToCache.TabIndex = 7;
			this.toolTip.SetToolTip(this.btnAddToCache, UiText.gwx());
			this.btnAddToCache.UseVisualStyleBackColor = false;
			this.btnAddToCache.Click += new EventHandler(this.btnAddToCache_Click);
			// 
			// filterPanel
			// 
			this.filterPanel.Controls.Add(this.txtSearchFilter);
			this.filterPanel.Dock = DockStyle.Fill;
			this.filterPanel.Location = new Point(0, 0);
			this.filterPanel.Name = UiText.fkx();
			this.filterPanel.Padding = new Padding(0, 1, 0, 0);
			this.filterPanel.Size = new Size(115, 22);
			this.filterPanel.TabIndex = 0;
			this.filterPanel.TabStop = true;
			// 
			// txtSearchFilter
			// 
			this.txtSearchFilter.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.txtSearchFilter.BorderStyle = BorderStyle.FixedSingle;
			this.txtSearchFilter.CueText = null;
			this.txtSearchFilter.Location = new Point(0, 1);
			this.txtSearchFilter.Name = UiText.fky();
			this.txtSearchFilter.Size = new Size(113, 20);
			this.txtSearchFilter.TabIndex = 0;
			this.txtSearchFilter.TextChanged += new EventHandler(this.txtSearchText_TextChanged);
			this.txtSearchFilter.KeyDown += new KeyEventHandler(this.txtSearchText_KeyDown);
			// 
			// applyFilterPanel
			// 
			this.applyFilterPanel.Controls.Add(this.btnApplyFilter);
			this.applyFilterPanel.Dock = DockStyle.Right;
			this.applyFilterPanel.Location = new Point(115, 0);
			this.applyFilterPanel.Name = UiText.fkl();
			this.applyFilterPanel.Size = new Size(25, 22);
			this.applyFilterPanel.TabIndex = 1;
			this.applyFilterPanel.TabStop = true;
			// 
			// btnApplyFilter
			// 
			this.btnApplyFilter.BackColor = Color.LimeGreen;
			this.btnApplyFilter.FlatStyle = FlatStyle.Flat;
			this.btnApplyFilter.ImageIndex = 3;
			this.btnApplyFilter.ImageList = this.imageList;
			this.btnApplyFilter.Location = new Point(0, 0);
			this.btnApplyFilter.Name = UiText.fkm();
			this.btnApplyFilter.Padding = new Padding(2, 2, 4, 4);
			this.btnApplyFilter.Size = new Size(23, 21);
			this.btnApplyFilter.TabIndex = 1;
			this.toolTip.SetToolTip(this.btnApplyFilter, UiText.fkn());
			this.btnApplyFilter.UseVisualStyleBackColor = false;
			this.btnApplyFilter.Click += new EventHandler(this.btnApplyFilter_Click);
			// 
			// clearPanel
			// 
			this.clearPanel.Controls.Add(this.btnClear);
			this.clearPanel.Dock = DockStyle.Right;
			this.clearPanel.Location = new Point(140, 0);
			this.clearPanel.Name = UiText.fki();
			this.clearPanel.Size = new Size(24, 22);
			this.clearPanel.TabIndex = 2;
			this.clearPanel.TabStop = true;
			// 
			// btnClear
			// 
			this.btnClear.BackColor = Color.Tomato;
			this.btnClear.BackgroundImageLayout = ImageLayout.Center;
			this.btnClear.FlatStyle = FlatStyle.Flat;
			this.btnClear.ImageIndex = 0;
			this.btnClear.ImageList = this.imageList;
			this.btnClear.Location = new Point(0, 0);
			this.btnClear.Name = UiText.fkj();
			this.btnClear.Padding = new Padding(2, 2, 4, 4);
			this.btnClear.Size = new Size(23, 21);
			this.btnClear.TabIndex = 0;
			this.toolTip.SetToolTip(this.btnClear, UiText.fkk());
			this.btnClear.UseVisualStyleBackColor = false;
			this.btnClear.Click += new EventHandler(this.btnClear_Click);
			// 
			// matchCasePanel
			// 
			this.matchCasePanel.Controls.Add(this.cbMatchCase);
			this.matchCasePanel.Dock = DockStyle.Right;
			this.matchCasePanel.Location = new Point(164, 0);
			this.matchCasePanel.Name = UiText.fke();
			this.matchCasePanel.Size = new Size(28, 22);
			this.matchCasePanel.TabIndex = 3;
			this.matchCasePanel.TabStop = true;
			// 
			// cbMatchCase
			// 
			this.cbMatchCase.Appearance = Appearance.Button;
			this.cbMatchCase.Location = new Point(0, 0);
			this.cbMatchCase.Name = UiText.fkf();
			this.cbMatchCase.Size = new Size(28, 21);
			this.cbMatchCase.TabIndex = 0;
			this.cbMatchCase.Text = UiText.fkg();
			this.toolTip.SetToolTip(this.cbMatchCase, UiText.fkh());
			this.cbMatchCase.UseVisualStyleBackColor = true;
			this.cbMatchCase.CheckedChanged += new EventHandler(this.cbMatchCase_CheckedChanged);
			// 
			// cbWildcards
			// 
			this.cbWildcards.Appearance = Appearance.Button;
			this.cbWildcards.Dock = DockStyle.Right;
			this.cbWildcards.Size = new Size(28, 21);
			this.cbWildcards.Text = UiText.NavWildcardsCheckText();
			this.toolTip.SetToolTip(this.cbWildcards, UiText.NavWildcardsToolTip());
			this.cbWildcards.CheckedChanged += new EventHandler(this.cbSearchType_CheckedChanged);
			// 
			// cbRegEx
			// 
			this.cbRegEx.Appearance = Appearance.Button;
			this.cbRegEx.Dock = DockStyle.Right;
			this.cbRegEx.Size = new Size(28, 21);
			this.cbRegEx.Text = UiText.NavRegExCheckText();
			this.toolTip.SetToolTip(this.cbRegEx, UiText.NavRegExToolTip());
			this.cbRegEx.CheckedChanged += new EventHandler(this.cbSearchType_CheckedChanged);
			// 
			// regexHelpPanel
			// 
			this.regexHelpPanel.Controls.Add(this.btnRegexHelp);
			this.regexHelpPanel.Dock = DockStyle.Right;
			this.regexHelpPanel.Location = new Point(192, 0);
			this.regexHelpPanel.Name = UiText.fka();
			this.regexHelpPanel.Size = new Size(33, 22);
			this.regexHelpPanel.TabIndex = 4;
			this.regexHelpPanel.TabStop = true;
			// 
			// btnRegexHelp
			// 
			this.btnRegexHelp.DropDownColor = SystemColors.Info;
			this.btnRegexHelp.Location = new Point(0, 0);
			this.btnRegexHelp.Margin = new Padding(0);
			this.btnRegexHelp.MenuButtonText = UiText.fkb();
			this.btnRegexHelp.Name = UiText.fkc();
			this.btnRegexHelp.Size = new Size(33, 21);
			this.btnRegexHelp.TabIndex = 0;
			this.toolTip.SetToolTip(this.btnRegexHelp, UiText.fkd());
			// 
			// SnapNavControl
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.splitContainer);
			this.Name = UiText.gwy();
			this.Size = new Size(496, 22);
			this.FontChanged += new EventHandler(this.SnapNavControl_FontChanged);
			this.splitContainer.Panel1.ResumeLayout(false);
			this.splitContainer.Panel2.ResumeLayout(false);
			((ISupportInitialize)(this.splitContainer)).EndInit();
			this.splitContainer.ResumeLayout(false);
			this.searchPathPanel.ResumeLayout(false);
			this.searchPathPanel.PerformLayout();
			this.navButtonsPanel.ResumeLayout(false);
			this.advancedModePanel.ResumeLayout(false);
			this.searchButtonPanel.ResumeLayout(false);
			this.addToCachePanel.ResumeLayout(false);
			this.filterPanel.ResumeLayout(false);
			this.filterPanel.PerformLayout();
			this.applyFilterPanel.ResumeLayout(false);
			this.clearPanel.ResumeLayout(false);
			this.matchCasePanel.ResumeLayout(false);
			this.regexHelpPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion


		//##################################################################


		#region Event Args

		internal class AdvancedModeEventArgs : EventArgs {
			private readonly bool isAdvanced;

			internal AdvancedModeEventArgs(bool isAdvanced) {
				this.isAdvanced = isAdvanced;
			}

			internal bool IsAdvanced {
				get { return isAdvanced; }
			}
		}


		/// <summary>
		/// Immutable payload of the search event. An empty SearchText means the filter was cleared.
		/// </summary>
		internal class SearchSubmittedEventArgs : EventArgs {
			private readonly string searchText;
			private readonly bool matchCase;

			internal SearchSubmittedEventArgs(string searchText, bool matchCase) {
				this.searchText = searchText;
				this.matchCase = matchCase;
			}

			internal string SearchText {
				get { return searchText; }
			}

			internal bool MatchCase {
				get { return matchCase; }
			}
		}


		/// <summary>
		/// Carries a path that came from history or from the autocomplete collection, never
		/// unvalidated typed text.
		/// </summary>
		internal class PathChangedEventArgs : EventArgs {
			private readonly string path;

			internal PathChangedEventArgs(string path) {
				this.path = path;
			}

			internal string Path {
				get { return path; }
			}
		}


		private enum NavDirection {
			Back = 0,
			Forward = 1,
		}

		#endregion
	}
}
