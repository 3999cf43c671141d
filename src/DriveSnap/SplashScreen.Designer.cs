using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace DriveSnap
{
    public partial class SplashScreen
    {
        /// <summary>
        /// Owns SplashTimer, so it is disposed with the form.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label Label_Progress;
        private System.Windows.Forms.Label Label_ETA;
        private System.Windows.Forms.Timer SplashTimer;
        private System.Windows.Forms.Panel PlankPanel_Filler;
        private System.Windows.Forms.Label Label_Version;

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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SplashScreen));
            this.Label_Progress = new System.Windows.Forms.Label();
            this.PlankPanel_Filler = new System.Windows.Forms.Panel();
            this.Label_ETA = new System.Windows.Forms.Label();
            this.SplashTimer = new System.Windows.Forms.Timer(this.components);
            this.Label_Version = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // Label_Progress
            // 
            this.Label_Progress.BackColor = System.Drawing.Color.Transparent;
            this.Label_Progress.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Label_Progress.Location = new System.Drawing.Point(186, 263);
            this.Label_Progress.Name = "Label_Version";
            this.Label_Progress.Size = new System.Drawing.Size(392, 26);
            this.Label_Progress.TabIndex = 0;
            this.Label_Progress.Text = "Version";
            this.Label_Progress.DoubleClick += new System.EventHandler(this.SplashScreen_DoubleClick);
            // 
            // PlankPanel_Filler
            // 
            this.PlankPanel_Filler.BackColor = System.Drawing.Color.Transparent;
            this.PlankPanel_Filler.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.PlankPanel_Filler.Location = new System.Drawing.Point(186, 302);
            this.PlankPanel_Filler.Name = "PlankPanel_Filler";
            this.PlankPanel_Filler.Size = new System.Drawing.Size(392, 24);
            this.PlankPanel_Filler.TabIndex = 1;
            this.PlankPanel_Filler.DoubleClick += new System.EventHandler(this.SplashScreen_DoubleClick);
            // 
            // Label_ETA
            // 
            this.Label_ETA.BackColor = System.Drawing.Color.Transparent;
            this.Label_ETA.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Label_ETA.Location = new System.Drawing.Point(186, 349);
            this.Label_ETA.Name = "Label_ETA";
            this.Label_ETA.Size = new System.Drawing.Size(392, 16);
            this.Label_ETA.TabIndex = 2;
            this.Label_ETA.Text = "Estimated Time: ";
            this.Label_ETA.DoubleClick += new System.EventHandler(this.SplashScreen_DoubleClick);
            // 
            // SplashTimer
            // 
            this.SplashTimer.Tick += new System.EventHandler(this.SplashTimer_Tick);
            // 
            // Label_Version
            // 
            this.Label_Version.AutoSize = true;
            this.Label_Version.BackColor = System.Drawing.Color.Transparent;
            this.Label_Version.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Label_Version.ForeColor = System.Drawing.SystemColors.ControlText;
            this.Label_Version.Location = new System.Drawing.Point(27, 304);
            this.Label_Version.Name = "Label_Name";
            this.Label_Version.Size = new System.Drawing.Size(107, 20);
            this.Label_Version.TabIndex = 3;
            this.Label_Version.Text = "DriveSnap";
            // 
            // SplashScreen
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.LightGray;
            this.BackgroundImage = new System.Drawing.Bitmap(601, 400);
            this.ClientSize = new System.Drawing.Size(601, 400);
            this.Controls.Add(this.Label_Version);
            this.Controls.Add(this.Label_ETA);
            this.Controls.Add(this.PlankPanel_Filler);
            this.Controls.Add(this.Label_Progress);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SplashScreen";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "SplashScreen";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.SplashScreen_FormClosed);
            this.Load += new System.EventHandler(this.SplashScreen_Load);
            this.DoubleClick += new System.EventHandler(this.SplashScreen_DoubleClick);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
