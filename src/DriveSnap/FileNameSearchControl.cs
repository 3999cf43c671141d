/*
 * Search bar that collects a file-name pattern, a mode (plain, wildcards or regular expressions)
 * and case sensitivity. It raises a search request to handlers added with AddSearchRequested.
 * Initialize must run after construction to set the mode-dependent cue text, autocomplete source
 * and refine menu. The Wildcards and RegEx boxes are kept exclusive by their handlers, and every
 * mode change clears the text and switches the autocomplete history. A search is checked before it
 * is raised: blank text and regex patterns that fail to compile show an error instead, and only
 * raised searches are added to history.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using App.Archiving;
using Core;
using a;

namespace DriveSnap
{
	public partial class FileNameSearchControl : UserControl
	{
		/// <summary>
		/// Holds the subscribers added and removed through AddSearchRequested and
		/// RemoveSearchRequested; it is null when none are attached.
		/// </summary>
		private EventHandler<SearchRequestedEventArgs> fileNameSearch;

		/// <summary>
		/// Read-only carrier for one request: the text, the case flag and the search type, all
		/// fixed at construction.
		/// </summary>
		internal class SearchRequestedEventArgs : EventArgs
		{
			private readonly string _searchSample;
			private readonly bool _caseSensitive;
			private readonly SnapSearchType _searchType;

			internal SearchRequestedEventArgs(string searchSample, bool caseSensitive,
												SnapSearchType searchType)
			{
				_searchSample = searchSample;
				_caseSensitive = caseSensitive;
				_searchType = searchType;
			}

			internal string GetSearchText()
			{
				return _searchSample;
			}

			internal bool IsMatchCase()
			{
				return _caseSensitive;
			}

			internal SnapSearchType GetSearchType()
			{
				return _searchType;
			}
		}

		public FileNameSearchControl()
		{
			InitializeComponent();
		}

		#region public methods
		/// <summary>
		/// UseWildcards runs first so the mode-dependent state matches the boxes before the buttons
		/// are enabled.
		/// </summary>
		internal void Initialize()
		{
			UseWildcards();
			UpdateCriterionButton();
			SetControlsEnabled(true);
			DefineAutoComplete();
		}

		/// <summary>
		/// Suggestions come from the history list at index (int)GetSearchType(), so each mode has
		/// its own history; this reruns on every mode change.
		/// </summary>
		private void DefineAutoComplete()
		{
			cueTextBox_Search.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
			cueTextBox_Search.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
			cueTextBox_Search.AutoCompleteCustomSource = CacheManager.SearchHistories[(int)GetSearchType()];
		}

		internal void UpdateToolTips()
		{
			toolTip_Main.Active = CacheManager.Settings.ShowToolTips;
			SetToolTips();
		}

		/// <summary>
		/// Rebuilds the refine menu from scratch. Each table row holds the menu text and its
		/// tooltip, and a row with empty text becomes a separator, giving 16 items and 4
		/// separators. It reruns on font changes and from UpdateToolTips.
		/// </summary>
		private void SetToolTips()
		{
			string[,] menuItems =
			{
				{UiText.Yen_ReservedCharacters_ToolTip(), UiText.ATT16_YenReservedCharacters()},
				{UiText.Star_AnyFileChars_ToolTip(), UiText.ATT16_StarAnyFileChars()},
				{UiText.Question_AnyFileOneChar_ToolTip(), UiText.ATT16_QuestionAnyFileOneChar()},
				{UiText.Plus_AnyOneOrMore_ToolTip(), UiText.ATT16_PlusAnyOneOrMore()},
				{UiText.Caret_BeginsWith_ToolTip(), UiText.ATT16_CaretBeginsWith()},
				{UiText.Dollar_EndsWith_ToolTip(), UiText.ATT16_DollarEndsWith()},
				{UiText.CharInAngleBrackets_InCharacterClass_ToolTip(), UiText.ATT16_CharInAngleBrackets_InCharacterClass()},
				{String.Empty, String.Empty},
				{UiText.OpenBracket_OpenGroup_ToolTip(), UiText.ATT16_OpenBracket_OpenGroup()},
				{UiText.CloseBracket_CloseGroup_ToolTip(), UiText.ATT16_CloseBracket_CloseGroup()},
				{UiText.Negation_InCharacterClasses_ToolTip(), UiText.ATT16_Negation_InCharacterClasses()},
				{UiText.Word_Group_ToolTip(), UiText.ATT16_Word_Group()},
				{String.Empty, String.Empty},
				{UiText.OpenCurlyBracket_Repetition_ToolTip(), UiText.ATT16_OpenCurlyBracket_Repetition()},
				{UiText.OpenParenthesis_GroupSaving_ToolTip(), UiText.ATT16_OpenParenthesis_GroupSaving()},
				{String.Empty, String.Empty},
				{UiText.VerticalBar_or_ToolTip(), UiText.ATT16_or()},
				{UiText.Slash_EscapeCharacters_ToolTip(), UiText.ATT16_Slash_EscapeCharacters()},
				{String.Empty, String.Empty},
				{UiText.RegExHelp(), UiText.ATT16_RegExHelp()}
			};
			menuButton_Refine.ClearItems();
			for(int i = 0; i < menuItems.GetLength(0); i++)
			{
				string item = menuItems[i, 0];
				string toolTip = menuItems[i, 1];
				if(String.IsNullOrEmpty(item))
				{
					menuButton_Refine.InsertSeparator();
				}
				else
				{
					menuButton_Refine.InsertItem(item, toolTip, ToolStripItemClick, String.Empty);
				}
			}
			menuButton_Refine.MenuStyle = MenuButtonControl.MenuButtonStyle.All;
			if(CacheManager.Settings.ShowToolTips)
			{
				menuButton_Refine.SetButtonToolTip(toolTip_Main, toolTip_Main.GetToolTip(menuButton_Refine));
			}
			return;
		}

		/// <summary>
		/// The help entry starts a process with the string UiText.RegExMicrosoftNet() returns, and
		/// any failure is ignored. Other entries replace the current selection with the entry text
		/// and put the caret after it. Example: "abc" with "b" selected and entry "*" gives "a*c"
		/// with the caret at 2.
		/// </summary>
		private void ToolStripItemClick(object sender, EventArgs e)
		{
			string item = ((ToolStripMenuItem)sender).Text;
			if(item == UiText.RegExHelp())
			{
				try
				{
					System.Diagnostics.Process.Start(UiText.RegExMicrosoftNet());
				}
				catch(Exception)
				{ }
			}
			else
			{

				TextBox txBox = cueTextBox_Search;
				string textBefore = txBox.Text.Substring(0, txBox.SelectionStart);
				string textAfter = txBox.Text.Substring(txBox.SelectionStart + txBox.SelectedText.Length);
				txBox.Text = textBefore + item + textAfter;
				txBox.SelectionStart = (textBefore + item).Length;
				txBox.Focus();
			}
		}

		/// <summary>
		/// Uses the same precedence as GetSearchType: Wildcards wins over RegEx.
		/// </summary>
		private void UpdateCueText()
		{
			string promptCueText = UiText.FileName_SearchCueText();
			if(checkBox_Wildcards.Checked)
			{
				promptCueText = UiText.Wildcards_SearchCueText();
			}
			else if(checkBox_RegEx.Checked)
			{
				promptCueText = UiText.RegEx_SearchCueText();
			}
			cueTextBox_Search.CueText = promptCueText;
		}

		internal void SetControlsEnabled(bool enabled)
		{
			// All search controls end up with the same enabled state. The chained assignments only
			// copy enabled along.
			button_Refresh.Enabled = menuButton_Refine.Enabled = enabled;
			button_Clear.Enabled = cueTextBox_Search.Enabled = enabled;
			checkBox_RegEx.Enabled = cueTextBox_Search.Enabled = enabled;
			checkBox_Wildcards.Enabled = checkBox_RegEx.Enabled;
			checkBox_CaseSensitive.Enabled = checkBox_Wildcards.Enabled;
		}
		#endregion

		#region methods
		/// <summary>
		/// Shown and docked right only in regex mode; UseWildcards passes that flag.
		/// </summary>
		private void EnableRefineMenu(bool enable)
		{
			panel_Right_Menu.Visible = enable;
			panel_Right_Menu.Dock = enable ? DockStyle.Right : DockStyle.None;
		}

		/// <summary>
		/// Empties the box and raises a request with empty text under the current case and type,
		/// then updates the button state.
		/// </summary>
		internal void ResetSearch()
		{
			cueTextBox_Search.Text = string.Empty;
			InvokeFileNameSearch(string.Empty, GetMatchCase(), GetSearchType());
			UpdateCriterionButton();
		}

		internal bool GetMatchCase()
		{
			return checkBox_CaseSensitive.Checked;
		}

		internal void SetMatchCase(bool matchCase)
		{
			checkBox_CaseSensitive.Checked = matchCase;
		}

		/// <summary>
		/// Wildcards is checked first, so it wins if both boxes are checked; neither checked gives
		/// Normal.
		/// </summary>
		internal SnapSearchType GetSearchType()
		{
			SnapSearchType searchType = SnapSearchType.Normal;
			if(checkBox_Wildcards.Checked)
			{
				searchType = SnapSearchType.WildCards;
			}
			else if(checkBox_RegEx.Checked)
			{
				searchType = SnapSearchType.Regex;
			}
			return searchType;
		}

		/// <summary>
		/// Changing a box fires its CheckedChanged handler, so changing the type this way clears
		/// the search text.
		/// </summary>
		internal void SetSearchType(SnapSearchType searchType)
		{
			checkBox_Wildcards.Checked = searchType == SnapSearchType.WildCards;
			checkBox_RegEx.Checked = searchType == SnapSearchType.Regex;
		}

		#region event handlers
		private void cueTextBox_Search_TextChanged(object sender, EventArgs e)
		{
			// The cue is refreshed only while the box is blank.
			if(String.IsNullOrEmpty(cueTextBox_Search.Text.Trim()))
			{
				UpdateCueText();
			}
		}

		private void button_Refresh_Click(object sender, EventArgs e)
		{
			ResetSearch();
		}

		private void FileNameSearchControl_FontChanged(object sender, EventArgs e)
		{
			SetToolTips();
		}

		#endregion

		private void UpdateCriterionButton()
		{
			// The value is true when the box holds non-blank text.
			bool hasText = !string.IsNullOrEmpty(cueTextBox_Search.Text.Trim());
			FileUtil.SetButtonEnabled(button_Refresh, hasText, Color.Coral);
		}

		/// <summary>
		/// Stored under the current type, the same index DefineAutoComplete reads.
		/// </summary>
		private void StoreSearch()
		{
			CacheManager.AddSearchHistory(cueTextBox_Search.Text.Trim(), GetSearchType());
		}

		/// <summary>
		/// Validates before raising. Blank text shows an error, empties the box and returns. In
		/// regex mode the pattern is compiled only as a check, with the matching case option, and a
		/// parse error is shown with nothing raised. History is stored only after the request was
		/// raised.
		/// </summary>
		private void PrepareSearch()
		{
			string currentSearch = cueTextBox_Search.Text.Trim();
			if(String.IsNullOrEmpty(currentSearch))
			{
				Messages.DialogService.ShowMessage(this.FindForm(), UiText.SearchEmptyTextError(), MessageBoxIcon.Error,
					false);
				cueTextBox_Search.Text = String.Empty;
				cueTextBox_Search.Focus();
				return;
			}
			bool isCaseSensitive = checkBox_CaseSensitive.Checked;
			if(GetSearchType() == SnapSearchType.Regex)
			{
				try
				{
					new System.Text.RegularExpressions.Regex(
						currentSearch, (isCaseSensitive) ? System.Text.RegularExpressions.RegexOptions.None :
						System.Text.RegularExpressions.RegexOptions.IgnoreCase);
				}
				catch(Exception exception)
				{
					Messages.DialogService.ShowMessage(this.FindForm(), UiText.SearchWrongRegExText() + Environment.NewLine +
						UiText.ATT32_RegEx() + exception.Message, MessageBoxIcon.Error, false);
					return;
				}
			}
			InvokeFileNameSearch(currentSearch, isCaseSensitive, GetSearchType());
			UpdateCriterionButton();
			StoreSearch();
		}

		private void InvokeFileNameSearch(SearchRequestedEventArgs e)
		{
			// Does nothing when no handler is attached.
			fileNameSearch?.Invoke(this, e);
		}

		private void InvokeFileNameSearch(string searchSample, bool caseSensitive,
			SnapSearchType searchtype)
		{
			InvokeFileNameSearch(new SearchRequestedEventArgs(
				searchSample, caseSensitive, searchtype));
		}

		#region public event handling
		internal void AddSearchRequested(EventHandler<SearchRequestedEventArgs> value)
		{
			fileNameSearch += value;
		}

		internal void RemoveSearchRequested(EventHandler<SearchRequestedEventArgs> value)
		{
			fileNameSearch -= value;
		}
		#endregion
		#endregion

		#region event handlers
		private void button_Clear_Click(object sender, EventArgs e)
		{
			PrepareSearch();
		}

		/// <summary>
		/// Wired to the case-sensitive box: toggling it repeats the search when the box has text.
		/// </summary>
		private void OnCheckedChanged(object sender, EventArgs e)
		{
			if(!string.IsNullOrEmpty(cueTextBox_Search.Text.Trim()))
			{
				PrepareSearch();
			}
		}

		private void cueTextBox_Search_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			string currentSearch = cueTextBox_Search.Text.Trim();
			// With blank text, Enter is ignored and the key is not suppressed.
			if((e.KeyCode == Keys.Return) && !string.IsNullOrEmpty(currentSearch))
			{
				// The caret is moved to the end before searching. Enter is suppressed so the text
				// box does not beep.
				cueTextBox_Search.SelectionStart = cueTextBox_Search.Text.Length;
				PrepareSearch();
				e.SuppressKeyPress = true;
			}
		}

		/// <summary>
		/// Runs on every mode change. It clears the text, shows the refine menu only for regex,
		/// switches the autocomplete history and refreshes the cue text.
		/// </summary>
		private void UseWildcards()
		{
			cueTextBox_Search.Clear();
			EnableRefineMenu(GetSearchType() == SnapSearchType.Regex);
			DefineAutoComplete();
			UpdateCueText();
		}

		/// <summary>
		/// Unchecking Wildcards here fires that box's own handler too, so UseWildcards can run
		/// twice for one click.
		/// </summary>
		private void checkBox_RegEx_CheckedChanged(object sender, EventArgs e)
		{
			if(checkBox_RegEx.Checked)
			{
				checkBox_Wildcards.Checked = false;
			}
			UseWildcards();
		}

		/// <summary>
		/// Mirror of the RegEx handler, with the roles of the two boxes swapped.
		/// </summary>
		private void checkBox_Wildcards_CheckedChanged(object sender, EventArgs e)
		{
			if(checkBox_Wildcards.Checked)
			{
				checkBox_RegEx.Checked = false;
			}
			UseWildcards();
		}
		#endregion
	}
}
