/*
 * Compares two snapshots, or one folder inside each, and lists files as first-only, second-only,
 * moved, different or identical in a grid. Check boxes choose which of those states are shown and
 * counted. The view's choices live in a DiffViewSettings document: Load restores the controls from
 * it and attaches the grid, selector, search and color handlers, and FormClosed detaches them.
 * Compare validates the inputs, takes a reference on both snapshots, writes the choices back to
 * the settings and starts the comparison in the grid. The grid's rows, filter and completion
 * events then rebuild the summary. The status box shows the hovered cell's text, or the summary
 * when nothing is hovered.
 */
namespace DriveSnap
{
    using App.Archiving;
    using App.Filtering;
    using Core;
    using System;
    using System.Linq;
    using System.Windows.Forms;
    using SnapshotEventArgs = App.Archiving.SnapshotEventArgs;

    public class SnapDiffView : NumberedView
    {
        /// <summary>
        /// The two snapshots of the comparison last started, not the current selector choices. Each
        /// holds one reference count from CompareButton_Click until it is replaced or the form
        /// closes, and opened entries are located through them.
        /// </summary>
        private Snapshot firstSnapshot;
        private Snapshot secondSnapshot;
        /// <summary>
        /// Set by Cancel and cleared by each new Compare, so the completion handler can tell a
        /// cancelled run from a finished one.
        /// </summary>
        private bool comparisonCancelled;
        /// <summary>
        /// Holds only the four plain filter boxes. Moved-only and All are left out, because All
        /// summarizes these four and moved-only overrides them.
        /// </summary>
        private System.Collections.Generic.List<System.Windows.Forms.CheckBox> filterCheckBoxes;
        /// <summary>
        /// True only while UpdateAllCheckBoxState sets the All box, so
        /// AllCheckBox_CheckStateChanged does not push that derived state back to the four boxes.
        /// </summary>
        private bool updatingAllCheckBox;
        private System.ComponentModel.IContainer components;
        private SelectSnapshotControl firstSnapshotSelector;
        private SelectSnapshotControl secondSnapshotSelector;
        private Button driveInfoButton;
        private Button compareButton;
        private ToolTip toolTip;
        private Label infoLabel;
        private SnapFilesDiffGridView diffGridView;
        private CheckBox firstOnlyCheckBox;
        private CheckBox secondOnlyCheckBox;
        private CheckBox differentCheckBox;
        private CheckBox identicalCheckBox;
        private CheckBox allCheckBox;
        private Label showLabel;
        private Button copyFirstToSecondButton;
        private Panel mainPanel;
        private TextBox statusTextBox;
        private Label compareAlsoLabel;
        private CheckBox lastWriteTimeCheckBox;
        private CheckBox creationTimeCheckBox;
        private CheckBox lastAccessTimeCheckBox;
        private CueTextBox secondFolderTextBox;
        private CueTextBox firstFolderTextBox;
        private Label foldersLabel;
        private CheckBox attributesCheckBox;
        private Panel snapshotsPanel;
        private Splitter foldersSplitter;
        private Panel selectorsPanel;
        private Panel foldersPanel;
        private CheckBox compareFoldersCheckBox;
        private Button copySecondToFirstButton;
        private Panel gridPanel;
        private CheckBox searchCheckBox;
        private FileNameSearchControl searchControl;
        private GroupBox filterGroupBox;
        private GroupBox equalityGroupBox;
        private Button exportButton;
        private SaveFileDialog saveFileDialog;
        /// <summary>
        /// The last summary written; the status box falls back to it whenever no cell text is being
        /// shown.
        /// </summary>
        private string summaryText = string.Empty;
        private CheckBox movedOnlyCheckBox;
        private ColorLegendControl firstColorLegend;
        private ColorLegendControl secondColorLegend;
        private FileColumnsButton fileColumnsButton;
        private Button cancelButton;

        public SnapDiffView()
        {
            this.InitializeComponent();
            this.filterCheckBoxes = new System.Collections.Generic.List<System.Windows.Forms.CheckBox>()
            {
                this.firstOnlyCheckBox, this.secondOnlyCheckBox, this.differentCheckBox, this.identicalCheckBox
            };
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        internal DiffViewSettings GetDiffSettings()
        {
            // An as-cast, so it yields null instead of throwing when Document holds another type.
            return (base.Document as DiffViewSettings);
        }

        private void SnapDiffView_Load(object sender, EventArgs e)
        {
            // An existing Parameters object is kept. Otherwise the settings are parsed from the
            // saved view-state text, or defaults are used when that text is null or empty.
            this.Parameters = this.Parameters ?? (string.IsNullOrEmpty(this.viewState.Document) ? new DiffViewSettings() : new DiffViewSettings(this.viewState.Document));
            SetCueText(this.firstFolderTextBox);
            SetCueText(this.secondFolderTextBox);
            this.firstFolderTextBox.Text = this.GetDiffSettings().FirstFolder;
            this.secondFolderTextBox.Text = this.GetDiffSettings().SecondFolder;
            this.compareFoldersCheckBox.Checked = this.GetDiffSettings().CompareFolders;
            this.SetFoldersVisible(this.GetDiffSettings().CompareFolders);
            SetDiffFilter(this.GetDiffSettings().DiffFilter);
            SetFileEquality(this.GetDiffSettings().FileEquality);
            Snapshot first = CacheManager.FindSnapshotByTime(this.GetDiffSettings().FirstSnapshotTime);
            Snapshot second = CacheManager.FindSnapshotByTime(this.GetDiffSettings().SecondSnapshotTime);
            this.firstSnapshotSelector.SetSelectedSnapshot(first);
            UpdateAutoComplete(this.firstFolderTextBox, this.firstSnapshotSelector);
            // The selection handler is attached only after the initial snapshot and its folder
            // autocomplete have been applied directly; the second selector below follows the same
            // order.
            this.firstSnapshotSelector.AddSnapshotSelected(new EventHandler<SnapshotEventArgs>(this.FirstSnapshotSelector_SnapshotSelected));
            this.firstColorLegend.BindEntry(CacheManager.Settings.FirstColor, true, a.UiText.icc());
            this.secondSnapshotSelector.SetSelectedSnapshot(second);
            UpdateAutoComplete(this.secondFolderTextBox, this.secondSnapshotSelector);
            this.secondSnapshotSelector.AddSnapshotSelected(new EventHandler<SnapshotEventArgs>(this.SecondSnapshotSelector_SnapshotSelected));
            this.secondColorLegend.BindEntry(CacheManager.Settings.SecondColor, true, a.UiText.icd());
            // This listens to an app-wide event, so the same handler is removed in
            // SnapDiffView_FormClosed.
            AppEvents.AddColorsChangedListener(new EventHandler<EventArgs>(this.OnAppSettingsChanged));
            this.searchControl.Initialize();
            this.searchControl.SetSearchType(this.GetDiffSettings().FileNameSearchType);
            this.searchControl.SetMatchCase(this.GetDiffSettings().FileNameSearchMatchCase);
            this.searchControl.AddSearchRequested(new EventHandler<FileNameSearchControl.SearchRequestedEventArgs>(this.SearchControl_SearchRequested));
            this.searchCheckBox.Checked = this.GetDiffSettings().ShowFileNameSearch;
            // The grid is handed the settings object, the same one CompareButton_Click later
            // writes the filter, folders and equality flags into.
            this.diffGridView.SetSettings(this.GetDiffSettings());
            this.diffGridView.SetVisibleColumns(this.GetDiffSettings().ShownColumns);
            this.diffGridView.AddRowsChangedHandler(new EventHandler(this.DiffGridView_RowsChanged));
            this.diffGridView.AddFilterChangedHandler(new EventHandler(this.DiffGridView_FilterChanged));
            this.diffGridView.AddCellEventHandler(new EventHandler<BetterGridView.CellEventArgs>(this.DiffGridView_CellHover));
            this.diffGridView.AddEntryOpenedHandler(new EventHandler<EntryEventArgs>(this.DiffGridView_EntryOpened));
            this.diffGridView.AddComparisonCompletedHandler(new EventHandler<EventArgs>(this.DiffGridView_ComparisonCompleted));
            base.Visible = true;
            // Summary, view settings and buttons are refreshed last, once every control holds its
            // restored value.
            this.UpdateSummary();
            this.ApplyViewSettings();
            this.UpdateButtons();
        }

        private void OnAppSettingsChanged(object sender, EventArgs e)
        {
            this.firstColorLegend.RefreshColorState();
            this.secondColorLegend.RefreshColorState();
            this.diffGridView.Invalidate();
        }

        private void DiffGridView_ComparisonCompleted(object sender, EventArgs e)
        {
            // A cancelled run gets a fixed message instead of counts. The beep and the button
            // refresh happen either way, which re-enables Compare and disables Cancel.
            if (this.comparisonCancelled)
            {
                this.SetSummaryText(a.UiText.iad());
            }
            else
            {
                this.UpdateSummary();
            }
            CacheManager.PlaySuccessBeep(false);
            this.UpdateButtons();
        }

        private void DiffGridView_EntryOpened(object sender, EntryEventArgs e)
        {
            Snapshot snapshot = null;
            // Left-side entries belong to the first compared snapshot and right-side ones to the
            // second. An entry on neither side only gets a warning beep.
            if (e.Entry().IsLeftSide())
            {
                snapshot = this.firstSnapshot;
            }
            else if (e.Entry().IsRightSide())
            {
                snapshot = this.secondSnapshot;
            }
            if (snapshot != null)
            {
                SnapGroup group = snapshot.SnapGroup;
                // The file's path is the snapshot group's root joined with the entry's relative
                // path. A warning beep follows only when the location became available but the
                // shell could not show the file; an unavailable location ends silently.
                if (group.Location.WaitUntilAvailable(true, false) && !FileUtil.ShowInExplorer(System.IO.Path.Combine(group.FullPath(), e.Entry().GetTree().RelativePath())))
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

        internal void SetSummaryText(string text)
        {
            this.summaryText = text;
            // While a cell is hovered, the box keeps that cell's text. The stored summary appears
            // again when SetStatusText gets blank text.
            if (string.IsNullOrEmpty(this.diffGridView.GetHoveredCellText()))
            {
                this.statusTextBox.Text = this.summaryText;
            }
        }

        internal void SetStatusText(string text)
        {
            // Null, empty or whitespace text means nothing is hovered, so the summary comes back.
            this.statusTextBox.Text = (!string.IsNullOrWhiteSpace(text)) ? text : this.summaryText;
        }

        private SnapFileDiffFilter GetDiffFilter()
        {
            SnapFileDiffFilter snapFileDiffFilter = SnapFileDiffFilter.None;
            // Moved-only replaces the other boxes entirely: with it checked, the result is
            // FirstOnly, SecondOnly and MovedOnly whatever they show. Otherwise the bits are ORed.
            // For example, first-only and different checked give FirstOnly | Different, and no box
            // checked gives None, which keeps Compare disabled.
            if (this.movedOnlyCheckBox.Checked)
            {
                snapFileDiffFilter = (SnapFileDiffFilter.FirstOnly | SnapFileDiffFilter.SecondOnly | SnapFileDiffFilter.MovedOnly);
            }
            else
            {
                if (this.firstOnlyCheckBox.Checked)
                {
                    snapFileDiffFilter |= SnapFileDiffFilter.FirstOnly;
                }
                if (this.secondOnlyCheckBox.Checked)
                {
                    snapFileDiffFilter |= SnapFileDiffFilter.SecondOnly;
                }
                if (this.differentCheckBox.Checked)
                {
                    snapFileDiffFilter |= SnapFileDiffFilter.Different;
                }
                if (this.identicalCheckBox.Checked)
                {
                    snapFileDiffFilter |= SnapFileDiffFilter.Identical;
                }
            }
            return snapFileDiffFilter;
        }

        private void SetDiffFilter(SnapFileDiffFilter filter)
        {
            // Each assignment that changes a value raises that box's CheckedChanged handler, so
            // the All box, the enabled state of the filter boxes and the buttons follow. A
            // moved-only filter also checks the first-only and second-only boxes, since
            // GetDiffFilter sets those bits with it.
            this.movedOnlyCheckBox.Checked = ((filter & SnapFileDiffFilter.MovedOnly) != SnapFileDiffFilter.None);
            this.firstOnlyCheckBox.Checked = ((filter & SnapFileDiffFilter.FirstOnly) != SnapFileDiffFilter.None);
            this.secondOnlyCheckBox.Checked = ((filter & SnapFileDiffFilter.SecondOnly) != SnapFileDiffFilter.None);
            this.differentCheckBox.Checked = ((filter & SnapFileDiffFilter.Different) != SnapFileDiffFilter.None);
            this.identicalCheckBox.Checked = ((filter & SnapFileDiffFilter.Identical) != SnapFileDiffFilter.None);
        }

        private SnapFileEquality GetFileEquality()
        {
            SnapFileEquality snapFileEquality = SnapFileEquality.None;
            // These boxes have no change handler. Their flags are read only when Compare is
            // clicked and are stored in the settings there, so edits take effect with the next
            // comparison.
            if (this.lastWriteTimeCheckBox.Checked)
            {
                snapFileEquality |= SnapFileEquality.LastWriteTime;
            }
            if (this.creationTimeCheckBox.Checked)
            {
                snapFileEquality |= SnapFileEquality.CreationTime;
            }
            if (this.lastAccessTimeCheckBox.Checked)
            {
                snapFileEquality |= SnapFileEquality.LastAccessTime;
            }
            if (this.attributesCheckBox.Checked)
            {
                snapFileEquality |= SnapFileEquality.Attributes;
            }
            return snapFileEquality;
        }

        private void SetFileEquality(SnapFileEquality equality)
        {
            this.lastWriteTimeCheckBox.Checked = ((equality & SnapFileEquality.LastWriteTime) != SnapFileEquality.None);
            this.lastAccessTimeCheckBox.Checked = ((equality & SnapFileEquality.LastAccessTime) != SnapFileEquality.None);
            this.creationTimeCheckBox.Checked = ((equality & SnapFileEquality.CreationTime) != SnapFileEquality.None);
            this.attributesCheckBox.Checked = ((equality & SnapFileEquality.Attributes) != SnapFileEquality.None);
        }

        private void DiffGridView_FilterChanged(object sender, EventArgs e)
        {
            this.UpdateSummary();
        }

        private void DiffGridView_RowsChanged(object sender, EventArgs e)
        {
            this.UpdateSummary();
        }

        private void SearchControl_SearchRequested(object sender, FileNameSearchControl.SearchRequestedEventArgs e)
        {
            this.GetDiffSettings().FileNameSearchType = e.GetSearchType();
            this.GetDiffSettings().FileNameSearchMatchCase = e.IsMatchCase();
            this.diffGridView.ApplyNameSearch(e.GetSearchText(), e.IsMatchCase(), e.GetSearchType());
            this.UpdateSummary();
        }

        internal override void UpdateToolTipState()
        {
            this.searchControl.UpdateToolTips();
            // One setting switches both the form's tool tips and the grid's cell tool tips.
            this.toolTip.Active = (this.diffGridView.ShowCellToolTips = CacheManager.Settings.ShowToolTips);
            this.diffGridView.Invalidate();
            this.fileColumnsButton.RefreshToolTipState();
            this.firstColorLegend.RefreshColorState();
            this.secondColorLegend.RefreshColorState();
        }

        private void SetCueText(CueTextBox textBox)
        {
            textBox.CueText = a.UiText.hov();
        }

        private void UpdateAutoComplete(CueTextBox textBox, SelectSnapshotControl selector)
        {
            // Folder suggestions are offered only when this side has a snapshot and folder
            // comparison is on; the list is built from that snapshot's tree under a busy scope.
            // Otherwise autocomplete is switched off and its list dropped.
            if (selector.SelectedSnapshot != null && this.compareFoldersCheckBox.Checked)
            {
                textBox.AutoCompleteSource = AutoCompleteSource.CustomSource;
                textBox.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
                BusyScope busyScope = new BusyScope(base.FindForm());
                textBox.AutoCompleteCustomSource = selector.SelectedSnapshot.Tree().GetAutoCompleteList();
                busyScope.End();
            }
            else
            {
                textBox.AutoCompleteSource = AutoCompleteSource.None;
                textBox.AutoCompleteMode = AutoCompleteMode.None;
                textBox.AutoCompleteCustomSource = null;
            }
            this.SetCueText(textBox);
        }

        private void FirstSnapshotSelector_SnapshotSelected(object sender, SnapshotEventArgs e)
        {
            this.UpdateAutoComplete(this.firstFolderTextBox, this.firstSnapshotSelector);
            this.UpdateButtons();
        }

        private void SecondSnapshotSelector_SnapshotSelected(object sender, SnapshotEventArgs e)
        {
            this.UpdateAutoComplete(this.secondFolderTextBox, this.secondSnapshotSelector);
            this.UpdateButtons();
        }

        private void UpdateButtons()
        {
            // Compare is enabled only when no comparison is running, the filter is not None, and
            // two different snapshots are selected; the same snapshot on both sides keeps it
            // disabled. Cancel is enabled exactly while comparing, and the search controls are
            // locked for that time.
            bool isBusy = this.diffGridView.IsComparing();
            bool hasFilter = this.GetDiffFilter() != SnapFileDiffFilter.None;
            Snapshot first = this.firstSnapshotSelector.SelectedSnapshot;
            Snapshot second = this.secondSnapshotSelector.SelectedSnapshot;
            bool canCompare = first != null && second != null && first != second;
            FileUtil.SetButtonEnabled(this.compareButton, !isBusy && hasFilter && canCompare, System.Drawing.Color.LimeGreen);
            FileUtil.SetButtonEnabled(this.cancelButton, isBusy, System.Drawing.Color.Coral);
            this.searchControl.SetControlsEnabled(!isBusy);
        }

        internal override void ResetSelector()
        {
            this.firstSnapshotSelector.RestoreSnapshotSelection();
            this.secondSnapshotSelector.RestoreSnapshotSelection();
        }

        private void SnapDiffView_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The comparison is stopped first so no further grid events reach handlers that are
            // being removed. The removals use new delegates, which equal the attached ones because
            // they share target and method.
            this.diffGridView.StopAndClear();
            this.diffGridView.RemoveRowsChangedHandler(new EventHandler(this.DiffGridView_RowsChanged));
            this.diffGridView.RemoveFilterChangedHandler(new EventHandler(this.DiffGridView_FilterChanged));
            this.diffGridView.RemoveCellEventHandler(new EventHandler<BetterGridView.CellEventArgs>(this.DiffGridView_CellHover));
            this.diffGridView.RemoveEntryOpenedHandler(new EventHandler<EntryEventArgs>(this.DiffGridView_EntryOpened));
            this.diffGridView.RemoveComparisonCompletedHandler(new EventHandler<EventArgs>(this.DiffGridView_ComparisonCompleted));
            AppEvents.RemoveColorsChangedListener(new EventHandler<EventArgs>(this.OnAppSettingsChanged));
            this.firstSnapshotSelector.RemoveSnapshotSelected(new EventHandler<SnapshotEventArgs>(this.FirstSnapshotSelector_SnapshotSelected));
            this.secondSnapshotSelector.RemoveSnapshotSelected(new EventHandler<SnapshotEventArgs>(this.SecondSnapshotSelector_SnapshotSelected));
            this.searchControl.RemoveSearchRequested(new EventHandler<FileNameSearchControl.SearchRequestedEventArgs>(this.SearchControl_SearchRequested));
            // Releases the references taken in CompareButton_Click; both fields are null if no
            // comparison was ever started.
            this.firstSnapshot?.UpdateReferenceCount(false);
            this.secondSnapshot?.UpdateReferenceCount(false);
        }

        private void DiffGridView_CellHover(object sender, BetterGridView.CellEventArgs e)
        {
            this.SetStatusText(e.GetCellText());
        }

        private void CompareButton_Click(object sender, EventArgs e)
        {
            Snapshot first = this.firstSnapshotSelector.SelectedSnapshot;
            Snapshot second = this.secondSnapshotSelector.SelectedSnapshot;
            SnapFileDiffFilter filter = this.GetDiffFilter();
            string firstFolder = string.Empty;
            string secondFolder = string.Empty;
            if (this.compareFoldersCheckBox.Checked)
            {
                // Dots, backslashes and spaces are trimmed from both ends, so an entry like
                // .\Photos\ becomes Photos. With folder comparison off, both folders stay empty.
                firstFolder = this.firstFolderTextBox.Text.Trim(new char[]
                {
                    '.', '\\', ' '
                });
                secondFolder = this.secondFolderTextBox.Text.Trim(new char[]
                {
                    '.', '\\', ' '
                });
            }
            // The checks that keep Compare disabled are repeated here, each with its own error
            // message, before any state changes.
            if (first == null || second == null)
            {
                this.ReportError(a.UiText.ice());
            }
            else if (first == second)
            {
                this.ReportError(a.UiText.icf());
            }
            else if (filter == SnapFileDiffFilter.None)
            {
                this.ReportError(a.UiText.icg());
            }
            else
            {
                BusyScope busyScope = new BusyScope(base.FindForm());
                // The folder lookups run under a busy scope. A null node for either side is
                // reported as an error and nothing else changes.
                FileSystemNode firstNode = first.Tree().FindChild(firstFolder);
                FileSystemNode secondNode = second.Tree().FindChild(secondFolder);
                busyScope.End();
                if (firstNode == null)
                {
                    this.ReportError(a.UiText.ich());
                }
                else if (secondNode == null)
                {
                    this.ReportError(a.UiText.ici());
                }
                else
                {
                    Snapshot previousFirst = this.firstSnapshot;
                    Snapshot previousSecond = this.secondSnapshot;
                    // New references are taken before the old ones are released, with the grid
                    // cleared in between. A snapshot kept across runs therefore never drops to
                    // zero: comparing A with B and then A with C takes A from 1 to 2 and back to
                    // 1.
                    this.firstSnapshot = first;
                    this.secondSnapshot = second;
                    this.firstSnapshot.UpdateReferenceCount(true);
                    this.secondSnapshot.UpdateReferenceCount(true);
                    this.diffGridView.ClearResults();
                    previousFirst?.UpdateReferenceCount(false);
                    previousSecond?.UpdateReferenceCount(false);
                    this.diffGridView.ClearNameSearch();
                    this.searchControl.ResetSearch();
                    // Settings are written only after validation passes, so a failed attempt
                    // leaves the saved choices untouched.
                    this.GetDiffSettings().FirstSnapshotTime = this.firstSnapshot.Timestamp;
                    this.GetDiffSettings().SecondSnapshotTime = this.secondSnapshot.Timestamp;
                    this.GetDiffSettings().CompareFolders = this.compareFoldersCheckBox.Checked;
                    this.GetDiffSettings().FirstFolder = firstFolder;
                    this.GetDiffSettings().SecondFolder = secondFolder;
                    this.GetDiffSettings().DiffFilter = filter;
                    this.GetDiffSettings().FileEquality = this.GetFileEquality();
                    // Cleared before the start so the completion of this run is not read as
                    // cancelled.
                    this.comparisonCancelled = false;
                    this.diffGridView.StartComparison(firstNode, secondNode);
                    this.UpdateButtons();
                    this.SetSummaryText(a.UiText.icj());
                }
            }
        }

        private void CancelButton_Click(object sender, EventArgs e)
        {
            BusyScope busyScope = new BusyScope(base.FindForm());
            // The flag is set before the cancel call, so the completion handler reports the run as
            // cancelled whenever it runs.
            this.comparisonCancelled = true;
            this.diffGridView.CancelComparison();
            busyScope.End();
        }

        private void UpdateSummary()
        {
            int firstOnlyCount;
            int secondOnlyCount;
            int firstMovedCount;
            int secondMovedCount;
            int differentCount;
            int identicalCount;
            this.diffGridView.CountByState(out firstOnlyCount, out secondOnlyCount, out firstMovedCount, out secondMovedCount, out differentCount, out identicalCount);
            string text = string.Empty;
            SnapFileDiffFilter filter = this.GetDiffFilter();
            // A part is added, in fixed order, for each state in the current filter, with a
            // separator only between parts. Moved files count as first-only or second-only, and
            // the moved share is appended. For example, first-only 3, moved 2 and different 5
            // under FirstOnly | Different give the first-only text with 5, the moved text with 2,
            // the separator, then the different text with 5. A None filter gives an empty summary.
            if ((filter & SnapFileDiffFilter.FirstOnly) != SnapFileDiffFilter.None)
            {
                text += string.Format(a.UiText.ick(), firstOnlyCount + firstMovedCount);
                if (firstMovedCount > 0)
                {
                    text += string.Format(a.UiText.icl(), firstMovedCount);
                }
            }
            if ((filter & SnapFileDiffFilter.SecondOnly) != SnapFileDiffFilter.None)
            {
                if (!string.IsNullOrEmpty(text))
                {
                    text += a.UiText.eqf();
                }
                text += string.Format(a.UiText.icm(), secondOnlyCount + secondMovedCount);
                if (secondMovedCount > 0)
                {
                    text += string.Format(a.UiText.icl(), secondMovedCount);
                }
            }
            if ((filter & SnapFileDiffFilter.Different) != SnapFileDiffFilter.None)
            {
                if (!string.IsNullOrEmpty(text))
                {
                    text += a.UiText.eqf();
                }
                text += string.Format(a.UiText.icn(), differentCount);
            }
            if ((filter & SnapFileDiffFilter.Identical) != SnapFileDiffFilter.None)
            {
                if (!string.IsNullOrEmpty(text))
                {
                    text += a.UiText.eqf();
                }
                text += string.Format(a.UiText.ico(), identicalCount);
            }
            this.SetSummaryText(text);
        }

        private void FilterCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.UpdateAllCheckBoxState();
            this.UpdateButtons();
        }

        private void MovedOnlyCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            bool isMovedOnly = this.movedOnlyCheckBox.Checked;
            // The four filter boxes and All are disabled while moved-only is on, because
            // GetDiffFilter ignores them then.
            this.filterCheckBoxes.ForEach((CheckBox checkBox) => checkBox.Enabled = !isMovedOnly);
            this.allCheckBox.Enabled = !isMovedOnly;
        }

        private void UpdateAllCheckBoxState()
        {
            bool allChecked = this.filterCheckBoxes.All((CheckBox checkBox) => checkBox.Checked);
            bool noneChecked = this.filterCheckBoxes.All((CheckBox checkBox) => !checkBox.Checked);
            // All shows Checked when all four boxes are checked, Unchecked when none are, and
            // Indeterminate in between, for example with two of four checked.
            this.updatingAllCheckBox = true;
            this.allCheckBox.CheckState = ((!allChecked) ? ((!noneChecked) ? CheckState.Indeterminate : CheckState.Unchecked) : CheckState.Checked);
            this.updatingAllCheckBox = false;
        }

        private void AllCheckBox_CheckStateChanged(object sender, EventArgs e)
        {
            if (!this.updatingAllCheckBox)
            {
                // A click can cycle a three-state box to Indeterminate; that is turned into
                // Unchecked, so clicking acts as plain on and off. The assignment raises this
                // handler again, which clears the boxes; this outer call then clears them once
                // more to no effect.
                if (this.allCheckBox.CheckState == CheckState.Indeterminate)
                {
                    this.allCheckBox.CheckState = CheckState.Unchecked;
                }
                if (this.allCheckBox.CheckState == CheckState.Checked)
                {
                    // Each box changed here runs FilterCheckBox_CheckedChanged, which may briefly
                    // set All to Indeterminate under the guard. After the last box, All again
                    // matches this choice.
                    this.filterCheckBoxes.ForEach(delegate(CheckBox checkBox)
                    {
                        checkBox.Checked = true;
                    });
                }
                else if (this.allCheckBox.CheckState == CheckState.Unchecked)
                {
                    this.filterCheckBoxes.ForEach(delegate (CheckBox checkBox)
                    {
                        checkBox.Checked = false;
                    });
                }
                this.UpdateButtons();
            }
        }

        private void CopyFirstToSecondButton_Click(object sender, EventArgs e)
        {
            this.CopySnapshotSelection(this.firstSnapshotSelector, this.secondSnapshotSelector);
            // The selection is copied only if the source side has one, but the folder text is
            // copied whenever folder comparison is on.
            if (this.compareFoldersCheckBox.Checked)
            {
                this.secondFolderTextBox.Text = this.firstFolderTextBox.Text;
            }
        }

        private void CopySecondToFirstButton_Click(object sender, EventArgs e)
        {
            this.CopySnapshotSelection(this.secondSnapshotSelector, this.firstSnapshotSelector);
            if (this.compareFoldersCheckBox.Checked)
            {
                this.firstFolderTextBox.Text = this.secondFolderTextBox.Text;
            }
        }

        private void CopySnapshotSelection(SelectSnapshotControl source, SelectSnapshotControl target)
        {
            Snapshot snapshot = source.SelectedSnapshot;
            if (snapshot != null)
            {
                target.SetSelectedSnapshot(snapshot);
            }
        }

        private void DriveInfoButton_Click(object sender, EventArgs e)
        {
            Messages.DialogService.HideActiveView();
            // After hiding the active view, shows the storage view for the first selected
            // snapshot, or for the second when the first side is empty.
            Messages.DialogService.ShowView(new StorageNode(this.firstSnapshotSelector.SelectedSnapshot ?? this.secondSnapshotSelector.SelectedSnapshot));
        }

        private void CompareFoldersCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            bool compareFolders = this.compareFoldersCheckBox.Checked;
            // Suggestions are rebuilt only when the option is turned on; turning it off just hides
            // the folder panel and splitter.
            if (compareFolders)
            {
                this.UpdateAutoComplete(this.firstFolderTextBox, this.firstSnapshotSelector);
                this.UpdateAutoComplete(this.secondFolderTextBox, this.secondSnapshotSelector);
            }
            this.SetFoldersVisible(compareFolders);
        }

        private void SetFoldersVisible(bool visible)
        {
            this.foldersSplitter.Visible = (this.foldersPanel.Visible = visible);
        }

        private void SearchCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // The search bar's visibility is stored in the settings, and hiding it also resets the
            // search.
            this.searchControl.Visible = (this.GetDiffSettings().ShowFileNameSearch = this.searchCheckBox.Checked);
            if (!this.searchCheckBox.Checked)
            {
                this.searchControl.ResetSearch();
            }
        }

        private void ExportButton_Click(object sender, EventArgs e)
        {
            this.saveFileDialog.Title = a.UiText.icp();
            this.saveFileDialog.RestoreDirectory = true;
            this.saveFileDialog.Filter = a.UiText.gxb();
            this.saveFileDialog.FileName = a.UiText.icq();
            this.saveFileDialog.DefaultExt = a.UiText.gxd();
            this.saveFileDialog.ValidateNames = true;
            if (this.saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                string fileName = this.saveFileDialog.FileName.Trim();
                BusyScope busyScope = new BusyScope(base.FindForm());
                try
                {
                    // Overwrites the chosen file, writing the grid's rows as UTF-8 through a 64
                    // KiB buffer. Success puts the row count and the path in the summary. Any
                    // exception is reported with its message, and the busy scope ends in both
                    // cases.
                    using (System.IO.StreamWriter streamWriter = new System.IO.StreamWriter(fileName, false, System.Text.Encoding.UTF8, 65536))
                    {
                        this.diffGridView.ExportRows(streamWriter, null);
                        this.SetSummaryText(string.Concat(new string[]
                        {
                            TextFormatter.FormatCount(a.UiText.gwz(), this.diffGridView.RowCount),
                            a.UiText.gxe(),
                            fileName,
                            a.UiText.ezp()
                        }));
                        CacheManager.PlaySuccessBeep(false);
                    }
                }
                catch (Exception ex)
                {
                    this.ReportError(a.UiText.hss() + ex.Message + a.UiText.ezp());
                }
                System.GC.Collect();
                busyScope.End();
            }
        }

        private void RefreshAllDiffViews()
        {
            // A color change in one view's legend is applied to every open diff view, not only
            // this one.
            foreach (SnapDiffView view in PreferenceStore.GetInstances<SnapDiffView>())
            {
                view.ApplyViewSettings();
            }
        }

        private void FirstColorLegend_ChangeColor(object sender, EventArgs e)
        {
            this.RefreshAllDiffViews();
        }

        private void SecondColorLegend_ChangeColor(object sender, EventArgs e)
        {
            this.RefreshAllDiffViews();
        }

        private void FileColumnsButton_FileColumnsChanged(object sender, FileColumnsEventArgs e)
        {
            this.GetDiffSettings().ShownColumns = this.fileColumnsButton.selectedColumns;
            this.diffGridView.SetVisibleColumns(this.GetDiffSettings().ShownColumns);
        }

        private void FileColumnsButton_FileColumnsNeeded(object sender, EventArgs e)
        {
            // Gives the button the stored column choice when it asks.
            // FileColumnsButton_FileColumnsChanged writes the user's new choice back and applies
            // it to the grid.
            this.fileColumnsButton.selectedColumns = this.GetDiffSettings().ShownColumns;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls, sets their layout, text and tool tips, and wires the event
        /// handlers, with layout suspended until the end. All four filter boxes share
        /// FilterCheckBox_CheckedChanged, and the equality boxes get no handler. The folder panel
        /// and the name search start hidden, and Load and FormClosed are attached here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(SnapDiffView));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            this.driveInfoButton = new System.Windows.Forms.Button();
            this.compareButton = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.firstOnlyCheckBox = new System.Windows.Forms.CheckBox();
            this.secondOnlyCheckBox = new System.Windows.Forms.CheckBox();
            this.differentCheckBox = new System.Windows.Forms.CheckBox();
            this.identicalCheckBox = new System.Windows.Forms.CheckBox();
            this.allCheckBox = new System.Windows.Forms.CheckBox();
            this.copyFirstToSecondButton = new System.Windows.Forms.Button();
            this.statusTextBox = new System.Windows.Forms.TextBox();
            this.lastWriteTimeCheckBox = new System.Windows.Forms.CheckBox();
            this.creationTimeCheckBox = new System.Windows.Forms.CheckBox();
            this.lastAccessTimeCheckBox = new System.Windows.Forms.CheckBox();
            this.attributesCheckBox = new System.Windows.Forms.CheckBox();
            this.copySecondToFirstButton = new System.Windows.Forms.Button();
            this.searchCheckBox = new System.Windows.Forms.CheckBox();
            this.exportButton = new System.Windows.Forms.Button();
            this.movedOnlyCheckBox = new System.Windows.Forms.CheckBox();
            this.firstFolderTextBox = new DriveSnap.CueTextBox();
            this.secondFolderTextBox = new DriveSnap.CueTextBox();
            this.compareFoldersCheckBox = new System.Windows.Forms.CheckBox();
            this.cancelButton = new System.Windows.Forms.Button();
            this.infoLabel = new System.Windows.Forms.Label();
            this.showLabel = new System.Windows.Forms.Label();
            this.mainPanel = new System.Windows.Forms.Panel();
            this.fileColumnsButton = new DriveSnap.FileColumnsButton();
            this.equalityGroupBox = new System.Windows.Forms.GroupBox();
            this.compareAlsoLabel = new System.Windows.Forms.Label();
            this.filterGroupBox = new System.Windows.Forms.GroupBox();
            this.gridPanel = new System.Windows.Forms.Panel();
            this.diffGridView = new DriveSnap.SnapFilesDiffGridView();
            this.searchControl = new DriveSnap.FileNameSearchControl();
            this.snapshotsPanel = new System.Windows.Forms.Panel();
            this.selectorsPanel = new System.Windows.Forms.Panel();
            this.secondColorLegend = new DriveSnap.ColorLegendControl();
            this.firstColorLegend = new DriveSnap.ColorLegendControl();
            this.firstSnapshotSelector = new DriveSnap.SelectSnapshotControl();
            this.secondSnapshotSelector = new DriveSnap.SelectSnapshotControl();
            this.foldersSplitter = new System.Windows.Forms.Splitter();
            this.foldersPanel = new System.Windows.Forms.Panel();
            this.foldersLabel = new System.Windows.Forms.Label();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.mainPanel.SuspendLayout();
            this.equalityGroupBox.SuspendLayout();
            this.filterGroupBox.SuspendLayout();
            this.gridPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.diffGridView)).BeginInit();
            this.snapshotsPanel.SuspendLayout();
            this.selectorsPanel.SuspendLayout();
            this.foldersPanel.SuspendLayout();
            base.SuspendLayout();
            this.driveInfoButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.driveInfoButton.AutoSize = true;
            this.driveInfoButton.Location = new System.Drawing.Point(659, 4);
            this.driveInfoButton.Name = a.UiText.hnv();
            this.driveInfoButton.Size = new System.Drawing.Size(82, 23);
            this.driveInfoButton.TabIndex = 1;
            this.driveInfoButton.Text = a.UiText.hnw();
            this.toolTip.SetToolTip(this.driveInfoButton, a.UiText.iaw());
            this.driveInfoButton.UseVisualStyleBackColor = true;
            this.driveInfoButton.Click += new System.EventHandler(this.DriveInfoButton_Click);
            this.compareButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.compareButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.compareButton.Location = new System.Drawing.Point(633, 111);
            this.compareButton.Name = a.UiText.icr();
            this.compareButton.Size = new System.Drawing.Size(60, 23);
            this.compareButton.TabIndex = 8;
            this.compareButton.Text = a.UiText.ics();
            this.toolTip.SetToolTip(this.compareButton, a.UiText.ict());
            this.compareButton.UseVisualStyleBackColor = true;
            this.compareButton.Click += new System.EventHandler(this.CompareButton_Click);
            this.firstOnlyCheckBox.AutoSize = true;
            this.firstOnlyCheckBox.Location = new System.Drawing.Point(8, 10);
            this.firstOnlyCheckBox.Name = a.UiText.icu();
            this.firstOnlyCheckBox.Size = new System.Drawing.Size(67, 17);
            this.firstOnlyCheckBox.TabIndex = 0;
            this.firstOnlyCheckBox.Text = a.UiText.hjo();
            this.toolTip.SetToolTip(this.firstOnlyCheckBox, a.UiText.icv());
            this.firstOnlyCheckBox.UseVisualStyleBackColor = true;
            this.firstOnlyCheckBox.CheckedChanged += new System.EventHandler(this.FilterCheckBox_CheckedChanged);
            this.secondOnlyCheckBox.AutoSize = true;
            this.secondOnlyCheckBox.Location = new System.Drawing.Point(81, 10);
            this.secondOnlyCheckBox.Name = a.UiText.icw();
            this.secondOnlyCheckBox.Size = new System.Drawing.Size(85, 17);
            this.secondOnlyCheckBox.TabIndex = 1;
            this.secondOnlyCheckBox.Text = a.UiText.hjp();
            this.toolTip.SetToolTip(this.secondOnlyCheckBox, a.UiText.icx());
            this.secondOnlyCheckBox.UseVisualStyleBackColor = true;
            this.secondOnlyCheckBox.CheckedChanged += new System.EventHandler(this.FilterCheckBox_CheckedChanged);
            this.differentCheckBox.AutoSize = true;
            this.differentCheckBox.Location = new System.Drawing.Point(172, 10);
            this.differentCheckBox.Name = a.UiText.icy();
            this.differentCheckBox.Size = new System.Drawing.Size(66, 17);
            this.differentCheckBox.TabIndex = 2;
            this.differentCheckBox.Text = a.UiText.hjq();
            this.toolTip.SetToolTip(this.differentCheckBox, a.UiText.icz());
            this.differentCheckBox.UseVisualStyleBackColor = true;
            this.differentCheckBox.CheckedChanged += new System.EventHandler(this.FilterCheckBox_CheckedChanged);
            this.identicalCheckBox.AutoSize = true;
            this.identicalCheckBox.Location = new System.Drawing.Point(244, 10);
            this.identicalCheckBox.Name = a.UiText.ida();
            this.identicalCheckBox.Size = new System.Drawing.Size(66, 17);
            this.identicalCheckBox.TabIndex = 3;
            this.identicalCheckBox.Text = a.UiText.hjr();
            this.toolTip.SetToolTip(this.identicalCheckBox, a.UiText.idb());
            this.identicalCheckBox.UseVisualStyleBackColor = true;
            this.identicalCheckBox.CheckedChanged += new System.EventHandler(this.FilterCheckBox_CheckedChanged);
            this.allCheckBox.AutoSize = true;
            this.allCheckBox.Location = new System.Drawing.Point(316, 10);
            this.allCheckBox.Name = a.UiText.idc();
            this.allCheckBox.Size = new System.Drawing.Size(37, 17);
            this.allCheckBox.TabIndex = 4;
            this.allCheckBox.Text = a.UiText.idd();
            this.allCheckBox.ThreeState = true;
            this.toolTip.SetToolTip(this.allCheckBox, a.UiText.ide());
            this.allCheckBox.UseVisualStyleBackColor = true;
            this.allCheckBox.CheckStateChanged += new System.EventHandler(this.AllCheckBox_CheckStateChanged);
            this.copyFirstToSecondButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.copyFirstToSecondButton.BackgroundImage = new System.Drawing.Bitmap(16, 16);
            this.copyFirstToSecondButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.copyFirstToSecondButton.Location = new System.Drawing.Point(719, 51);
            this.copyFirstToSecondButton.Name = a.UiText.idg();
            this.copyFirstToSecondButton.Padding = new System.Windows.Forms.Padding(0, 0, 2, 2);
            this.copyFirstToSecondButton.Size = new System.Drawing.Size(22, 22);
            this.copyFirstToSecondButton.TabIndex = 3;
            this.toolTip.SetToolTip(this.copyFirstToSecondButton, a.UiText.idh());
            this.copyFirstToSecondButton.UseVisualStyleBackColor = true;
            this.copyFirstToSecondButton.Click += new System.EventHandler(this.CopyFirstToSecondButton_Click);
            this.statusTextBox.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.statusTextBox.Location = new System.Drawing.Point(0, 529);
            this.statusTextBox.Multiline = true;
            this.statusTextBox.Name = a.UiText.fqh();
            this.statusTextBox.ReadOnly = true;
            this.statusTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.statusTextBox.Size = new System.Drawing.Size(750, 32);
            this.statusTextBox.TabIndex = 1;
            this.toolTip.SetToolTip(this.statusTextBox, a.UiText.hzv());
            this.lastWriteTimeCheckBox.AutoSize = true;
            this.lastWriteTimeCheckBox.Location = new System.Drawing.Point(352, 11);
            this.lastWriteTimeCheckBox.Name = a.UiText.ibb();
            this.lastWriteTimeCheckBox.Size = new System.Drawing.Size(93, 17);
            this.lastWriteTimeCheckBox.TabIndex = 3;
            this.lastWriteTimeCheckBox.Text = a.UiText.fct();
            this.toolTip.SetToolTip(this.lastWriteTimeCheckBox, a.UiText.idi());
            this.lastWriteTimeCheckBox.UseVisualStyleBackColor = true;
            this.creationTimeCheckBox.AutoSize = true;
            this.creationTimeCheckBox.Location = new System.Drawing.Point(259, 11);
            this.creationTimeCheckBox.Name = a.UiText.iaz();
            this.creationTimeCheckBox.Size = new System.Drawing.Size(87, 17);
            this.creationTimeCheckBox.TabIndex = 2;
            this.creationTimeCheckBox.Text = a.UiText.fcu();
            this.toolTip.SetToolTip(this.creationTimeCheckBox, a.UiText.idj());
            this.creationTimeCheckBox.UseVisualStyleBackColor = true;
            this.lastAccessTimeCheckBox.AutoSize = true;
            this.lastAccessTimeCheckBox.Location = new System.Drawing.Point(148, 11);
            this.lastAccessTimeCheckBox.Name = a.UiText.iax();
            this.lastAccessTimeCheckBox.Size = new System.Drawing.Size(105, 17);
            this.lastAccessTimeCheckBox.TabIndex = 1;
            this.lastAccessTimeCheckBox.Text = a.UiText.fcv();
            this.toolTip.SetToolTip(this.lastAccessTimeCheckBox, a.UiText.idk());
            this.lastAccessTimeCheckBox.UseVisualStyleBackColor = true;
            this.attributesCheckBox.AutoSize = true;
            this.attributesCheckBox.Location = new System.Drawing.Point(451, 11);
            this.attributesCheckBox.Name = a.UiText.ibd();
            this.attributesCheckBox.Size = new System.Drawing.Size(70, 17);
            this.attributesCheckBox.TabIndex = 4;
            this.attributesCheckBox.Text = a.UiText.fcw();
            this.toolTip.SetToolTip(this.attributesCheckBox, a.UiText.idl());
            this.attributesCheckBox.UseVisualStyleBackColor = true;
            this.copySecondToFirstButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.copySecondToFirstButton.BackgroundImage = new System.Drawing.Bitmap(16, 16);
            this.copySecondToFirstButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.copySecondToFirstButton.Location = new System.Drawing.Point(719, 78);
            this.copySecondToFirstButton.Name = a.UiText.idn();
            this.copySecondToFirstButton.Padding = new System.Windows.Forms.Padding(0, 0, 2, 2);
            this.copySecondToFirstButton.Size = new System.Drawing.Size(22, 22);
            this.copySecondToFirstButton.TabIndex = 4;
            this.toolTip.SetToolTip(this.copySecondToFirstButton, a.UiText.ido());
            this.copySecondToFirstButton.UseVisualStyleBackColor = true;
            this.copySecondToFirstButton.Click += new System.EventHandler(this.CopySecondToFirstButton_Click);
            this.searchCheckBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.searchCheckBox.AutoSize = true;
            this.searchCheckBox.Location = new System.Drawing.Point(564, 144);
            this.searchCheckBox.Name = a.UiText.ibn();
            this.searchCheckBox.Size = new System.Drawing.Size(60, 17);
            this.searchCheckBox.TabIndex = 11;
            this.searchCheckBox.Text = a.UiText.gct();
            this.toolTip.SetToolTip(this.searchCheckBox, a.UiText.ibo());
            this.searchCheckBox.UseVisualStyleBackColor = true;
            this.searchCheckBox.CheckedChanged += new System.EventHandler(this.SearchCheckBox_CheckedChanged);
            this.exportButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.exportButton.AutoSize = true;
            this.exportButton.Location = new System.Drawing.Point(633, 140);
            this.exportButton.Name = a.UiText.gww();
            this.exportButton.Size = new System.Drawing.Size(47, 23);
            this.exportButton.TabIndex = 12;
            this.exportButton.Text = a.UiText.htc();
            this.toolTip.SetToolTip(this.exportButton, a.UiText.ibm());
            this.exportButton.UseVisualStyleBackColor = true;
            this.exportButton.Click += new System.EventHandler(this.ExportButton_Click);
            this.movedOnlyCheckBox.AutoSize = true;
            this.movedOnlyCheckBox.Location = new System.Drawing.Point(359, 10);
            this.movedOnlyCheckBox.Name = a.UiText.idp();
            this.movedOnlyCheckBox.Size = new System.Drawing.Size(81, 17);
            this.movedOnlyCheckBox.TabIndex = 5;
            this.movedOnlyCheckBox.Text = a.UiText.idq();
            this.toolTip.SetToolTip(this.movedOnlyCheckBox, a.UiText.idr());
            this.movedOnlyCheckBox.UseVisualStyleBackColor = true;
            this.movedOnlyCheckBox.CheckedChanged += new System.EventHandler(this.MovedOnlyCheckBox_CheckedChanged);
            this.firstFolderTextBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.firstFolderTextBox.CueText = null;
            this.firstFolderTextBox.Location = new System.Drawing.Point(3, 18);
            this.firstFolderTextBox.Name = a.UiText.ids();
            this.firstFolderTextBox.Size = new System.Drawing.Size(218, 20);
            this.firstFolderTextBox.TabIndex = 1;
            this.toolTip.SetToolTip(this.firstFolderTextBox, a.UiText.idt());
            this.secondFolderTextBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.secondFolderTextBox.CueText = null;
            this.secondFolderTextBox.Location = new System.Drawing.Point(3, 45);
            this.secondFolderTextBox.Name = a.UiText.idu();
            this.secondFolderTextBox.Size = new System.Drawing.Size(218, 20);
            this.secondFolderTextBox.TabIndex = 2;
            this.toolTip.SetToolTip(this.secondFolderTextBox, a.UiText.idv());
            this.compareFoldersCheckBox.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.compareFoldersCheckBox.AutoSize = true;
            this.compareFoldersCheckBox.Location = new System.Drawing.Point(513, 115);
            this.compareFoldersCheckBox.Name = a.UiText.idw();
            this.compareFoldersCheckBox.Size = new System.Drawing.Size(119, 17);
            this.compareFoldersCheckBox.TabIndex = 7;
            this.compareFoldersCheckBox.Text = a.UiText.idx();
            this.toolTip.SetToolTip(this.compareFoldersCheckBox, a.UiText.idy());
            this.compareFoldersCheckBox.UseVisualStyleBackColor = true;
            this.compareFoldersCheckBox.CheckedChanged += new System.EventHandler(this.CompareFoldersCheckBox_CheckedChanged);
            this.cancelButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cancelButton.Location = new System.Drawing.Point(699, 111);
            this.cancelButton.Name = a.UiText.fbt();
            this.cancelButton.Size = new System.Drawing.Size(42, 23);
            this.cancelButton.TabIndex = 9;
            this.cancelButton.Text = a.UiText.fbu();
            this.toolTip.SetToolTip(this.cancelButton, a.UiText.gga());
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.CancelButton_Click);
            this.infoLabel.BackColor = System.Drawing.SystemColors.Info;
            this.infoLabel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.infoLabel.Location = new System.Drawing.Point(3, 4);
            this.infoLabel.Name = a.UiText.fba();
            this.infoLabel.Padding = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.infoLabel.Size = new System.Drawing.Size(555, 23);
            this.infoLabel.TabIndex = 0;
            this.infoLabel.Text = a.UiText.idz();
            this.infoLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.showLabel.AutoSize = true;
            this.showLabel.Location = new System.Drawing.Point(8, 116);
            this.showLabel.Name = a.UiText.iea();
            this.showLabel.Size = new System.Drawing.Size(58, 13);
            this.showLabel.TabIndex = 5;
            this.showLabel.Text = a.UiText.ieb();
            this.mainPanel.Controls.Add(this.cancelButton);
            this.mainPanel.Controls.Add(this.fileColumnsButton);
            this.mainPanel.Controls.Add(this.exportButton);
            this.mainPanel.Controls.Add(this.equalityGroupBox);
            this.mainPanel.Controls.Add(this.filterGroupBox);
            this.mainPanel.Controls.Add(this.gridPanel);
            this.mainPanel.Controls.Add(this.searchCheckBox);
            this.mainPanel.Controls.Add(this.copySecondToFirstButton);
            this.mainPanel.Controls.Add(this.compareFoldersCheckBox);
            this.mainPanel.Controls.Add(this.snapshotsPanel);
            this.mainPanel.Controls.Add(this.compareButton);
            this.mainPanel.Controls.Add(this.copyFirstToSecondButton);
            this.mainPanel.Controls.Add(this.showLabel);
            this.mainPanel.Controls.Add(this.driveInfoButton);
            this.mainPanel.Controls.Add(this.infoLabel);
            this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainPanel.Location = new System.Drawing.Point(0, 0);
            this.mainPanel.Name = a.UiText.iec();
            this.mainPanel.Size = new System.Drawing.Size(750, 529);
            this.mainPanel.TabIndex = 0;
            this.fileColumnsButton.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.fileColumnsButton.Location = new System.Drawing.Point(684, 140);
            this.fileColumnsButton.Name = a.UiText.gxr();
            this.fileColumnsButton.Size = new System.Drawing.Size(58, 23);
            this.fileColumnsButton.TabIndex = 13;
            this.fileColumnsButton.FileColumnsNeeded += new System.EventHandler<System.EventArgs>(this.FileColumnsButton_FileColumnsNeeded);
            this.fileColumnsButton.FileColumnsChanged += new System.EventHandler<DriveSnap.FileColumnsEventArgs>(this.FileColumnsButton_FileColumnsChanged);
            this.equalityGroupBox.Controls.Add(this.lastAccessTimeCheckBox);
            this.equalityGroupBox.Controls.Add(this.creationTimeCheckBox);
            this.equalityGroupBox.Controls.Add(this.lastWriteTimeCheckBox);
            this.equalityGroupBox.Controls.Add(this.attributesCheckBox);
            this.equalityGroupBox.Controls.Add(this.compareAlsoLabel);
            this.equalityGroupBox.Location = new System.Drawing.Point(4, 135);
            this.equalityGroupBox.Name = a.UiText.ibq();
            this.equalityGroupBox.Size = new System.Drawing.Size(530, 31);
            this.equalityGroupBox.TabIndex = 10;
            this.equalityGroupBox.TabStop = false;
            this.compareAlsoLabel.AutoSize = true;
            this.compareAlsoLabel.Location = new System.Drawing.Point(6, 12);
            this.compareAlsoLabel.Name = a.UiText.ied();
            this.compareAlsoLabel.Size = new System.Drawing.Size(136, 13);
            this.compareAlsoLabel.TabIndex = 0;
            this.compareAlsoLabel.Text = a.UiText.iee();
            this.filterGroupBox.Controls.Add(this.movedOnlyCheckBox);
            this.filterGroupBox.Controls.Add(this.secondOnlyCheckBox);
            this.filterGroupBox.Controls.Add(this.firstOnlyCheckBox);
            this.filterGroupBox.Controls.Add(this.differentCheckBox);
            this.filterGroupBox.Controls.Add(this.identicalCheckBox);
            this.filterGroupBox.Controls.Add(this.allCheckBox);
            this.filterGroupBox.Location = new System.Drawing.Point(65, 105);
            this.filterGroupBox.Name = a.UiText.ief();
            this.filterGroupBox.Size = new System.Drawing.Size(442, 30);
            this.filterGroupBox.TabIndex = 6;
            this.filterGroupBox.TabStop = false;
            this.gridPanel.Anchor = (System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
            this.gridPanel.Controls.Add(this.diffGridView);
            this.gridPanel.Controls.Add(this.searchControl);
            this.gridPanel.Location = new System.Drawing.Point(0, 167);
            this.gridPanel.Name = a.UiText.ieg();
            this.gridPanel.Size = new System.Drawing.Size(750, 362);
            this.gridPanel.TabIndex = 14;
            this.diffGridView.AllowUserToAddRows = false;
            this.diffGridView.AllowUserToDeleteRows = false;
            this.diffGridView.AllowUserToResizeRows = false;
            this.diffGridView.BackgroundColor = System.Drawing.SystemColors.Control;
            this.diffGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.diffGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle.Font = new System.Drawing.Font(a.UiText.fbf(), 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            dataGridViewCellStyle.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.diffGridView.DefaultCellStyle = dataGridViewCellStyle;
            this.diffGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.diffGridView.Location = new System.Drawing.Point(0, 24);
            this.diffGridView.MultiSelect = false;
            this.diffGridView.Name = a.UiText.ieh();
            this.diffGridView.RowHeadersVisible = false;
            this.diffGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.diffGridView.Size = new System.Drawing.Size(750, 338);
            this.diffGridView.StandardTab = true;
            this.diffGridView.TabIndex = 1;
            this.searchControl.Dock = System.Windows.Forms.DockStyle.Top;
            this.searchControl.Location = new System.Drawing.Point(0, 0);
            this.searchControl.MinimumSize = new System.Drawing.Size(500, 21);
            this.searchControl.Name = a.UiText.ibv();
            this.searchControl.Size = new System.Drawing.Size(750, 24);
            this.searchControl.TabIndex = 0;
            this.searchControl.Visible = false;
            this.snapshotsPanel.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.snapshotsPanel.Controls.Add(this.selectorsPanel);
            this.snapshotsPanel.Controls.Add(this.foldersSplitter);
            this.snapshotsPanel.Controls.Add(this.foldersPanel);
            this.snapshotsPanel.Location = new System.Drawing.Point(3, 34);
            this.snapshotsPanel.Name = a.UiText.iei();
            this.snapshotsPanel.Size = new System.Drawing.Size(709, 75);
            this.snapshotsPanel.TabIndex = 2;
            this.selectorsPanel.Controls.Add(this.secondColorLegend);
            this.selectorsPanel.Controls.Add(this.firstColorLegend);
            this.selectorsPanel.Controls.Add(this.firstSnapshotSelector);
            this.selectorsPanel.Controls.Add(this.secondSnapshotSelector);
            this.selectorsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.selectorsPanel.Location = new System.Drawing.Point(0, 0);
            this.selectorsPanel.Name = a.UiText.iej();
            this.selectorsPanel.Size = new System.Drawing.Size(479, 75);
            this.selectorsPanel.TabIndex = 0;
            this.secondColorLegend.LegendColor = System.Drawing.SystemColors.Control;
            this.secondColorLegend.LegendText = a.UiText.iek();
            this.secondColorLegend.Location = new System.Drawing.Point(0, 45);
            this.secondColorLegend.Name = a.UiText.iel();
            this.secondColorLegend.Size = new System.Drawing.Size(50, 21);
            this.secondColorLegend.TabIndex = 2;
            this.secondColorLegend.TabStop = false;
            this.secondColorLegend.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.secondColorLegend.ChangeColorEvent += new System.EventHandler(this.SecondColorLegend_ChangeColor);
            this.firstColorLegend.LegendColor = System.Drawing.SystemColors.Control;
            this.firstColorLegend.LegendText = a.UiText.iem();
            this.firstColorLegend.Location = new System.Drawing.Point(0, 18);
            this.firstColorLegend.Name = a.UiText.ien();
            this.firstColorLegend.Size = new System.Drawing.Size(50, 21);
            this.firstColorLegend.TabIndex = 0;
            this.firstColorLegend.TabStop = false;
            this.firstColorLegend.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.firstColorLegend.ChangeColorEvent += new System.EventHandler(this.FirstColorLegend_ChangeColor);
            this.firstSnapshotSelector.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.firstSnapshotSelector.Location = new System.Drawing.Point(50, 3);
            this.firstSnapshotSelector.Name = a.UiText.ieo();
            this.firstSnapshotSelector.Size = new System.Drawing.Size(432, 38);
            this.firstSnapshotSelector.TabIndex = 1;
            this.secondSnapshotSelector.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.secondSnapshotSelector.Location = new System.Drawing.Point(50, 42);
            this.secondSnapshotSelector.Name = a.UiText.iep();
            this.secondSnapshotSelector.Size = new System.Drawing.Size(432, 26);
            this.secondSnapshotSelector.TabIndex = 3;
            this.foldersSplitter.BackColor = System.Drawing.SystemColors.ControlLight;
            this.foldersSplitter.Dock = System.Windows.Forms.DockStyle.Right;
            this.foldersSplitter.Location = new System.Drawing.Point(479, 0);
            this.foldersSplitter.MinExtra = 350;
            this.foldersSplitter.MinSize = 100;
            this.foldersSplitter.Name = a.UiText.ieq();
            this.foldersSplitter.Size = new System.Drawing.Size(6, 75);
            this.foldersSplitter.TabIndex = 1;
            this.foldersSplitter.TabStop = false;
            this.foldersPanel.Controls.Add(this.foldersLabel);
            this.foldersPanel.Controls.Add(this.firstFolderTextBox);
            this.foldersPanel.Controls.Add(this.secondFolderTextBox);
            this.foldersPanel.Dock = System.Windows.Forms.DockStyle.Right;
            this.foldersPanel.Location = new System.Drawing.Point(485, 0);
            this.foldersPanel.Name = a.UiText.ier();
            this.foldersPanel.Size = new System.Drawing.Size(224, 75);
            this.foldersPanel.TabIndex = 1;
            this.foldersPanel.Visible = false;
            this.foldersLabel.AutoSize = true;
            this.foldersLabel.Location = new System.Drawing.Point(1, 1);
            this.foldersLabel.Name = a.UiText.ies();
            this.foldersLabel.Size = new System.Drawing.Size(52, 13);
            this.foldersLabel.TabIndex = 0;
            this.foldersLabel.Text = a.UiText.hhr();
            base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            base.ClientSize = new System.Drawing.Size(750, 561);
            base.Controls.Add(this.mainPanel);
            base.Controls.Add(this.statusTextBox);
            base.MinimumSize = new System.Drawing.Size(766, 600);
            base.Name = a.UiText.iet();
            this.Text = a.UiText.gcw();
            base.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.SnapDiffView_FormClosed);
            base.Load += new System.EventHandler(this.SnapDiffView_Load);
            this.mainPanel.ResumeLayout(false);
            this.mainPanel.PerformLayout();
            this.equalityGroupBox.ResumeLayout(false);
            this.equalityGroupBox.PerformLayout();
            this.filterGroupBox.ResumeLayout(false);
            this.filterGroupBox.PerformLayout();
            this.gridPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.diffGridView)).EndInit();
            this.snapshotsPanel.ResumeLayout(false);
            this.selectorsPanel.ResumeLayout(false);
            this.foldersPanel.ResumeLayout(false);
            this.foldersPanel.PerformLayout();
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
