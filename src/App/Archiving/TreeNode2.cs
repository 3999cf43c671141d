namespace App.Archiving
{
    internal class TreeNode2
    {
        internal FileListItem Data;
        internal System.Collections.Generic.List<TreeNode2> Children = new System.Collections.Generic.List<TreeNode2>();
        internal bool IsExpanded = true;
        /// <summary>
        /// -1 means no position assigned yet.
        /// </summary>
        internal int Position = -1;

        internal TreeNode2(FileListItem e)
        {
            Data = e;
        }

        internal bool IsRoot()
        {
            return Data.Snapshot == null;
        }

        internal TreeNode2 GetRootChild()
        {
            // Returns the first child whose item has no snapshot, or null when there is none; if
            // several qualify, list order decides.
            return Children.Find(child => child.IsRoot());
        }
    }
}
