namespace DriveSnap
{
	partial class FileNameSearchControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary> 
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FileNameSearchControl));
			this.imageList_Main = new System.Windows.Forms.ImageList(this.components);
			this.panel_Right_Menu = new System.Windows.Forms.Panel();
			this.menuButton_Refine = new DriveSnap.MenuButtonControl();
			this.panel_Right_CaseSensitive = new System.Windows.Forms.Panel();
			this.checkBox_CaseSensitive = new System.Windows.Forms.CheckBox();
			this.panel_Right_Refresh = new System.Windows.Forms.Panel();
			this.button_Refresh = new System.Windows.Forms.Button();
			this.panel_Right_Clear = new System.Windows.Forms.Panel();
			this.button_Clear = new System.Windows.Forms.Button();
			this.label_SearchType = new System.Windows.Forms.Label();
			this.checkBox_Wildcards = new System.Windows.Forms.CheckBox();
			this.checkBox_RegEx = new System.Windows.Forms.CheckBox();
			this.panel_Right = new System.Windows.Forms.Panel();
			this.panel_Fill = new System.Windows.Forms.Panel();
			this.cueTextBox_Search = new DriveSnap.CueTextBox();
			this.panel_Left = new System.Windows.Forms.Panel();
			this.toolTip_Main = new System.Windows.Forms.ToolTip(this.components);
			this.panel_Right_Menu.SuspendLayout();
			this.panel_Right_CaseSensitive.SuspendLayout();
			this.panel_Right_Refresh.SuspendLayout();
			this.panel_Right_Clear.SuspendLayout();
			this.panel_Right.SuspendLayout();
			this.panel_Fill.SuspendLayout();
			this.panel_Left.SuspendLayout();
			this.SuspendLayout();
			// 
			// imageList_Main
			// 
			this.imageList_Main.Images.AddRange(new System.Drawing.Image[] { new System.Drawing.Bitmap(16, 16), new System.Drawing.Bitmap(16, 16), new System.Drawing.Bitmap(16, 16), new System.Drawing.Bitmap(16, 16) });
			this.imageList_Main.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList_Main.Images.SetKeyName(0, "NoSearch.bmp");
			this.imageList_Main.Images.SetKeyName(1, "ActiveSearch.bmp");
			this.imageList_Main.Images.SetKeyName(2, "RefreshHighlighted.bmp");
			this.imageList_Main.Images.SetKeyName(3, "SearchHighlighted.bmp");
			// 
			// panel_Right_Menu
			// 
			this.panel_Right_Menu.Controls.Add(this.menuButton_Refine);
			this.panel_Right_Menu.Dock = System.Windows.Forms.DockStyle.Right;
			this.panel_Right_Menu.Location = new System.Drawing.Point(290, 0);
			this.panel_Right_Menu.Name = "panel_Right_Menu";
			this.panel_Right_Menu.Size = new System.Drawing.Size(33, 21);
			this.panel_Right_Menu.TabIndex = 4;
			// 
			// menuButton_Refine
			// 
			this.menuButton_Refine.DropDownColor = System.Drawing.SystemColors.Info;
			this.menuButton_Refine.Location = new System.Drawing.Point(0, 0);
			this.menuButton_Refine.Margin = new System.Windows.Forms.Padding(0);
			this.menuButton_Refine.MenuButtonText = "#";
			this.menuButton_Refine.Name = "menuButton_Refine";
			this.menuButton_Refine.Size = new System.Drawing.Size(33, 21);
			this.menuButton_Refine.TabIndex = 0;
			this.toolTip_Main.SetToolTip(this.menuButton_Refine, "Refine search with reserved characters");
			// 
			// panel_Right_CaseSensitive
			// 
			this.panel_Right_CaseSensitive.Controls.Add(this.checkBox_CaseSensitive);
			this.panel_Right_CaseSensitive.Dock = System.Windows.Forms.DockStyle.Right;
			this.panel_Right_CaseSensitive.Location = new System.Drawing.Point(262, 0);
			this.panel_Right_CaseSensitive.Name = "panel_Right_CaseSensitive";
			this.panel_Right_CaseSensitive.Size = new System.Drawing.Size(28, 21);
			this.panel_Right_CaseSensitive.TabIndex = 3;
			// 
			// checkBox_CaseSensitive
			// 
			this.checkBox_CaseSensitive.Appearance = System.Windows.Forms.Appearance.Button;
			this.checkBox_CaseSensitive.Location = new System.Drawing.Point(0, 0);
			this.checkBox_CaseSensitive.Name = "checkBox_CaseSensitive";
			this.checkBox_CaseSensitive.Size = new System.Drawing.Size(28, 21);
			this.checkBox_CaseSensitive.TabIndex = 0;
			this.checkBox_CaseSensitive.Text = "Aa";
			this.toolTip_Main.SetToolTip(this.checkBox_CaseSensitive, "Case sensitive seach");
			this.checkBox_CaseSensitive.UseVisualStyleBackColor = true;
			this.checkBox_CaseSensitive.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);
			// 
			// panel_Right_Refresh
			// 
			this.panel_Right_Refresh.Controls.Add(this.button_Refresh);
			this.panel_Right_Refresh.Dock = System.Windows.Forms.DockStyle.Right;
			this.panel_Right_Refresh.Location = new System.Drawing.Point(238, 0);
			this.panel_Right_Refresh.Name = "panel_Right_Refresh";
			this.panel_Right_Refresh.Size = new System.Drawing.Size(24, 21);
			this.panel_Right_Refresh.TabIndex = 2;
			// 
			// button_Refresh
			// 
			this.button_Refresh.BackColor = System.Drawing.Color.Tomato;
			this.button_Refresh.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.button_Refresh.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.button_Refresh.ImageIndex = 0;
			this.button_Refresh.ImageList = this.imageList_Main;
			this.button_Refresh.Location = new System.Drawing.Point(0, 0);
			this.button_Refresh.Name = "button_Refresh";
			this.button_Refresh.Padding = new System.Windows.Forms.Padding(2, 2, 4, 4);
			this.button_Refresh.Size = new System.Drawing.Size(23, 21);
			this.button_Refresh.TabIndex = 0;
			this.toolTip_Main.SetToolTip(this.button_Refresh, "Clear");
			this.button_Refresh.UseVisualStyleBackColor = false;
			this.button_Refresh.Click += new System.EventHandler(this.button_Refresh_Click);
			// 
			// panel_Right_Clear
			// 
			this.panel_Right_Clear.Controls.Add(this.button_Clear);
			this.panel_Right_Clear.Dock = System.Windows.Forms.DockStyle.Right;
			this.panel_Right_Clear.Location = new System.Drawing.Point(213, 0);
			this.panel_Right_Clear.Name = "panel_Right_Clear";
			this.panel_Right_Clear.Size = new System.Drawing.Size(25, 21);
			this.panel_Right_Clear.TabIndex = 1;
			// 
			// button_Clear
			// 
			this.button_Clear.BackColor = System.Drawing.Color.LimeGreen;
			this.button_Clear.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.button_Clear.ImageIndex = 3;
			this.button_Clear.ImageList = this.imageList_Main;
			this.button_Clear.Location = new System.Drawing.Point(0, 0);
			this.button_Clear.Name = "button_Clear";
			this.button_Clear.Padding = new System.Windows.Forms.Padding(2, 2, 4, 4);
			this.button_Clear.Size = new System.Drawing.Size(23, 21);
			this.button_Clear.TabIndex = 0;
			this.toolTip_Main.SetToolTip(this.button_Clear, "Click to perform search");
			this.button_Clear.UseVisualStyleBackColor = false;
			this.button_Clear.Click += new System.EventHandler(this.button_Clear_Click);
			// 
			// label_SearchType
			// 
			this.label_SearchType.AutoSize = true;
			this.label_SearchType.Location = new System.Drawing.Point(0, 4);
			this.label_SearchType.Name = "label_SearchType";
			this.label_SearchType.Size = new System.Drawing.Size(72, 13);
			this.label_SearchType.TabIndex = 0;
			this.label_SearchType.Text = "Search Type:";
			// 
			// checkBox_Wildcards
			// 
			this.checkBox_Wildcards.AutoSize = true;
			this.checkBox_Wildcards.Location = new System.Drawing.Point(78, 3);
			this.checkBox_Wildcards.Name = "checkBox_Wildcards";
			this.checkBox_Wildcards.Size = new System.Drawing.Size(95, 17);
			this.checkBox_Wildcards.TabIndex = 1;
			this.checkBox_Wildcards.Text = "Wild cards (*?)";
			this.toolTip_Main.SetToolTip(this.checkBox_Wildcards, "Use Windows standard wildcards (and delimiters) in the search");
			this.checkBox_Wildcards.UseVisualStyleBackColor = true;
			this.checkBox_Wildcards.CheckedChanged += new System.EventHandler(this.checkBox_Wildcards_CheckedChanged);
			// 
			// checkBox_RegEx
			// 
			this.checkBox_RegEx.AutoSize = true;
			this.checkBox_RegEx.Location = new System.Drawing.Point(179, 3);
			this.checkBox_RegEx.Name = "checkBox_RegEx";
			this.checkBox_RegEx.Size = new System.Drawing.Size(121, 17);
			this.checkBox_RegEx.TabIndex = 2;
			this.checkBox_RegEx.Text = "Regular expressions";
			this.toolTip_Main.SetToolTip(this.checkBox_RegEx, "Use RegEx (programming constructs)in the search criteria");
			this.checkBox_RegEx.UseVisualStyleBackColor = true;
			this.checkBox_RegEx.CheckedChanged += new System.EventHandler(this.checkBox_RegEx_CheckedChanged);
			// 
			// panel_Right
			// 
			this.panel_Right.Controls.Add(this.panel_Fill);
			this.panel_Right.Controls.Add(this.panel_Right_Clear);
			this.panel_Right.Controls.Add(this.panel_Right_Refresh);
			this.panel_Right.Controls.Add(this.panel_Right_CaseSensitive);
			this.panel_Right.Controls.Add(this.panel_Right_Menu);
			this.panel_Right.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel_Right.Location = new System.Drawing.Point(300, 0);
			this.panel_Right.Name = "panel_Right";
			this.panel_Right.Size = new System.Drawing.Size(323, 21);
			this.panel_Right.TabIndex = 1;
			// 
			// panel_Fill
			// 
			this.panel_Fill.Controls.Add(this.cueTextBox_Search);
			this.panel_Fill.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel_Fill.Location = new System.Drawing.Point(0, 0);
			this.panel_Fill.Name = "panel_Fill";
			this.panel_Fill.Padding = new System.Windows.Forms.Padding(0, 1, 0, 0);
			this.panel_Fill.Size = new System.Drawing.Size(213, 21);
			this.panel_Fill.TabIndex = 0;
			// 
			// cueTextBox_Search
			// 
			this.cueTextBox_Search.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.cueTextBox_Search.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.cueTextBox_Search.CueText = null;
			this.cueTextBox_Search.Location = new System.Drawing.Point(0, 2);
			this.cueTextBox_Search.Name = "cueTextBox_Search";
			this.cueTextBox_Search.Size = new System.Drawing.Size(209, 20);
			this.cueTextBox_Search.TabIndex = 0;
			this.cueTextBox_Search.TextChanged += new System.EventHandler(this.cueTextBox_Search_TextChanged);
			this.cueTextBox_Search.KeyDown += new System.Windows.Forms.KeyEventHandler(this.cueTextBox_Search_KeyDown);
			// 
			// panel_Left
			// 
			this.panel_Left.Controls.Add(this.label_SearchType);
			this.panel_Left.Controls.Add(this.checkBox_RegEx);
			this.panel_Left.Controls.Add(this.checkBox_Wildcards);
			this.panel_Left.Dock = System.Windows.Forms.DockStyle.Left;
			this.panel_Left.Location = new System.Drawing.Point(0, 0);
			this.panel_Left.Name = "panel_Left";
			this.panel_Left.Size = new System.Drawing.Size(300, 21);
			this.panel_Left.TabIndex = 0;
			// 
			// FileNameSearchControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panel_Right);
			this.Controls.Add(this.panel_Left);
			this.MinimumSize = new System.Drawing.Size(500, 21);
			this.Name = "FileNameSearchControl";
			this.Size = new System.Drawing.Size(623, 21);
			this.FontChanged += new System.EventHandler(this.FileNameSearchControl_FontChanged);
			this.panel_Right_Menu.ResumeLayout(false);
			this.panel_Right_CaseSensitive.ResumeLayout(false);
			this.panel_Right_Refresh.ResumeLayout(false);
			this.panel_Right_Clear.ResumeLayout(false);
			this.panel_Right.ResumeLayout(false);
			this.panel_Fill.ResumeLayout(false);
			this.panel_Fill.PerformLayout();
			this.panel_Left.ResumeLayout(false);
			this.panel_Left.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.ImageList imageList_Main;
		private System.Windows.Forms.Panel panel_Right_Menu;
		private MenuButtonControl menuButton_Refine;
		private System.Windows.Forms.Panel panel_Right_CaseSensitive;
		private System.Windows.Forms.CheckBox checkBox_CaseSensitive;
		private System.Windows.Forms.Panel panel_Right_Refresh;
		private System.Windows.Forms.Button button_Refresh;
		private System.Windows.Forms.Panel panel_Right_Clear;
		private System.Windows.Forms.Button button_Clear;
		private System.Windows.Forms.Label label_SearchType;
		private System.Windows.Forms.CheckBox checkBox_Wildcards;
		private System.Windows.Forms.CheckBox checkBox_RegEx;
		private System.Windows.Forms.Panel panel_Right;
		private System.Windows.Forms.Panel panel_Fill;
		private CueTextBox cueTextBox_Search;
		private System.Windows.Forms.Panel panel_Left;
		private System.Windows.Forms.ToolTip toolTip_Main;
	}
}
