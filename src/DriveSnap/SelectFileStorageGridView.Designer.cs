namespace DriveSnap
{
    partial class SelectFileStorageGridView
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
            if (disposing && (components != null))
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectFileStorageGridView));
            this.imgList = new System.Windows.Forms.ImageList(this.components);
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // imgList
            // 
            for (int i = 0; i < 7; i++) this.imgList.Images.Add(new System.Drawing.Bitmap(16, 16));
            this.imgList.TransparentColor = System.Drawing.Color.Transparent;
            this.imgList.Images.SetKeyName(0, "");
            this.imgList.Images.SetKeyName(1, "Drive.ico");
            this.imgList.Images.SetKeyName(2, "UsbDrive.ico");
            this.imgList.Images.SetKeyName(3, "Server.ico");
            this.imgList.Images.SetKeyName(4, "UsbDisk_Cropped.ico");
            this.imgList.Images.SetKeyName(5, "Folder.ico");
            this.imgList.Images.SetKeyName(6, "VM-Snapshot-Small.ico");
            // 
            // SelectFileStorageGridView
            // 
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ImageList imgList;

    }
}
