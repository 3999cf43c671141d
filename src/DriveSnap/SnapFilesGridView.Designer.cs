namespace DriveSnap
{
    partial class SnapFilesGridView
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if ( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component initialization code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( SnapFilesGridView ) );
            this.imageList1 = new System.Windows.Forms.ImageList( this.components );
            ( (System.ComponentModel.ISupportInitialize)( this ) ).BeginInit();
            this.SuspendLayout();
            // 
            // imageList1
            // 
            this.imageList1.Images.AddRange( new System.Drawing.Image[] { new System.Drawing.Bitmap( 16, 16 ), new System.Drawing.Bitmap( 16, 16 ) } );
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName( 0, "page.png" );
            this.imageList1.Images.SetKeyName( 1, "folder.png" );
            ( (System.ComponentModel.ISupportInitialize)( this ) ).EndInit();
            this.ResumeLayout( false );
        }

        #endregion
    }
}
