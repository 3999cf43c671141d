using System;
using System.Windows.Forms;
using System.Collections.Generic;
using App.Archiving;
using Core;
using a;
namespace DriveSnap
{
	/// <summary>
	/// A dialog that allows the user to edit the schedules and retention of a snap group
	/// </summary>
	public partial class EditFolderDialog : Form
	{
		/// <summary>
		/// The snap group that we're editing
		/// </summary>
		internal SnapGroup folderSettings;

		/// <summary>
		/// Default constructor
		/// </summary>
		public EditFolderDialog()
		{
			InitializeComponent();

			// Use the application's associated icon for the dialog
			this.Icon = System.Drawing.Icon.ExtractAssociatedIcon(Application.ExecutablePath);
		}

		/// <summary>
		/// Handles the loading of this form
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void HandleLoad(object sender, EventArgs e)
		{
			// Apply the resources to this form and its children
			FileUtil.SetDarkTitleBar(this);

			// Set our caption
			this.Text = UiText.EditFolderCaption1() + folderSettings.BasePath + UiText.EditFolderCaption2() + folderSettings.Location.DriveLetter();

			// Display the schedules
			m_pnlSchedules.SetEntries(folderSettings.Schedules);
			// The checkbox shows whether the retention rule runs after each snap; it is written
			// back on OK.
			chkEnabled.Checked = folderSettings.ApplyRetentionRuleAfterSnap;

			// Set up the Snap Retention
			m_panelSnapRetention.LoadRule(folderSettings.RetentionRule, false);
		}

		/// <summary>
		/// Handles the OK button being clicked - copies the schedules back into the snap group
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void HandleOKButtonClicked(object sender, EventArgs e)
		{
			// Copy the schedules back into the snap group
			List<ScheduleRule> newSchedules = m_pnlSchedules.GetEntries();
			// Lists count as equal only if they hold the same serialized schedules in the same
			// order. Reordering counts as a change, and an unchanged list raises no change notice.
			if (!ScheduleRule.SchedulesEqual(newSchedules, folderSettings.Schedules))
			{
				// The panel's list replaces the stored one whole; schedules are not merged item by
				// item.
				folderSettings.Schedules = newSchedules;
				// Raised only after the new list is stored, so listeners read the updated
				// schedules.
				CacheManager.RaiseChanged();
			}

			// Now copy back the retention options
			lock (folderSettings.Snapshots)
			{
				// Rule and flag are set under the same lock that guards the snapshot list, so code
				// holding that lock sees both old values or both new ones.
				folderSettings.RetentionRule = m_panelSnapRetention.BuildRule();
				folderSettings.ApplyRetentionRuleAfterSnap = chkEnabled.Checked;
			}
		}
	}
}
