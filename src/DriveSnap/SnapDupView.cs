/*
 * Runs a duplicate comparison across chosen snapshot inputs and shows the matches in a grouped
 * results grid, with a status line, name filter, export to CSV and a full-window mode. The view
 * does no comparing itself: it restores preferences from its DupSelection document in OnLoad,
 * subscribes to the grid, search and colour events, and detaches the same handlers in
 * OnFormClosed. Starting a comparison claims every input snapshot, checks that each input still
 * resolves in its tree, and only then hands the list to the grid. The grid's changed event then
 * refreshes the status text and the enabled state of the buttons, which all follow the grid's busy
 * flag. Status text keeps a default in mPrevStatusBarText that hovered cell text temporarily
 * replaces.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

using App.Archiving;
using App.Filtering;
using App.Localization;
using Core;
using a;

namespace DriveSnap
{
  /// <summary>
  /// Drive comparison results view.
  /// </summary>
  public class SnapDupView : NumberedView
  {
    /// <summary>
    /// Suppresses reloading the history while the show history checkbox is set by code.
    /// </summary>
    bool mSuppressHistoryLoad;

    /// <summary>
    /// Defines whether the results were cleared by the user.
    /// </summary>
    bool mResultsCleared;

    /// <summary>
    /// Defines whether files list is expanded to fill the entire window.
    /// </summary>
    bool mIsResultsGridExpanded;

    /// <summary>
    /// A tool tip for when the files list is collapsed.
    /// </summary>
    const string TooltipExpandFilesList = "Expand the files list to fill the entire window.";

    /// <summary>
    /// A tool tip for when the files list is expanded.
    /// </summary>
    const string TooltipCollapseFilesList = "Collapse the files list to its normal position.";

    #region UI Widgets

    /// <summary>
    /// Holds the tool tip, which is created with this container; Dispose releases it when
    /// disposing.
    /// </summary>
    System.ComponentModel.IContainer components = null;
    private SnapDupInputControl snapDupInputControl;
    private Button btnStart;
    /// <summary>
    /// The grid owns the results; its IsBusy state is the single input UpdateRequisites uses to
    /// enable or disable controls.
    /// </summary>
    private SnapDupResultsGridView snapDupResultsGridView;
    private CheckBox chkShowHistory;
    private Button btnCollapseAll;
    private ToolTip toolTip;
    private Button btnExpandAll;
    private Button btnOptions;
    private Label tfInfo;
    private GroupBox groupBoxReq;
    private CheckBox chkReqATime;
    private CheckBox chkReqCTime;
    private CheckBox chkReqMTime;
    private CheckBox chkReqAttr;
    private Label lblReq;
    /// <summary>
    /// This box and chkReqCRC are created checked and disabled, and SnapEquality never reads them,
    /// so they add no equality flags.
    /// </summary>
    private CheckBox chkReqSize;
    private CheckBox chkReqCRC;
    private Label labelBy;
    private Label labelOf;
    private Panel panelRow2;
    private Panel panelResultsHeader;
    /// <summary>
    /// Read-only; it shows either the default status text or the text of the hovered cell.
    /// </summary>
    private TextBox statusTextBox;
    /// <summary>
    /// Hidden together with the splitter and panelBottom while the results grid is expanded.
    /// </summary>
    private Panel inputPanel;
    private Splitter splitter;
    private Button btnClear;
    private Button btnSaveAsCsv;
    private SaveFileDialog saveFileDialog;
    private Panel panelSearch;
    private FileNameSearchControl fileNameSearchControl;
    private CheckBox chkShowFileNameSearch;
    private Button btnLocate;
    private ColorLegendControl colorLegendControl;
    private FileColumnsButton fileColumnsButton;
    private Button btnExpand;
    /// <summary>
    /// Holds Start, Clear and the requirement checkboxes, so expanding the grid also hides the
    /// controls that start a comparison.
    /// </summary>
    private Panel panelBottom;
    #endregion

    /// <summary>
    /// The default status bar text. It is shown whenever no other status text is shown.
    /// </summary>
    string mPrevStatusBarText = string.Empty;

    /// <summary>
    /// Constructor.
    /// </summary>
    public SnapDupView()
    {
      // Only builds the controls and hooks Load and FormClosed; anything that needs the document
      // is done later in OnLoad.
      this.InitializeComponent();
    }


    /// <summary>
    /// Gets the window parameters.
    /// </summary>
    internal DupSelection GetDocument()
    {
      // The as cast yields null if Parameters is not a DupSelection, and every caller dereferences
      // the result at once, so Parameters must be a DupSelection before any handler runs.
      return this.Parameters as DupSelection;
    }

    #region Event handlers

    /// <summary>
    /// User interface initializations.
    /// </summary>
    /// <param name="sender">Event sender object.</param>
    /// <param name="e">Event parameters.</param>
    void OnLoad(object sender, EventArgs e)
    {
      this.snapDupInputControl.RefreshGrid();

      this.snapDupResultsGridView.Initialize();
      // Visible columns come from the saved preference, which OnFileColumnsChanged keeps up to
      // date.
      this.snapDupResultsGridView.SetVisibleColumns(this.GetDocument().PrefsShownGridColumns);
      // Each handler added here is removed in OnFormClosed with a new delegate for the same method
      // and target; such delegates compare equal, so removal succeeds.
      this.snapDupResultsGridView.AddChangedHandler(new EventHandler<EventArgs>(this.OnGridChanged));
      this.snapDupResultsGridView.AddCellEventHandler(new EventHandler<BetterGridView.CellEventArgs>(this.OnCellEvent));
      this.snapDupResultsGridView.AddStatusTextHandler(new EventHandler<StringValue>(this.OnShowStatusText));
      this.snapDupResultsGridView.AddMessageHandler(new EventHandler<TextValue>(this.OnShowMessage));
      this.snapDupResultsGridView.AddItemActivatedHandler(new EventHandler<FileListItemEventArgs>(this.OnItemActivated));

      // Restores the equality checkboxes through the SnapEquality setter; the preference is
      // written back only when a comparison actually starts.
      this.SnapEquality = this.GetDocument().PrefsCurrentEquality;

      // The input list is captured before SetSelection and assigned back afterwards, so the item
      // keys come from the list as saved, whatever SetSelection does to InputDrives.
      List<string> currInputs = this.GetDocument().InputDrives;
      this.snapDupInputControl.SetSelection(this.GetDocument());
      this.snapDupInputControl.SetItemKeys(this.GetDocument().InputDrives = currInputs);

      this.colorLegendControl.BindEntry(CacheManager.Settings.DuplicateColor, true, UiText.ColorLegendGroupText());

      // An application-wide listener, so it must be removed in OnFormClosed or the closed view
      // would still receive colour changes.
      AppEvents.AddColorsChangedListener(new EventHandler<EventArgs>(this.OnColorsChanged));

      this.fileNameSearchControl.Initialize();
      this.fileNameSearchControl.SetSearchType(this.GetDocument().FileNameSearchType);
      this.fileNameSearchControl.SetMatchCase(this.GetDocument().FileNameSearchMatchCase);
      this.fileNameSearchControl.AddSearchRequested(new EventHandler<FileNameSearchControl.SearchRequestedEventArgs>(this.OnFileSearchEvent));

      // Setting Checked raises CheckedChanged only when the value differs from the designer
      // default of false, and that handler then shows the search control and stores the same
      // preference value.
      this.chkShowFileNameSearch.Checked = this.GetDocument().PrefsShowFileNameSearch;

      // tool tips
      this.toolTip.SetToolTip(this.btnExpand, UiText.BtnToolTipExpandFilesList());

      // The count goes into the status line first; UpdateRequisites runs last so the buttons match
      // the grid's busy state after all setup.
      this.OutputEntryCountOnCellSelectionClear();
      this.ApplyViewSettings();
      this.UpdateRequisites();
    }


    /// <summary>
    /// Called when app color preferences changed.
    /// </summary>
    /// <param name="sender">Event sender object.</param>
    /// <param name="e">Event parameters.</param>
    void OnColorsChanged(object sender, EventArgs e)
    {
      this.colorLegendControl.RefreshColorState();
      // Repaints the grid so rows pick up the new colours.
      this.snapDupResultsGridView.Invalidate();
    }

    /// <summary>
    /// Applies the file name search criteria to the results.
    /// </summary>
    /// <param name="sender">Event sender object.</param>
    /// <param name="e">Event parameters.</param>
    void OnFileSearchEvent(object sender, FileNameSearchControl.SearchRequestedEventArgs e)
    {
      this.GetDocument().FileNameSearchType = e.GetSearchType();
      this.GetDocument().FileNameSearchMatchCase = e.IsMatchCase();

      // The search type and match-case choice are saved even when the grid is busy; only applying
      // the filter is refused, with a warning beep.
      if(!this.snapDupResultsGridView.IsBusy())
      {
        this.snapDupResultsGridView.ApplyNameSearch(e.GetSearchText(), e.IsMatchCase(), e.GetSearchType());
        this.OutputEntryCountOnCellSelectionClear();
        return;
      }

      CacheManager.PlayWarningBeep(false);
    }


    /// <summary>
    /// Re-applies the settings of all open duplicate views.
    /// </summary>
    void ApplySettingsToAllViews()
    {
      // Every open duplicate view is refreshed, not only the one whose control raised the change.
      foreach(SnapDupView view in PreferenceStore.GetInstances<SnapDupView>())
      {
        view.ApplyViewSettings();
      }
    }


    /// <summary>
    /// Called when a file list item has been activated in the results grid.
    /// </summary>
    /// <param name="sender">Event sender object.</param>
    /// <param name="e">Event parameters.</param>
    void OnItemActivated(object sender, FileListItemEventArgs e)
    {
      // A null item is ignored without a beep.
      if(e.Item() != null)
      {
        LocateItem(e.Item());
      }
    }


    /// <summary>
    /// Shows the file of a list item on its drive, if the drive is available.
    /// </summary>
    /// <param name="item">The file list item.</param>
    internal static void LocateItem(FileListItem item)
    {
      // Three outcomes: no snapshot gives a warning beep; an available location whose path cannot
      // be shown gives a beep; an unavailable location gives nothing. Path.Combine joins the
      // group's full path and the item's path, so "D:\" and "docs\a.txt" give "D:\docs\a.txt", and
      // a rooted item path replaces the first part.
      Snapshot snapshot = item.Snapshot;
      if(snapshot != null)
      {
        SnapGroup group = snapshot.SnapGroup;
        if(group.Location.WaitUntilAvailable(true, false) && !FileUtil.ShowInExplorer(System.IO.Path.Combine(group.FullPath(), item.GetFullPath())))
        {
          CacheManager.PlayWarningBeep(false);
          return;
        }
      }
      else
      {
        CacheManager.PlayWarningBeep(false);
      }
    }


    /// <summary>
    /// Called when the results grid contents have changed.
    /// </summary>
    /// <param name="sender">Event sender object.</param>
    /// <param name="e">Event parameters.</param>
    void OnGridChanged(object sender, EventArgs e)
    {
      // mResultsCleared is set by OnClearClicked and dropped only when a comparison starts, so
      // until then every grid change reports the cleared text instead of counts.
      if(this.mResultsCleared)
      {
        this.SetDefaultStatus(UiText.DupListCleared());
      }
      else
      {
        this.OutputEntryCountOnCellSelectionClear();
      }

      // The success beep plays on every grid change, including the one after a clear.
      CacheManager.PlaySuccessBeep(false);
      this.UpdateRequisites();
    }


    /// <summary>
    /// Report the count of entries found.
    /// </summary>
    void OutputEntryCountOnCellSelectionClear()
    {
      int numGroups, numDupes;
      // The counts are passed to the format string in the order groups, then duplicates; for
      // example, 3 groups holding 10 duplicates give arguments 3 and 10.
      this.snapDupResultsGridView.GetNumGroupsAndDupes(out numGroups, out numDupes);
      this.SetDefaultStatus(string.Format(UiText.DupDirCountFmt2(), numGroups, numDupes));
    }


    /// <summary>
    /// Closes the Snap window.
    /// </summary>
    /// <param name="sender">Event sender object.</param>
    /// <param name="e">Event parameters.</param>
    void OnFormClosed(object sender, FormClosedEventArgs e)
    {
      // Handlers are detached before UnlinkResources so no grid or search event can reach this
      // view while its resources are being released.
      this.snapDupInputControl.DetachGridChanged();
      AppEvents.RemoveColorsChangedListener(new EventHandler<EventArgs>(this.OnColorsChanged));
      this.snapDupResultsGridView.RemoveChangedHandler(new EventHandler<EventArgs>(this.OnGridChanged));
      this.snapDupResultsGridView.RemoveCellEventHandler(new EventHandler<BetterGridView.CellEventArgs>(this.OnCellEvent));
      this.snapDupResultsGridView.RemoveStatusTextHandler(new EventHandler<StringValue>(this.OnShowStatusText));
      this.snapDupResultsGridView.RemoveMessageHandler(new EventHandler<TextValue>(this.OnShowMessage));
      this.snapDupResultsGridView.RemoveItemActivatedHandler(new EventHandler<FileListItemEventArgs>(this.OnItemActivated));
      this.fileNameSearchControl.RemoveSearchRequested(new EventHandler<FileNameSearchControl.SearchRequestedEventArgs>(this.OnFileSearchEvent));

      this.snapDupResultsGridView.UnlinkResources();
    }


    /// <summary>
    /// Creates a new result list from the selected snapshots.
    /// </summary>
    /// <param name="sender">Event sender object.</param>
    /// <param name="e">Event parameters.</param>
    void OnCompareClicked(object sender, EventArgs e)
    {
      //
      // List validation
      //
      List<SnapItem> items = this.snapDupInputControl.GetItems();

      // With no inputs only a message is shown, but the Show History checkbox step at the end
      // still runs on this and every other path.
      if(items.Count == 0)
      {
        this.OutputMessageModalDialog(UiText.DupListNoInputDrives());
      }
      else
      {
        bool validInputs = true;
        foreach(SnapItem item in items)
        {
          // Every snapshot must be claimed for use before anything is compared. The loop stops at
          // the first one that cannot be claimed, releases those claimed before it, and only one
          // message is shown.
          if(!item.Record.SetInUse(true))
          {
            validInputs = false;
            // Releases only the items claimed before the failing one; with inputs A, B, C and B
            // failing, IndexOf gives 1 and GetRange(0, 1) releases A alone, since B was never
            // claimed.
            items.GetRange(0, items.IndexOf(item)).ForEach(claimed => claimed.Record.SetInUse(false));
            this.OutputMessageModalDialog(UiText.DupListSnapshotInUse());
            break;
          }
        }

        if(validInputs)
        {
          bool validNodes = true;
          // Marks the view busy while each input's tree is searched, and is ended right after the
          // loop on both the success and failure paths.
          BusyScope busy = new BusyScope(this);
          foreach(SnapItem item in items)
          {
            // An input whose note no longer resolves to a node in its snapshot tree cancels the
            // whole comparison, and every claim is released.
            if(item.Record.Tree().FindChild(item.Note) == null)
            {
              validNodes = false;
              items.ForEach(claimed => claimed.Record.SetInUse(false));
              this.OutputMessageModalDialog(UiText.DupListInputNotFound());
              break;
            }
          }
          busy.End();

          if(validNodes)
          {
            // This method does not release the claims on the success path; it resets the name
            // search, saves the equality choice as the preference and drops the cleared flag so
            // OnGridChanged reports counts again.
            this.fileNameSearchControl.ResetSearch();
            this.SetDefaultStatus(UiText.DupListComparing());

            this.GetDocument().PrefsCurrentEquality = this.SnapEquality;
            this.mResultsCleared = false;
            this.snapDupResultsGridView.Start(items, this.SnapEquality);
            // If the grid reports busy after Start, this disables Start and the export and
            // navigation controls and enables Clear.
            this.UpdateRequisites(); // button enable/disable
          }
        }
      }

      // Re-check the Show History checkbox without reloading the history.
      this.mSuppressHistoryLoad = true;
      // CheckedChanged fires here only when the box was unchecked, and the flag set just before
      // makes OnShowHistoryChecked skip loading.
      this.chkShowHistory.Checked = true;
      this.mSuppressHistoryLoad = false;
    }


    /// <summary>
    /// Gets or sets the current snap file equality control values.
    /// </summary>
    SnapFileEquality SnapEquality
    {
      // Builds a flag set from the four editable checkboxes; for example, MTime and Attr checked
      // give LastWriteTime | Attributes. With none checked the result is None.
      get
      {
        SnapFileEquality snapEquality = SnapFileEquality.None;

        if(this.chkReqMTime.Checked)
        {
          snapEquality |= SnapFileEquality.LastWriteTime;
        }

        if(this.chkReqCTime.Checked)
        {
          snapEquality |= SnapFileEquality.CreationTime;
        }

        if(this.chkReqATime.Checked)
        {
          snapEquality |= SnapFileEquality.LastAccessTime;
        }

        if(this.chkReqAttr.Checked)
        {
          snapEquality |= SnapFileEquality.Attributes;
        }

        return snapEquality;
      }
      set
      {
        // Each checkbox tests its own bit, so LastWriteTime | Attributes checks MTime and Attr and
        // clears the other two; bits outside these four are dropped.
        this.chkReqMTime.Checked = (value & SnapFileEquality.LastWriteTime) != 0;
        this.chkReqATime.Checked = (value & SnapFileEquality.LastAccessTime) != 0;
        this.chkReqCTime.Checked = (value & SnapFileEquality.CreationTime) != 0;
        this.chkReqAttr.Checked = (value & SnapFileEquality.Attributes) != 0;
      }
    }


    /// <summary>
    /// Updates the widgets' enabled state.
    /// </summary>
    void UpdateRequisites()
    {
      // Every enable state below derives from this one flag.
      bool disableAllButton = this.snapDupResultsGridView.IsBusy();
      bool bEnable, bEnable2, bEnable3;

      // The chained assignments give bEnable3, bEnable2 and bEnable the same value, !busy, so
      // Locate, Save as CSV, Show History, Expand All and Collapse All are always enabled
      // together.
      this.btnLocate.Enabled = bEnable3 = this.btnSaveAsCsv.Enabled = !disableAllButton;
      this.chkShowHistory.Enabled = bEnable2 = bEnable3;
      this.btnExpandAll.Enabled = bEnable = bEnable2;
      this.btnCollapseAll.Enabled = bEnable;

      this.fileNameSearchControl.SetControlsEnabled(!disableAllButton);

      FileUtil.SetButtonEnabled(this.btnStart, !disableAllButton, Color.LimeGreen);
      // Clear is enabled only while the grid is busy, the opposite of Start.
      FileUtil.SetButtonEnabled(this.btnClear, disableAllButton, Color.Coral);
    }


    /// <summary>
    /// Loads duplicate results from history.
    /// </summary>
    /// <param name="sender">Event sender object.</param>
    /// <param name="e">Event parameters.</param>
    void OnShowHistoryChecked(object sender, EventArgs e)
    {
      // The flag is true only during the checkbox update at the end of OnCompareClicked; user
      // clicks always reach LoadResults with the new checked state.
      if (!this.mSuppressHistoryLoad)
      {
        BusyScope busy = new BusyScope(this);
        this.snapDupResultsGridView.LoadResults(this.chkShowHistory.Checked);
        busy.End();
      }
    }


    /// <summary>
    /// Collapses the result groups.
    /// </summary>
    /// <param name="sender">Event sender object.</param>
    /// <param name="e">Event parameters.</param>
    void OnCollapseResults(object sender, EventArgs e)
    {
      // Folds every result group; OnExpandResults passes false to unfold them all.
      this.snapDupResultsGridView.SetAllFolded(true);
    }


    /// <summary>
    /// Expands the result groups.
    /// </summary>
    /// <param name="sender">Event sender object.</param>
    /// <param name="e">Event parameters.</param>
    void OnExpandResults(object sender, EventArgs e)
    {
      this.snapDupResultsGridView.SetAllFolded(false);
    }

    /// <summary>
    /// Re-applies the input list's include state.
    /// </summary>
    internal override void ResetSelector()
    {
      // Re-applies the input control's include state; nothing else in the view changes.
      this.snapDupInputControl.ApplyInclude();
    }

    #region Status bar

    /// <summary>
    /// Called when a request to display an error message has been received.
    /// </summary>
    /// <param name="sender">Event sender object.</param>
    /// <param name="e">Event parameters.</param>
    void OnShowMessage(object sender, TextValue e)
    {
      // Messages raised by the grid are shown as modal error boxes through ShowErrorMessage.
      this.ShowErrorMessage(e.GetText());
    }


    /// <summary>
    /// Displays an error message box.
    /// </summary>
    /// <param name="text">Message text.</param>
    void ShowErrorMessage(string text)
    {
      Messages.DialogService.ShowMessage(this, text, MessageBoxIcon.Hand, false);
    }


    /// <summary>
    /// Called when a request for the status bar to display a message has been received.
    /// </summary>
    /// <param name="sender">Event sender object.</param>
    /// <param name="e">Event parameters.</param>
    void OnShowStatusText(object sender, StringValue e)
    {
      this.SetDefaultStatus(e.GetValue());
    }


    /// <summary>
    /// Displays the text of a grid cell in the status bar.
    /// </summary>
    /// <param name="sender">Event sender object.</param>
    /// <param name="e">Event parameters.</param>
    void OnCellEvent(object sender, BetterGridView.CellEventArgs e)
    {
      // Blank cell text falls back to the default status inside SetStatusText.
      this.SetStatusText(e.GetCellText());
    }


    /// <summary>
    /// Sets the default status bar text, and shows it if no cell text is shown.
    /// </summary>
    /// <param name="text">Status text.</param>
    internal void SetDefaultStatus(string text)
    {
      // The default is always stored, but shown only when no cell text is hovered, so a new
      // default does not overwrite hover text; a later blank text passed to SetStatusText brings
      // it back.
      this.mPrevStatusBarText = text;
      if (string.IsNullOrEmpty(this.snapDupResultsGridView.GetHoveredCellText()))
      {
        this.statusTextBox.Text = this.mPrevStatusBarText;
      }
    }


    /// <summary>
    /// Shows a status bar text, or the default status bar text if the text is blank.
    /// </summary>
    /// <param name="text">Status text.</param>
    internal void SetStatusText(string text)
    {
      // Whitespace-only text counts as blank here, while SetDefaultStatus uses IsNullOrEmpty, so
      // hovered text of "  " blocks the default there but is replaced here.
      this.statusTextBox.Text = !string.IsNullOrWhiteSpace(text) ? text : this.mPrevStatusBarText;
    }
    #endregion


    /// <summary>
    /// Clears the results.
    /// </summary>
    /// <param name="sender">Event sender object.</param>
    /// <param name="e">Event parameters.</param>
    void OnClearClicked(object sender, EventArgs e)
    {
      // The flag is set before ClearResults so any grid-changed event raised by the clear reports
      // the cleared text instead of counts.
      this.mResultsCleared = true;
      this.snapDupResultsGridView.ClearResults();
    }


    /// <summary>
    /// Displays the options dialog box.
    /// </summary>
    /// <param name="sender">Event sender object.</param>
    /// <param name="e">Event parameters.</param>
    void OnOptionsClicked(object sender, EventArgs e)
    {
      Messages.DialogService.ShowOptions();
    }


    /// <summary>
    /// Applies the application settings to the view.
    /// </summary>
    internal override void UpdateToolTipState()
    {
      this.fileNameSearchControl.UpdateToolTips();
      // The chained assignment gives ShowCellToolTips and the tool tip's Active flag the same
      // value from the application setting.
      this.toolTip.Active = this.snapDupResultsGridView.ShowCellToolTips = CacheManager.Settings.ShowToolTips;
      this.snapDupInputControl.ApplyToolTips();
      this.snapDupResultsGridView.Invalidate();
      this.fileColumnsButton.RefreshToolTipState();
      this.colorLegendControl.RefreshColorState();
    }


    /// <summary>
    /// Saves duplicate results to CSV file.
    /// </summary>
    /// <param name="sender">Event sender object.</param>
    /// <param name="e">Event parameters.</param>
    void OnSaveAsCsvClicked(object sender, EventArgs e)
    {
      // The dialog is reconfigured on every click; RestoreDirectory puts the process's current
      // directory back after the dialog closes.
      this.saveFileDialog.Title = UiText.SaveDialogDuplicateResultsTitle();
      this.saveFileDialog.RestoreDirectory = true;
      this.saveFileDialog.Filter = UiText.CsvFilenameFilter();
      this.saveFileDialog.FileName = UiText.DefaultSnapDupResultsFilename();
      this.saveFileDialog.DefaultExt = UiText.CsvFileExtension();
      this.saveFileDialog.ValidateNames = true;

      if (this.saveFileDialog.ShowDialog() == DialogResult.OK)
      {
        string fileName = this.saveFileDialog.FileName.Trim();

        // Unlike the other busy scopes, this one covers the containing form rather than the view.
        BusyScope busy = new BusyScope(this.FindForm());

        try
        {
          // false overwrites any existing file, Encoding.UTF8 writes a byte order mark, and the
          // buffer is 64 KB; the writer is flushed and closed when the using block ends.
          using (StreamWriter writer = new StreamWriter(fileName, false, Encoding.UTF8, 65536))
          {
            this.snapDupResultsGridView.ExportRows(writer, null);
            // The reported count is the grid's RowCount at the time of export.
            this.SetDefaultStatus(string.Concat(TextFormatter.FormatCount(UiText.Results(), this.snapDupResultsGridView.RowCount), UiText.ExportTo(), fileName, UiText.SentenceEnd()));
            CacheManager.PlaySuccessBeep(false);
          }
        }
        catch (Exception exception)
        {
          // Any failure while opening or writing is shown as a modal message built from the
          // exception text, and the status line is left unchanged.
          this.OutputMessageModalDialog(string.Concat(UiText.SaveCsvFailed(), exception.Message, UiText.SentenceEnd()));
        }

        // Runs after both the success and the failure path, before the busy scope ends.
        System.GC.Collect();

        busy.End();
      }
    }


    /// <summary>
    /// Called when the visibility of the file name search control has changed.
    /// </summary>
    /// <param name="sender">Event sender object.</param>
    /// <param name="e">Event parameters.</param>
    void OnFileNameSearchControlCheckChanged(object sender, EventArgs e)
    {
      // The checkbox value flows into the saved preference and from there to the control's
      // visibility; hiding the control also resets the search.
      this.fileNameSearchControl.Visible = this.GetDocument().PrefsShowFileNameSearch = this.chkShowFileNameSearch.Checked;

      if(!this.chkShowFileNameSearch.Checked)
      {
        this.fileNameSearchControl.ResetSearch();
      }
    }


    /// <summary>
    /// Shows the file of the selected row on its drive.
    /// </summary>
    /// <param name="sender">Event sender object.</param>
    /// <param name="e">Event parameters.</param>
    void OnLocateClicked(object sender, EventArgs e)
    {
      // With no current node only a warning beep plays; otherwise the node's item follows the same
      // path as activating it in the grid.
      FileListNode selNode = this.snapDupResultsGridView.GetCurrentNode();
      if(selNode != null)
      {
        LocateItem(selNode.Data);
        return;
      }
      CacheManager.PlayWarningBeep(false);
    }
    #endregion Event handlers

    #region Widget overrides

    /// <summary>
    /// Called when the color legend has been changed.
    /// </summary>
    /// <param name="sender">Event sender object.</param>
    /// <param name="e">Event parameters.</param>
    void OnColorLegendChanged(object sender, EventArgs e)
    {
      // The legend is bound to the application-wide duplicate colour in OnLoad, so a change made
      // in one view is re-applied in every open duplicate view.
      this.ApplySettingsToAllViews();
    }


    /// <summary>
    /// Called when FileColumnsButton has been changed.
    /// </summary>
    /// <param name="sender">Event sender object.</param>
    /// <param name="e">Event parameters.</param>
    void OnFileColumnsChanged(object sender, FileColumnsEventArgs e)
    {
      // The button's selection is saved as the preference first, then the grid's columns are taken
      // from that preference.
      this.GetDocument().PrefsShownGridColumns = this.fileColumnsButton.selectedColumns;
      this.snapDupResultsGridView.SetVisibleColumns(this.GetDocument().PrefsShownGridColumns);
    }


    /// <summary>
    /// Called when FileColumnsButton requests file columns array settings
    /// </summary>
    /// <param name="sender">Event sender object.</param>
    /// <param name="e">Event parameters.</param>
    void OnFileColumnsNeeded(object sender, EventArgs e)
    {
      // Supplies the saved columns to the button when it asks for them, keeping it in step with
      // the preference.
      this.fileColumnsButton.selectedColumns = this.GetDocument().PrefsShownGridColumns;
    }
    #endregion

    /// <summary>
    /// Expands the files list to fill the entire window, or restores it to its normal size.
    /// </summary>
    /// <param name="sender">Event sender object.</param>
    /// <param name="e">Event parameters.</param>
    void OnClampFilesListExpansion(object sender, EventArgs e)
    {
      // Expanding hides the input panel, the splitter and the bottom row so the results fill the
      // window; collapsing shows them again. The flag flips after either branch.
      if(!this.mIsResultsGridExpanded)
      {
        this.inputPanel.Hide();
        this.splitter.Hide();
        this.panelBottom.Hide();
        this.btnExpand.Text = UiText.BtnTextCollapseFilesList();
        this.toolTip.SetToolTip(this.btnExpand, UiText.BtnToolTipCollapseFilesList());
      }
      else
      {
        this.inputPanel.Show();
        this.splitter.Show();
        this.panelBottom.Show();
        this.btnExpand.Text = UiText.BtnTextExpandFilesList();
        this.toolTip.SetToolTip(this.btnExpand, UiText.BtnToolTipExpandFilesList());
      }
      this.mIsResultsGridExpanded = !this.mIsResultsGridExpanded;

      // The name column is resized after the layout change so it fits the new grid width.
      this.snapDupResultsGridView.AutoSizeNameColumn();
    }


    /// <summary>
    /// Dispose or clean up garbage.
    /// </summary>
    /// <param name="disposing"></param>
    protected override void Dispose(bool disposing)
    {
      // Managed components, including the tool tip, are disposed only when disposing is true.
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer Generated Code
    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      DataGridViewCellStyle headerCellStyle = new DataGridViewCellStyle();
      DataGridViewCellStyle defaultCellStyle = new DataGridViewCellStyle();
      System.ComponentModel.ComponentResourceManager rsrcMan = new System.ComponentModel.ComponentResourceManager(typeof(SnapDupView));
      this.snapDupInputControl = new DriveSnap.SnapDupInputControl();
      this.btnStart = new System.Windows.Forms.Button();
      this.snapDupResultsGridView = new DriveSnap.SnapDupResultsGridView();
      this.chkShowHistory = new System.Windows.Forms.CheckBox();
      this.btnCollapseAll = new System.Windows.Forms.Button();
      this.toolTip = new System.Windows.Forms.ToolTip(this.components);
      this.btnExpandAll = new System.Windows.Forms.Button();
      this.btnOptions = new System.Windows.Forms.Button();
      this.chkReqATime = new System.Windows.Forms.CheckBox();
      this.chkReqCTime = new System.Windows.Forms.CheckBox();
      this.chkReqMTime = new System.Windows.Forms.CheckBox();
      this.chkReqAttr = new System.Windows.Forms.CheckBox();
      this.chkReqSize = new System.Windows.Forms.CheckBox();
      this.chkReqCRC = new System.Windows.Forms.CheckBox();
      this.labelOf = new System.Windows.Forms.Label();
      this.labelBy = new System.Windows.Forms.Label();
      this.statusTextBox = new System.Windows.Forms.TextBox();
      this.btnClear = new System.Windows.Forms.Button();
      this.btnSaveAsCsv = new System.Windows.Forms.Button();
      this.chkShowFileNameSearch = new System.Windows.Forms.CheckBox();
      this.btnLocate = new System.Windows.Forms.Button();
      this.tfInfo = new System.Windows.Forms.Label();
      this.groupBoxReq = new System.Windows.Forms.GroupBox();
      this.lblReq = new System.Windows.Forms.Label();
      this.panelRow2 = new System.Windows.Forms.Panel();
      this.btnExpand = new System.Windows.Forms.Button();
      this.fileColumnsButton = new DriveSnap.FileColumnsButton();
      this.colorLegendControl = new DriveSnap.ColorLegendControl();
      this.panelSearch = new System.Windows.Forms.Panel();
      this.fileNameSearchControl = new DriveSnap.FileNameSearchControl();
      this.panelResultsHeader = new System.Windows.Forms.Panel();
      this.panelBottom = new System.Windows.Forms.Panel();
      this.inputPanel = new System.Windows.Forms.Panel();
      this.splitter = new System.Windows.Forms.Splitter();
      this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
      ((System.ComponentModel.ISupportInitialize)(this.snapDupResultsGridView)).BeginInit();
      this.groupBoxReq.SuspendLayout();
      this.panelRow2.SuspendLayout();
      this.panelSearch.SuspendLayout();
      this.panelResultsHeader.SuspendLayout();
      this.panelBottom.SuspendLayout();
      this.inputPanel.SuspendLayout();
      this.SuspendLayout();

      this.snapDupInputControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
          | System.Windows.Forms.AnchorStyles.Left)
          | System.Windows.Forms.AnchorStyles.Right)));
      this.snapDupInputControl.Location = new System.Drawing.Point(3, 56);
      this.snapDupInputControl.Name = UiText.NameSnapDupInputControl();
      this.snapDupInputControl.Size = new System.Drawing.Size(795, 188);
      this.snapDupInputControl.TabIndex = 2;

      this.btnStart.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.btnStart.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.btnStart.Location = new System.Drawing.Point(659, 4);
      this.btnStart.Name = UiText.NameBtnStart();
      this.btnStart.Size = new System.Drawing.Size(90, 23);
      this.btnStart.TabIndex = 1;
      this.btnStart.Text = UiText.BtnTextStart();
      this.btnStart.UseVisualStyleBackColor = true;
      this.btnStart.Click += new System.EventHandler(this.OnCompareClicked);

      this.snapDupResultsGridView.AllowUserToAddRows = false;
      this.snapDupResultsGridView.AllowUserToDeleteRows = false;
      this.snapDupResultsGridView.AllowUserToResizeRows = false;
      this.snapDupResultsGridView.BackgroundColor = System.Drawing.SystemColors.Control;
      this.snapDupResultsGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
      headerCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
      headerCellStyle.BackColor = System.Drawing.SystemColors.Control;
      headerCellStyle.Font = new System.Drawing.Font(UiText.DefaultFontName(), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      headerCellStyle.ForeColor = System.Drawing.SystemColors.WindowText;
      headerCellStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
      headerCellStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
      headerCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
      this.snapDupResultsGridView.ColumnHeadersDefaultCellStyle = headerCellStyle;
      this.snapDupResultsGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      defaultCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
      defaultCellStyle.BackColor = System.Drawing.SystemColors.Control;
      defaultCellStyle.Font = new System.Drawing.Font(UiText.DefaultFontName(), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      defaultCellStyle.ForeColor = System.Drawing.SystemColors.ControlText;
      defaultCellStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
      defaultCellStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
      defaultCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
      this.snapDupResultsGridView.DefaultCellStyle = defaultCellStyle;
      this.snapDupResultsGridView.Dock = System.Windows.Forms.DockStyle.Fill;
      this.snapDupResultsGridView.Location = new System.Drawing.Point(0, 24);
      this.snapDupResultsGridView.MultiSelect = false;
      this.snapDupResultsGridView.Name = UiText.NameSnapDupResultsGridView();
      this.snapDupResultsGridView.RowHeadersVisible = false;
      this.snapDupResultsGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
      this.snapDupResultsGridView.Size = new System.Drawing.Size(801, 196);
      this.snapDupResultsGridView.StandardTab = true;
      this.snapDupResultsGridView.TabIndex = 1;

      this.chkShowHistory.AutoSize = true;
      this.chkShowHistory.Checked = true;
      this.chkShowHistory.CheckState = System.Windows.Forms.CheckState.Checked;
      this.chkShowHistory.Location = new System.Drawing.Point(3, 6);
      this.chkShowHistory.Name = UiText.NameChkShowHistory();
      this.chkShowHistory.Size = new System.Drawing.Size(134, 17);
      this.chkShowHistory.TabIndex = 0;
      this.chkShowHistory.Text = UiText.DupShowHistoryCheckbox();
      this.toolTip.SetToolTip(this.chkShowHistory, UiText.DupShowHistoryTooltip());
      this.chkShowHistory.UseVisualStyleBackColor = true;
      this.chkShowHistory.CheckedChanged += new System.EventHandler(this.OnShowHistoryChecked);

      this.btnCollapseAll.AutoSize = true;
      this.btnCollapseAll.Location = new System.Drawing.Point(143, 3);
      this.btnCollapseAll.Name = UiText.NameBtnCollapseAll();
      this.btnCollapseAll.Size = new System.Drawing.Size(39, 23);
      this.btnCollapseAll.TabIndex = 1;
      this.btnCollapseAll.Text = UiText.BtnTextCollapseAll();
      this.toolTip.SetToolTip(this.btnCollapseAll, UiText.BtnToolTipCollapseAll());
      this.btnCollapseAll.UseVisualStyleBackColor = true;
      this.btnCollapseAll.Click += new System.EventHandler(this.OnCollapseResults);

      this.btnExpandAll.AutoSize = true;
      this.btnExpandAll.Location = new System.Drawing.Point(188, 3);
      this.btnExpandAll.Name = UiText.NameBtnExpandAll();
      this.btnExpandAll.Size = new System.Drawing.Size(39, 23);
      this.btnExpandAll.TabIndex = 2;
      this.btnExpandAll.Text = UiText.BtnTextExpandAll();
      this.toolTip.SetToolTip(this.btnExpandAll, UiText.BtnToolTipExpandAll());
      this.btnExpandAll.UseVisualStyleBackColor = true;
      this.btnExpandAll.Click += new System.EventHandler(this.OnExpandResults);

      this.btnOptions.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.btnOptions.AutoSize = true;
      this.btnOptions.Location = new System.Drawing.Point(715, 8);
      this.btnOptions.Name = UiText.NameBtnOptions();
      this.btnOptions.Size = new System.Drawing.Size(82, 23);
      this.btnOptions.TabIndex = 1;
      this.btnOptions.Text = UiText.BtnTextOptions();
      this.toolTip.SetToolTip(this.btnOptions, UiText.BtnToolTipOptions());
      this.btnOptions.UseVisualStyleBackColor = true;
      this.btnOptions.Click += new System.EventHandler(this.OnOptionsClicked);

      this.chkReqATime.AutoSize = true;
      this.chkReqATime.Location = new System.Drawing.Point(264, 11);
      this.chkReqATime.Name = UiText.NameChkReqATime();
      this.chkReqATime.Size = new System.Drawing.Size(105, 17);
      this.chkReqATime.TabIndex = 5;
      this.chkReqATime.Text = UiText.pDupATime();
      this.toolTip.SetToolTip(this.chkReqATime, UiText.pDupATimeTooltip());
      this.chkReqATime.UseVisualStyleBackColor = true;

      this.chkReqCTime.AutoSize = true;
      this.chkReqCTime.Location = new System.Drawing.Point(375, 11);
      this.chkReqCTime.Name = UiText.NameChkReqCTime();
      this.chkReqCTime.Size = new System.Drawing.Size(87, 17);
      this.chkReqCTime.TabIndex = 6;
      this.chkReqCTime.Text = UiText.pDupCTime();
      this.toolTip.SetToolTip(this.chkReqCTime, UiText.pDupCTimeTooltip());
      this.chkReqCTime.UseVisualStyleBackColor = true;

      this.chkReqMTime.AutoSize = true;
      this.chkReqMTime.Location = new System.Drawing.Point(468, 11);
      this.chkReqMTime.Name = UiText.NameChkReqMTime();
      this.chkReqMTime.Size = new System.Drawing.Size(93, 17);
      this.chkReqMTime.TabIndex = 7;
      this.chkReqMTime.Text = UiText.pDupMTime();
      this.toolTip.SetToolTip(this.chkReqMTime, UiText.pDupMTimeTooltip());
      this.chkReqMTime.UseVisualStyleBackColor = true;

      this.chkReqAttr.AutoSize = true;
      this.chkReqAttr.Location = new System.Drawing.Point(567, 11);
      this.chkReqAttr.Name = UiText.NameChkReqAttr();
      this.chkReqAttr.Size = new System.Drawing.Size(70, 17);
      this.chkReqAttr.TabIndex = 8;
      this.chkReqAttr.Text = UiText.pDupAttr();
      this.toolTip.SetToolTip(this.chkReqAttr, UiText.pDupAttrTooltip());
      this.chkReqAttr.UseVisualStyleBackColor = true;

      this.chkReqSize.AutoSize = true;
      this.chkReqSize.Checked = true;
      this.chkReqSize.CheckState = System.Windows.Forms.CheckState.Checked;
      this.chkReqSize.Enabled = false;
      this.chkReqSize.Location = new System.Drawing.Point(212, 12);
      this.chkReqSize.Name = UiText.NameChkReqSize();
      this.chkReqSize.Size = new System.Drawing.Size(15, 14);
      this.chkReqSize.TabIndex = 3;
      this.toolTip.SetToolTip(this.chkReqSize, UiText.pDupSizeTooltip());
      this.chkReqSize.UseVisualStyleBackColor = true;

      this.chkReqCRC.AutoSize = true;
      this.chkReqCRC.Checked = true;
      this.chkReqCRC.CheckState = System.Windows.Forms.CheckState.Checked;
      this.chkReqCRC.Enabled = false;
      this.chkReqCRC.Location = new System.Drawing.Point(150, 12);
      this.chkReqCRC.Name = UiText.NameChkReqCrc();
      this.chkReqCRC.Size = new System.Drawing.Size(15, 14);
      this.chkReqCRC.TabIndex = 1;
      this.toolTip.SetToolTip(this.chkReqCRC, UiText.pDupCrcTooltip());
      this.chkReqCRC.UseVisualStyleBackColor = true;

      this.labelOf.AutoSize = true;
      this.labelOf.Location = new System.Drawing.Point(167, 12);
      this.labelOf.Name = UiText.NameLabelOf();
      this.labelOf.Size = new System.Drawing.Size(35, 13);
      this.labelOf.TabIndex = 2;
      this.labelOf.Text = UiText.LabelCrc();
      this.toolTip.SetToolTip(this.labelOf, UiText.pDupCrcTooltip());

      this.labelBy.AutoSize = true;
      this.labelBy.Location = new System.Drawing.Point(228, 12);
      this.labelBy.Name = UiText.NameLabelBy();
      this.labelBy.Size = new System.Drawing.Size(27, 13);
      this.labelBy.TabIndex = 4;
      this.labelBy.Text = UiText.LabelSize();
      this.toolTip.SetToolTip(this.labelBy, UiText.pDupSizeTooltip());

      this.statusTextBox.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.statusTextBox.Location = new System.Drawing.Point(0, 283);
      this.statusTextBox.Multiline = true;
      this.statusTextBox.Name = UiText.NameStatusTextBox();
      this.statusTextBox.ReadOnly = true;
      this.statusTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
      this.statusTextBox.Size = new System.Drawing.Size(801, 32);
      this.statusTextBox.TabIndex = 1;
      this.toolTip.SetToolTip(this.statusTextBox, UiText.DupSummaryStatusBarTooltip());

      this.btnClear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.btnClear.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.btnClear.Location = new System.Drawing.Point(755, 4);
      this.btnClear.Name = UiText.NameBtnClear();
      this.btnClear.Size = new System.Drawing.Size(42, 23);
      this.btnClear.TabIndex = 2;
      this.btnClear.Text = UiText.BtnTextClear();
      this.toolTip.SetToolTip(this.btnClear, UiText.BtnToolTipClear());
      this.btnClear.UseVisualStyleBackColor = true;
      this.btnClear.Click += new System.EventHandler(this.OnClearClicked);

      this.btnSaveAsCsv.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.btnSaveAsCsv.AutoSize = true;
      this.btnSaveAsCsv.Location = new System.Drawing.Point(618, 3);
      this.btnSaveAsCsv.Name = UiText.NameBtnSaveAsCsv();
      this.btnSaveAsCsv.Size = new System.Drawing.Size(47, 23);
      this.btnSaveAsCsv.TabIndex = 6;
      this.btnSaveAsCsv.Text = UiText.BtnTextSaveCSV();
      this.toolTip.SetToolTip(this.btnSaveAsCsv, UiText.BtnToolTipSaveCSV());
      this.btnSaveAsCsv.UseVisualStyleBackColor = true;
      this.btnSaveAsCsv.Click += new System.EventHandler(this.OnSaveAsCsvClicked);

      this.chkShowFileNameSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.chkShowFileNameSearch.AutoSize = true;
      this.chkShowFileNameSearch.Location = new System.Drawing.Point(494, 7);
      this.chkShowFileNameSearch.Name = UiText.NameChkShowFileNameSearch();
      this.chkShowFileNameSearch.Size = new System.Drawing.Size(60, 17);
      this.chkShowFileNameSearch.TabIndex = 4;
      this.chkShowFileNameSearch.Text = UiText.BtnTextFilter();
      this.toolTip.SetToolTip(this.chkShowFileNameSearch, UiText.BtnToolTipFilter());
      this.chkShowFileNameSearch.UseVisualStyleBackColor = true;
      this.chkShowFileNameSearch.CheckedChanged += new System.EventHandler(this.OnFileNameSearchControlCheckChanged);

      this.btnLocate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.btnLocate.AutoSize = true;
      this.btnLocate.Location = new System.Drawing.Point(560, 3);
      this.btnLocate.Name = UiText.NameBtnLocate();
      this.btnLocate.Size = new System.Drawing.Size(52, 23);
      this.btnLocate.TabIndex = 5;
      this.btnLocate.Text = UiText.BtnTextLocate();
      this.toolTip.SetToolTip(this.btnLocate, UiText.BtnToolTipLocate());
      this.btnLocate.UseVisualStyleBackColor = true;
      this.btnLocate.Click += new System.EventHandler(this.OnLocateClicked);

      this.tfInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
          | System.Windows.Forms.AnchorStyles.Right)));
      this.tfInfo.BackColor = System.Drawing.SystemColors.Info;
      this.tfInfo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.tfInfo.Location = new System.Drawing.Point(3, 8);
      this.tfInfo.Name = UiText.NameTfInfo();
      this.tfInfo.Padding = new System.Windows.Forms.Padding(3, 0, 0, 0);
      this.tfInfo.Size = new System.Drawing.Size(706, 45);
      this.tfInfo.TabIndex = 0;
      this.tfInfo.Text = UiText.LabelSnapDupInfo();
      this.tfInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

      this.groupBoxReq.Controls.Add(this.labelBy);
      this.groupBoxReq.Controls.Add(this.labelOf);
      this.groupBoxReq.Controls.Add(this.chkReqSize);
      this.groupBoxReq.Controls.Add(this.chkReqCRC);
      this.groupBoxReq.Controls.Add(this.chkReqATime);
      this.groupBoxReq.Controls.Add(this.chkReqCTime);
      this.groupBoxReq.Controls.Add(this.chkReqMTime);
      this.groupBoxReq.Controls.Add(this.chkReqAttr);
      this.groupBoxReq.Controls.Add(this.lblReq);
      this.groupBoxReq.Location = new System.Drawing.Point(0, -3);
      this.groupBoxReq.Name = UiText.NameGroupBoxReq();
      this.groupBoxReq.Size = new System.Drawing.Size(643, 31);
      this.groupBoxReq.TabIndex = 0;
      this.groupBoxReq.TabStop = false;

      this.lblReq.AutoSize = true;
      this.lblReq.Location = new System.Drawing.Point(5, 12);
      this.lblReq.Name = UiText.NameLblReq();
      this.lblReq.Size = new System.Drawing.Size(141, 13);
      this.lblReq.TabIndex = 0;
      this.lblReq.Text = UiText.LabelRequire();

      this.panelRow2.Controls.Add(this.btnExpand);
      this.panelRow2.Controls.Add(this.fileColumnsButton);
      this.panelRow2.Controls.Add(this.colorLegendControl);
      this.panelRow2.Controls.Add(this.btnLocate);
      this.panelRow2.Controls.Add(this.panelSearch);
      this.panelRow2.Controls.Add(this.chkShowFileNameSearch);
      this.panelRow2.Controls.Add(this.btnSaveAsCsv);
      this.panelRow2.Controls.Add(this.chkShowHistory);
      this.panelRow2.Controls.Add(this.btnCollapseAll);
      this.panelRow2.Controls.Add(this.btnExpandAll);
      this.panelRow2.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panelRow2.Location = new System.Drawing.Point(0, 31);
      this.panelRow2.Name = UiText.NamePanelRow2();
      this.panelRow2.Size = new System.Drawing.Size(801, 252);
      this.panelRow2.TabIndex = 1;

      this.btnExpand.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.btnExpand.AutoSize = true;
      this.btnExpand.Location = new System.Drawing.Point(734, 3);
      this.btnExpand.Name = UiText.NameBtnExpand();
      this.btnExpand.Size = new System.Drawing.Size(63, 23);
      this.btnExpand.TabIndex = 8;
      this.btnExpand.Text = UiText.BtnTextExpandFilesList();
      this.btnExpand.UseVisualStyleBackColor = true;
      this.btnExpand.Click += new System.EventHandler(this.OnClampFilesListExpansion);

      this.fileColumnsButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.fileColumnsButton.Location = new System.Drawing.Point(670, 3);
      this.fileColumnsButton.Name = UiText.NameFileColumnsButton();
      this.fileColumnsButton.Size = new System.Drawing.Size(58, 23);
      this.fileColumnsButton.TabIndex = 7;
      this.fileColumnsButton.FileColumnsNeeded += new System.EventHandler<System.EventArgs>(this.OnFileColumnsNeeded);
      this.fileColumnsButton.FileColumnsChanged += new System.EventHandler<FileColumnsEventArgs>(this.OnFileColumnsChanged);

      this.colorLegendControl.LegendColor = System.Drawing.SystemColors.Control;
      this.colorLegendControl.LegendText = UiText.ColorLegendGroupText();
      this.colorLegendControl.Location = new System.Drawing.Point(233, 4);
      this.colorLegendControl.Name = UiText.NameColorLegendControl();
      this.colorLegendControl.Size = new System.Drawing.Size(53, 21);
      this.colorLegendControl.TabIndex = 3;
      this.colorLegendControl.TabStop = false;
      this.colorLegendControl.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      this.colorLegendControl.ChangeColorEvent += new System.EventHandler(this.OnColorLegendChanged);

      this.panelSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
          | System.Windows.Forms.AnchorStyles.Left)
          | System.Windows.Forms.AnchorStyles.Right)));
      this.panelSearch.Controls.Add(this.snapDupResultsGridView);
      this.panelSearch.Controls.Add(this.fileNameSearchControl);
      this.panelSearch.Location = new System.Drawing.Point(0, 29);
      this.panelSearch.Name = UiText.NamePanelSearch();
      this.panelSearch.Size = new System.Drawing.Size(801, 220);
      this.panelSearch.TabIndex = 9;

      this.fileNameSearchControl.Dock = System.Windows.Forms.DockStyle.Top;
      this.fileNameSearchControl.Location = new System.Drawing.Point(0, 0);
      this.fileNameSearchControl.MinimumSize = new System.Drawing.Size(500, 21);
      this.fileNameSearchControl.Name = UiText.NameFileNameSearchControl();
      this.fileNameSearchControl.Size = new System.Drawing.Size(801, 24);
      this.fileNameSearchControl.TabIndex = 0;
      this.fileNameSearchControl.Visible = false;

      this.panelResultsHeader.Controls.Add(this.panelRow2);
      this.panelResultsHeader.Controls.Add(this.panelBottom);
      this.panelResultsHeader.Controls.Add(this.statusTextBox);
      this.panelResultsHeader.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panelResultsHeader.Location = new System.Drawing.Point(0, 250);
      this.panelResultsHeader.Name = UiText.NamePanelResultsHeader();
      this.panelResultsHeader.Size = new System.Drawing.Size(801, 315);
      this.panelResultsHeader.TabIndex = 2;

      this.panelBottom.Controls.Add(this.btnStart);
      this.panelBottom.Controls.Add(this.groupBoxReq);
      this.panelBottom.Controls.Add(this.btnClear);
      this.panelBottom.Dock = System.Windows.Forms.DockStyle.Top;
      this.panelBottom.Location = new System.Drawing.Point(0, 0);
      this.panelBottom.Name = UiText.NamePanelBottom();
      this.panelBottom.Size = new System.Drawing.Size(801, 31);
      this.panelBottom.TabIndex = 0;

      this.inputPanel.Controls.Add(this.tfInfo);
      this.inputPanel.Controls.Add(this.snapDupInputControl);
      this.inputPanel.Controls.Add(this.btnOptions);
      this.inputPanel.Dock = System.Windows.Forms.DockStyle.Top;
      this.inputPanel.Location = new System.Drawing.Point(0, 0);
      this.inputPanel.Name = UiText.NamePanel1();
      this.inputPanel.Size = new System.Drawing.Size(801, 244);
      this.inputPanel.TabIndex = 0;

      this.splitter.BackColor = System.Drawing.SystemColors.ControlLight;
      this.splitter.Dock = System.Windows.Forms.DockStyle.Top;
      this.splitter.Location = new System.Drawing.Point(0, 244);
      this.splitter.MinExtra = 200;
      this.splitter.MinSize = 200;
      this.splitter.Name = UiText.NameSplitter();
      this.splitter.Size = new System.Drawing.Size(801, 6);
      this.splitter.TabIndex = 1;
      this.splitter.TabStop = false;

      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(801, 565);
      this.Controls.Add(this.panelResultsHeader);
      this.Controls.Add(this.splitter);
      this.Controls.Add(this.inputPanel);
      this.MinimumSize = new System.Drawing.Size(817, 550);
      this.Name = UiText.NameSnapDupView();
      this.Text = UiText.WindowNameDup();
      this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.OnFormClosed);
      this.Load += new System.EventHandler(this.OnLoad);
      ((System.ComponentModel.ISupportInitialize)(this.snapDupResultsGridView)).EndInit();
      this.groupBoxReq.ResumeLayout(false);
      this.groupBoxReq.PerformLayout();
      this.panelRow2.ResumeLayout(false);
      this.panelRow2.PerformLayout();
      this.panelSearch.ResumeLayout(false);
      this.panelResultsHeader.ResumeLayout(false);
      this.panelResultsHeader.PerformLayout();
      this.panelBottom.ResumeLayout(false);
      this.inputPanel.ResumeLayout(false);
      this.inputPanel.PerformLayout();
      this.ResumeLayout(false);
    }
    #endregion
  }
}
