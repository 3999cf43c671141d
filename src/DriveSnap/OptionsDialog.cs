/*
 * The form is built in code by InitializeComponent and then filled from CacheManager.Settings. The
 * controls hold the edits until the OK handler copies all of them back at once and calls
 * AppEvents.Save, which also raises the colours-changed event.
 */
using System;
using System.Windows.Forms;
using a;
using App.Archiving;
using Core;

namespace DriveSnap
{
	/// <summary>
	/// The program settings that no other screen sets: tooltips, sounds, splash, memory limit, most
	/// search matches, snapshots at once, and the default retention rule of new folders. OK writes
	/// them to CacheManager.Settings and saves the settings file; Cancel leaves them as they were.
	/// </summary>
	internal class OptionsDialog : LimitSizingForm
	{
		internal CheckBox chkToolTips;
		internal CheckBox chkSounds;
		internal CheckBox chkSplash;
		private Label lblMemoryLimit;
		internal BetterNumericUpDown numMemoryLimit;
		private Label lblMaxMatches;
		internal BetterNumericUpDown numMaxMatches;
		private Label lblMaxSnaps;
		internal BetterNumericUpDown numMaxSnaps;
		internal SnapRetentionPanel retentionPanel;
		internal CheckBox chkApplyRetention;
		internal Button btnOk;
		internal Button btnCancel;

		public OptionsDialog()
		{
			InitializeComponent();
			// Runs after InitializeComponent, which creates the controls these lines fill.
			AppEvents settings = CacheManager.Settings;
			chkToolTips.Checked = settings.ShowToolTips;
			chkSounds.Checked = settings.PlaySounds;
			chkSplash.Checked = settings.ShowSplash;
			numMemoryLimit.Value = settings.MemoryLimit;
			numMaxMatches.Value = settings.MaxSearchResults;
			numMaxSnaps.Value = settings.MaxConcurrentSnaps;
			retentionPanel.LoadRule(settings.RetentionRule, false);
			chkApplyRetention.Checked = settings.ApplyRetentionRule;
		}

		private void Handle_Form_Load(object sender, EventArgs e)
		{
			FileUtil.SetDarkTitleBar(this);
		}

		/// <summary>
		/// The snapshots at once take effect when the snapshot queue next starts, that is after a
		/// restart of the program.
		/// </summary>
		private void HandleOk_Click(object sender, EventArgs e)
		{
			// The OK button's DialogResult closes the form after this handler returns.
			AppEvents settings = CacheManager.Settings;
			settings.ShowToolTips = chkToolTips.Checked;
			settings.PlaySounds = chkSounds.Checked;
			settings.ShowSplash = chkSplash.Checked;
			settings.MemoryLimit = (long)numMemoryLimit.Value;
			settings.MaxSearchResults = (int)numMaxMatches.Value;
			settings.MaxConcurrentSnaps = (int)numMaxSnaps.Value;
			settings.RetentionRule = retentionPanel.BuildRule();
			settings.ApplyRetentionRule = chkApplyRetention.Checked;
			settings.Save();
		}

		/// <summary>
		/// Makes a number box anchored to the right edge: x 328 plus width 80 ends at 408, leaving
		/// a 12-pixel margin in the 420-wide client area, the same as the retention panel (12 +
		/// 396) and the Cancel button (333 + 75).
		/// </summary>
		private static BetterNumericUpDown NumberBox(int top, int minimum, int maximum, int increment)
		{
			return new BetterNumericUpDown
			{
				Anchor = AnchorStyles.Top | AnchorStyles.Right,
				Location = new System.Drawing.Point(328, top),
				Size = new System.Drawing.Size(80, 20),
				Minimum = minimum,
				Maximum = maximum,
				Increment = increment,
			};
		}

		/// <summary>
		/// Ranges: memory limit 100 to 65536 in steps of 100, matches 100 to 1000000 in steps of
		/// 1000, snapshots at once 1 to 16; the tab order runs 0 to 9 from top to bottom. Layout is
		/// suspended after the controls are created, while they are added and the form is sized.
		/// </summary>
		private void InitializeComponent()
		{
			chkToolTips = new CheckBox { AutoSize = true, Location = new System.Drawing.Point(12, 12), TabIndex = 0, Text = UiText.OptionsToolTipsText() };
			chkSounds = new CheckBox { AutoSize = true, Location = new System.Drawing.Point(12, 35), TabIndex = 1, Text = UiText.OptionsSoundsText() };
			chkSplash = new CheckBox { AutoSize = true, Location = new System.Drawing.Point(12, 58), TabIndex = 2, Text = UiText.OptionsSplashText() };
			lblMemoryLimit = new Label { AutoSize = true, Location = new System.Drawing.Point(12, 88), Text = UiText.OptionsMemoryLimitText() };
			numMemoryLimit = NumberBox(86, 100, 65536, 100);
			numMemoryLimit.TabIndex = 3;
			lblMaxMatches = new Label { AutoSize = true, Location = new System.Drawing.Point(12, 114), Text = UiText.OptionsMaxMatchesText() };
			numMaxMatches = NumberBox(112, 100, 1000000, 1000);
			numMaxMatches.TabIndex = 4;
			lblMaxSnaps = new Label { AutoSize = true, Location = new System.Drawing.Point(12, 140), Text = UiText.OptionsMaxSnapsText() };
			numMaxSnaps = NumberBox(138, 1, 16, 1);
			numMaxSnaps.TabIndex = 5;
			retentionPanel = new SnapRetentionPanel { Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right, Location = new System.Drawing.Point(12, 166), Size = new System.Drawing.Size(396, 144), TabIndex = 6 };
			chkApplyRetention = new CheckBox { AutoSize = true, Location = new System.Drawing.Point(12, 316), TabIndex = 7, Text = UiText.OptionsApplyRetentionText() };
			btnOk = new Button { Anchor = AnchorStyles.Top | AnchorStyles.Right, DialogResult = DialogResult.OK, Location = new System.Drawing.Point(252, 346), Size = new System.Drawing.Size(75, 23), TabIndex = 8, Text = UiText.OkButtonText(), UseVisualStyleBackColor = true };
			btnOk.Click += new EventHandler(HandleOk_Click);
			btnCancel = new Button { Anchor = AnchorStyles.Top | AnchorStyles.Right, DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(333, 346), Size = new System.Drawing.Size(75, 23), TabIndex = 9, Text = UiText.CancelButtonText(), UseVisualStyleBackColor = true };
			SuspendLayout();
			AcceptButton = btnOk;
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = btnCancel;
			ClientSize = new System.Drawing.Size(420, 381);
			Controls.AddRange(new Control[] { chkToolTips, chkSounds, chkSplash, lblMemoryLimit, numMemoryLimit, lblMaxMatches, numMaxMatches, lblMaxSnaps, numMaxSnaps, retentionPanel, chkApplyRetention, btnOk, btnCancel });
			MaximizeBox = false;
			MinimizeBox = false;
			MinimumSize = new System.Drawing.Size(436, 420);
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = UiText.OptionsTitle();
			Load += new EventHandler(Handle_Form_Load);
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
