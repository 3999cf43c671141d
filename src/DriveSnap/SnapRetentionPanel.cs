/*
 * Lets the user choose one snapshot retention rule from four radio options and edit its count,
 * days, or space amount and unit. LoadRule fills the controls from a rule and BuildRule turns them
 * back into one. Every radio change runs updateEnabled, which enables only the checked option's
 * inputs; for a linked rule it disables the whole panel.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace DriveSnap {
	public class SnapRetentionPanel : UserControl {
		bool isLink;
		IContainer _components;
		GroupBox groupBox1;
		Label label1;
		BetterNumericUpDown maxCount;
		Label label2;
		BetterNumericUpDown days;
		RadioButton allSnapsRadioButton;
		RadioButton countRadioButton;
		RadioButton timeRadioButton;
		ComboBox cboSpaceUnit;
		BetterNumericUpDown numSpaceLimit;
		RadioButton spaceRadioButton;
		Label label5;

		public SnapRetentionPanel() {
			InitializeComponent();

			// Selects by enum name, which matches the list item text.
			cboSpaceUnit.SelectedItem = SpaceLimit.SpaceUnit.MB.ToString();
		}

		/// <summary>
		/// Returns null when no radio is checked, as after LoadRule with null. The unit text is
		/// parsed as an enum name, so the list items must stay equal to the SpaceUnit names.
		/// </summary>
		internal SnapRetentionRule BuildRule() {
			SnapRetentionRule rule = null;
			if (allSnapsRadioButton.Checked)
				rule = new AllSnapRetentionRule();
			else if (countRadioButton.Checked)
				rule = new CountSnapRetentionRule() { MaxCount = (int)maxCount.Value } ;
			else if (timeRadioButton.Checked)
				rule = new TimeSnapRetentionRule() { MaxDays = (int)days.Value } ;
			else if (spaceRadioButton.Checked) {
				SpaceSnapRetentionRule ruleSpace = new SpaceSnapRetentionRule();
				ruleSpace.Limit.Amount = (int)numSpaceLimit.Value;
				ruleSpace.Limit.Unit = (SpaceLimit.SpaceUnit)Enum.Parse(typeof(SpaceLimit.SpaceUnit), cboSpaceUnit.SelectedItem as string);
				rule = ruleSpace;
			}
			return rule;
		}

		internal void LoadRule(SnapRetentionRule rule, bool isLink) {
			// Stored before any radio is checked, because each check raises CheckedChanged and so
			// runs updateEnabled with this value.
			this.isLink = isLink;

			// A rule of any other subclass leaves the controls as they were.
			if (rule != null) {
				if (rule is AllSnapRetentionRule) {
					allSnapsRadioButton.Checked = true;
				} else if (rule is CountSnapRetentionRule) {
					countRadioButton.Checked = true;

					CountSnapRetentionRule ruleCount = rule as CountSnapRetentionRule;
					// maxCount accepts 1 to 1000, so a stored value outside that range makes this
					// assignment throw ArgumentOutOfRangeException.
					maxCount.Value = ruleCount.MaxCount;
				} else if (rule is TimeSnapRetentionRule) {
					timeRadioButton.Checked = true;

					TimeSnapRetentionRule ruleTime = rule as TimeSnapRetentionRule;
					days.Value = ruleTime.MaxDays;
				} else if (rule is SpaceSnapRetentionRule) {
					spaceRadioButton.Checked = true;

					SpaceSnapRetentionRule ruleSpace = rule as SpaceSnapRetentionRule;
					numSpaceLimit.Value = ruleSpace.Limit.Amount;
					cboSpaceUnit.SelectedItem = ruleSpace.Limit.Unit.ToString();
				}
			} else {
				// With no rule, every option is cleared and the inputs are reset, so BuildRule
				// returns null until the user picks an option.
				allSnapsRadioButton.Checked = false;
				countRadioButton.Checked = false;
				maxCount.Value = 1;
				timeRadioButton.Checked = false;
				days.Value = 1;
				spaceRadioButton.Checked = false;
				numSpaceLimit.Value = 1;
				cboSpaceUnit.SelectedItem = "MB";
			}

			updateEnabled();
		}

		/// <summary>
		/// Disables every input, then enables the checked option's inputs unless the rule is
		/// linked; a linked rule also locks the radios.
		/// </summary>
		void updateEnabled() {
			days.Enabled = false;
			maxCount.Enabled = false;
			days.Enabled = false;
			numSpaceLimit.Enabled = false;
			cboSpaceUnit.Enabled = false;
			if (countRadioButton.Checked)
				maxCount.Enabled = !isLink;
			else if (timeRadioButton.Checked)
				days.Enabled = !isLink;
			else if (spaceRadioButton.Checked) {
				numSpaceLimit.Enabled = !isLink;
				cboSpaceUnit.Enabled = !isLink;
			}

			allSnapsRadioButton.Enabled = countRadioButton.Enabled = timeRadioButton.Enabled = spaceRadioButton.Enabled = !isLink;
		}

		void OnRuleRadio(object sender, EventArgs e) {
			updateEnabled();
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (_components != null)
					_components.Dispose();
			}
			base.Dispose(disposing);
		}

		void InitializeComponent() {
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label5 = new System.Windows.Forms.Label();
			this.cboSpaceUnit = new System.Windows.Forms.ComboBox();
			this.numSpaceLimit = new DriveSnap.BetterNumericUpDown();
			this.spaceRadioButton = new System.Windows.Forms.RadioButton();
			this.label1 = new System.Windows.Forms.Label();
			this.days = new DriveSnap.BetterNumericUpDown();
			this.label2 = new System.Windows.Forms.Label();
			this.maxCount = new DriveSnap.BetterNumericUpDown();
			this.countRadioButton = new System.Windows.Forms.RadioButton();
			this.timeRadioButton = new System.Windows.Forms.RadioButton();
			this.allSnapsRadioButton = new System.Windows.Forms.RadioButton();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numSpaceLimit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.days)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.maxCount)).BeginInit();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.label5);
			this.groupBox1.Controls.Add(this.cboSpaceUnit);
			this.groupBox1.Controls.Add(this.numSpaceLimit);
			this.groupBox1.Controls.Add(this.spaceRadioButton);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.days);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.maxCount);
			this.groupBox1.Controls.Add(this.countRadioButton);
			this.groupBox1.Controls.Add(this.timeRadioButton);
			this.groupBox1.Controls.Add(this.allSnapsRadioButton);
			this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.groupBox1.Location = new System.Drawing.Point(0, 0);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(330, 144);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Remove snapshots according to the following rule";
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(64, 122);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(193, 13);
			this.label5.TabIndex = 10;
			this.label5.Text = "(MB and GB only in multiples of 1024)";
			// 
			// cboSpaceUnit
			// 
			this.cboSpaceUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboSpaceUnit.FormattingEnabled = true;
			this.cboSpaceUnit.Items.AddRange(new object[] {
            "MB",
            "GB"});
			this.cboSpaceUnit.Location = new System.Drawing.Point(252, 98);
			this.cboSpaceUnit.Name = "cboSpaceUnit";
			this.cboSpaceUnit.Size = new System.Drawing.Size(44, 21);
			this.cboSpaceUnit.TabIndex = 9;
			// 
			// numSpaceLimit
			// 
			this.numSpaceLimit.Location = new System.Drawing.Point(198, 98);
			this.numSpaceLimit.Maximum = new decimal(new int[] {
            1024,
            0,
            0,
            0});
			this.numSpaceLimit.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.numSpaceLimit.Name = "numSpaceLimit";
			this.numSpaceLimit.Size = new System.Drawing.Size(48, 20);
			this.numSpaceLimit.TabIndex = 8;
			this.numSpaceLimit.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.numSpaceLimit.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
			// 
			// spaceRadioButton
			// 
			this.spaceRadioButton.AutoSize = true;
			this.spaceRadioButton.Location = new System.Drawing.Point(30, 98);
			this.spaceRadioButton.Name = "spaceRadioButton";
			this.spaceRadioButton.Size = new System.Drawing.Size(159, 17);
			this.spaceRadioButton.TabIndex = 7;
			this.spaceRadioButton.TabStop = true;
			this.spaceRadioButton.Text = "If the snapshot list exceeds";
			this.spaceRadioButton.UseVisualStyleBackColor = true;
			this.spaceRadioButton.CheckedChanged += new System.EventHandler(this.OnRuleRadio);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(251, 73);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(50, 13);
			this.label1.TabIndex = 6;
			this.label1.Text = "days old";
			// 
			// days
			// 
			this.days.Location = new System.Drawing.Point(198, 69);
			this.days.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
			this.days.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.days.Name = "days";
			this.days.Size = new System.Drawing.Size(48, 20);
			this.days.TabIndex = 5;
			this.days.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.days.Value = new decimal(new int[] {
            20,
            0,
            0,
            0});
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(133, 47);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(155, 13);
			this.label2.TabIndex = 3;
			this.label2.Text = "(0 means keep no snapshots)";
			// 
			// maxCount
			// 
			this.maxCount.Location = new System.Drawing.Point(81, 43);
			this.maxCount.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
			this.maxCount.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.maxCount.Name = "maxCount";
			this.maxCount.Size = new System.Drawing.Size(48, 20);
			this.maxCount.TabIndex = 2;
			this.maxCount.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.maxCount.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
			// 
			// countRadioButton
			// 
			this.countRadioButton.AutoSize = true;
			this.countRadioButton.Location = new System.Drawing.Point(30, 45);
			this.countRadioButton.Name = "countRadioButton";
			this.countRadioButton.Size = new System.Drawing.Size(50, 17);
			this.countRadioButton.TabIndex = 1;
			this.countRadioButton.TabStop = true;
			this.countRadioButton.Text = "Keep";
			this.countRadioButton.UseVisualStyleBackColor = true;
			this.countRadioButton.CheckedChanged += new System.EventHandler(this.OnRuleRadio);
			// 
			// timeRadioButton
			// 
			this.timeRadioButton.AutoSize = true;
			this.timeRadioButton.Location = new System.Drawing.Point(30, 71);
			this.timeRadioButton.Name = "timeRadioButton";
			this.timeRadioButton.Size = new System.Drawing.Size(165, 17);
			this.timeRadioButton.TabIndex = 4;
			this.timeRadioButton.TabStop = true;
			this.timeRadioButton.Text = "If the newest snapshot is more";
			this.timeRadioButton.UseVisualStyleBackColor = true;
			this.timeRadioButton.CheckedChanged += new System.EventHandler(this.OnRuleRadio);
			// 
			// allSnapsRadioButton
			// 
			this.allSnapsRadioButton.AutoSize = true;
			this.allSnapsRadioButton.Location = new System.Drawing.Point(30, 19);
			this.allSnapsRadioButton.Name = "allSnapsRadioButton";
			this.allSnapsRadioButton.Size = new System.Drawing.Size(94, 17);
			this.allSnapsRadioButton.TabIndex = 0;
			this.allSnapsRadioButton.TabStop = true;
			this.allSnapsRadioButton.Text = "Keep ALL snaps";
			this.allSnapsRadioButton.UseVisualStyleBackColor = true;
			this.allSnapsRadioButton.CheckedChanged += new System.EventHandler(this.OnRuleRadio);
			// 
			// SnapRetentionPanel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.groupBox1);
			this.MinimumSize = new System.Drawing.Size(330, 120);
			this.Name = "SnapRetentionPanel";
			this.Size = new System.Drawing.Size(330, 144);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numSpaceLimit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.days)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.maxCount)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
