/*
 * Constructs the grid through InitializeComponent; columns exist only after ConfigureColumns runs.
 */
namespace DriveSnap
{
    public partial class SnapFilesSearchGridView : BetterGridView
    {
        public SnapFilesSearchGridView()
        {
            InitializeComponent();
        }
    }
}
