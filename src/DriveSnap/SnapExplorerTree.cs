/*
 * Shows a snapshot's directories as a lazily built tree view. Setting CurrentDrive rebuilds the
 * nodes from the snapshot's root folder. Any folder that has subdirectories gets one untagged
 * placeholder child, and OnBeforeExpand swaps that placeholder for real directory nodes the first
 * time the folder opens. Selection changes reach listeners through NodeSelected. The path helpers
 * turn a node's ancestor chain into a relative path, and SelectPath walks such a path back down,
 * expanding each level.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Core;
using App.Archiving;
using a;

namespace DriveSnap
{
    public class SnapExplorerTree : BetterTreeView
    {
        // designer variables
        ContextMenuStrip contextMenu;
        IContainer components;
        ToolStripMenuItem mi_ExpandAll;
        ToolStripMenuItem mi_CollapseAll;
        ImageList il_TreeImages;

        // custom variables
        SolidBrush alt_fore = new SolidBrush(Color.Orchid);
        /// <summary>
        /// Last node whose tag was a FileSystemNode, updated in OnAfterSelect.
        /// </summary>
        internal FileSystemNode lastSelected;

        public SnapExplorerTree()
        {
            InitializeComponent();

            // The menu items act on SelectedNode; OnMouseDown makes a right-clicked node selected
            // before the menu opens.
            mi_ExpandAll.Click += new EventHandler(Tree_OnMenu_Expand);
            mi_CollapseAll.Click += new EventHandler(Tree_OnMenu_Collapse);
        }

        // initialize the treeview
        void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SnapExplorerTree));
            contextMenu = new System.Windows.Forms.ContextMenuStrip(components);
            mi_ExpandAll = new System.Windows.Forms.ToolStripMenuItem();
            mi_CollapseAll = new System.Windows.Forms.ToolStripMenuItem();
            il_TreeImages = new System.Windows.Forms.ImageList(components);
            contextMenu.SuspendLayout();
            this.SuspendLayout();

            // 
            // contextMenu
            // 
            contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_ExpandAll,
            this.mi_CollapseAll});
            contextMenu.Name = UiText.fcz();
            contextMenu.ShowImageMargin = false;
            contextMenu.Size = new System.Drawing.Size(110, 48);
            // 
            // mi_ExpandAll
            // 
            mi_ExpandAll.Name = UiText.hiq();
            mi_ExpandAll.Size = new Size(109, 22);
            mi_ExpandAll.Text = UiText.hir();
            mi_ExpandAll.ToolTipText = UiText.his();
            // 
            // mi_CollapseAll
            // 
            this.mi_CollapseAll.Name = UiText.hit();
            this.mi_CollapseAll.Size = new Size(109, 22);
            this.mi_CollapseAll.Text = UiText.hhz();
            this.mi_CollapseAll.ToolTipText = UiText.hiu();
            // 
            // il_TreeImages
            // 
            il_TreeImages.Images.AddRange(new System.Drawing.Image[] { new System.Drawing.Bitmap(16, 16), new System.Drawing.Bitmap(16, 16) });
            il_TreeImages.TransparentColor = System.Drawing.Color.Transparent;
            il_TreeImages.Images.SetKeyName(0, UiText.hiv());
            il_TreeImages.Images.SetKeyName(1, UiText.hiw());
            // 
            // SnapExplorerTree
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.HideSelection = false;
            this.HotTracking = true;
            this.ImageIndex = 0;
            this.ImageList = il_TreeImages;
            this.ItemHeight = 20;
            this.LineColor = System.Drawing.Color.Black;
            this.SelectedImageIndex = 0;
            contextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        // free resources
        protected override void Dispose(bool disposing)
        {
            // The context menu and image list were created with components as their container, so
            // disposing the container frees them too.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        // import SendMessage to handle scrollbar bugginess
        [DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, int wParam, int lParam);
        /// <summary>
        /// A horizontal scroll message with SB_LEFT moves the horizontal scrollbar to its leftmost
        /// position.
        /// </summary>
        const int WM_HSCROLL = 0x114;
        const int SB_LEFT = 6;

        // current snapshot
        Snapshot root_;
        internal Snapshot CurrentDrive
        {
            get { return root_; }
            set
            {
                // Only a different snapshot rebuilds the tree; assigning the same one again keeps
                // the current expansion and selection.
                if (root_ != value)
                {
                    Setup(root_ = value);

                    // Runs after Setup, so it only reaches the root and its placeholder; nodes
                    // created later get the menu in AppendChildren.
                    foreach (TreeNode n in Nodes)
                    {
                        AddContext(n, contextMenu);
                    }

                    // expand the first node
                    if (Nodes.Count > 0) { Nodes[0].Expand(); }
                }
            }
        }

        // get selected item
        internal FileSystemNode SelectedItem { get { return SelectedNode?.Tag as FileSystemNode; } }

        internal AutoCompleteStringCollection AutoCompleteItems
        {
            get
            {
                AutoCompleteStringCollection list = new AutoCompleteStringCollection();
                // Entries are only built when there is exactly one top node. The walk covers only
                // the nodes built so far, including placeholders.
                if (Nodes.Count == 1)
                {
                    foreach (TreeNode n in Nodes)
                    {
                        ExploreAutoComplete(list, n);
                    }
                }
                return list;
            }
        }

        static void ExploreAutoComplete(AutoCompleteStringCollection list, TreeNode n)
        {
            // build up string
            string entry = UiText.ezp();

            // get full path
            string path = GetNodeSearchPath(n);
            if (!string.IsNullOrEmpty(path))
            {
                entry += UiText.fal() + path;
            }

            list.Add(entry);

            // recursive
            foreach (TreeNode child in n.Nodes)
            {
                ExploreAutoComplete(list, child);
            }
        }

        internal string SelectedFullPath
        {
            get
            {
                string path = string.Empty;

                if (SelectedNode != null)
                {
                    TreeNode selected = SelectedNode;

                    // Assumes a snapshot is loaded whenever a node is selected, which holds
                    // because nodes only exist after Setup with a non-null snapshot.
                    LocationBase location = root_.SnapGroup.Location;
                    SnapGroup group = root_.SnapGroup;

                    // If the location does not become available, the property returns an empty
                    // string rather than a partial path.
                    if (location.WaitUntilAvailable(false, false))
                    {
                        // assemble path
                        string relativePath = GetNodeSearchPath(selected);

                        path = Path.Combine(group.FullPath(), relativePath);
                    }
                }
                return path;
            }
        }

        // get standard search path
        static string GetNodeSearchPath(TreeNode node)
        {
            string path = string.Empty;
            if (node != null && node.Parent != null)
            {
                FileSystemNode folder = node.Tag as FileSystemNode;
                if (folder != null && folder.IsDirectory())
                {
                    path = GetNodeSearchPath(node.Parent);
                    if (!string.IsNullOrEmpty(path))
                    {
                        path += Path.DirectorySeparatorChar;
                    }

                    path += folder.Name;
                }
            }
            return path;
        }

        internal string SelectedRelativePath
        {
            get
            {
                string loc = string.Empty;

                TreeNode selected = SelectedNode;
                if (selected != null)
                {
                    loc = GetNodeSearchPath(selected);
                }

                return loc;
            }
        }

        // attach the context menu to nodes with children
        static void AddContext(TreeNode node, ContextMenuStrip menu)
        {
            // Placeholders count as children, so a folder with unloaded subdirectories still gets
            // the menu.
            node.ContextMenuStrip = node.Nodes.Count > 0 ? menu : null;
            foreach (TreeNode n in node.Nodes)
            {
                AddContext(n, menu);
            }
        }

        // free the alternate brush
        internal void DisposeBrush()
        {
            // Nulling the brush makes repeated calls do nothing.
            if (alt_fore != null)
            {
                alt_fore.Dispose();
                alt_fore = null;
            }
        }

        void Setup(Snapshot snapshot)
        {
            // A null snapshot clears the tree and sends a null selection so listeners can empty
            // their views.
            Nodes.Clear();
            if (snapshot != null)
            {
                TreeNode rootNode = Explorer_CreateNode(Nodes, UiText.fal() + root_.SnapGroup.BasePath, root_.Tree());
                Explorer_CreateNodes(rootNode, root_.Tree());
                // Selecting the new root fires OnAfterSelect, which announces it through
                // NodeSelected.
                SelectedNode = rootNode;
            }
            else
            {
                SelectedNode = null;
                NotifyNodeSelected(null);
            }
        }

        TreeNode Explorer_CreateNode(TreeNodeCollection nodes, string text, FileSystemNode folder)
        {
            TreeNode n = nodes.Add(text);
            n.Tag = folder;
            // Index 0 is the collapsed image; OnAfterExpand and OnAfterCollapse switch between 0
            // and 1.
            n.ImageIndex = n.SelectedImageIndex = 0;
            return n;
        }
        /// <summary>
        /// Adds at most one placeholder, and only when the folder has a subdirectory. Its null Tag
        /// is what OnBeforeExpand looks for, and it makes the expand glyph appear.
        /// </summary>
        void Explorer_CreateNodes(TreeNode node, FileSystemNode folder)
        {
            if (folder.Children != null)
            {
                foreach (var child in folder.Children)
                {
                    if (child.IsDirectory())
                    {
                        node.Nodes.Add(UiText.hix());
                        break;
                    }
                }
            }
        }

        protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
        {
            base.OnBeforeExpand(e);

            // if is a stub, expand and cateogrize
            if (e.Node != null && e.Node.Nodes.Count == 1 && e.Node.Nodes[0].Tag == null)
            {
                e.Node.Nodes.Clear();
                AppendChildren((FileSystemNode)e.Node.Tag, e.Node);
            }
        }
        /// <summary>
        /// With fromActivation true, each new directory node gets only a placeholder. With false,
        /// the first level's subtrees are built right away.
        /// </summary>
        void AppendChildren(FileSystemNode folder, TreeNode node, bool fromActivation = true)
        {
            if (folder != null && folder.Children != null)
            {
                foreach (FileSystemNode child in folder.Children)
                {
                    if (child.IsDirectory())
                    {
                        TreeNode n = Explorer_CreateNode(node.Nodes, child.Name, child);
                        if (fromActivation)
                        {
                            Explorer_CreateNodes(n, child);
                        }
                        else
                        {
                            AppendChildren(child, n, true);
                        }

                        // Called after the placeholder is added, so the menu is attached to any
                        // folder that has subdirectories.
                        AddContext(n, contextMenu);
                    }
                }
            }
        }

        // from search, select up to specified node
        internal void SelectItem(FileSystemNode folder)
        {
            // Only looks among the direct children of the current selection. Calling Expand first
            // replaces a placeholder, so those children exist before the search.
            if (folder.IsDirectory())
            {
                TreeNode root = SelectedNode;
                if (root != null)
                {
                    ControlRedraw.SuspendRedraw(this);

                    root.Expand();

                    foreach (TreeNode node in root.Nodes)
                    {
                        if ((node.Tag as FileSystemNode) == folder)
                        {
                            SelectedNode = node;
                        }
                    }

                    ControlRedraw.ResumeRedraw(this);
                }
            }
        }
        // notify the current selection again
        internal void RaiseSelectionChanged() { NotifyNodeSelected(SelectedItem); }
        // select specific node
        internal void SelectPath(string path)
        {
            if (Nodes.Count == 0) { return; }

            // go back to root
            if (string.IsNullOrEmpty(path) || path == UiText.fyl() || path == UiText.ezp())
            {
                SelectedNode = Nodes[0];
                return;
            }
            // remove specifier
            if (path.StartsWith(UiText.ezp()))
            {
                path = path.Substring(UiText.ezp().Length);
            }

            // split string
            path = path.TrimEnd(new char[] { '\\' });

            // Segments are compared with node text exactly, so case must match. For example,
            // "Work\Reports\" gives ["Work","Reports"]. If "Reports" is missing, the walk stops
            // and "Work" is selected.
            string[] segments = path.Split(new string[] { "" + Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);

            if (Nodes.Count > 0)
            {
                TreeNode current = Nodes[0];
                foreach (string segment in segments)
                {
                    TreeNode found = null;
                    foreach (TreeNode n in current.Nodes)
                    {
                        if (n.Text == segment)
                        {
                            found = n;
                            break;
                        }
                    }

                    if (found == null)
                    {
                        break;
                    }
                    else
                    {
                        current = found;
                        // Expanding each found node loads its placeholder, so the next segment can
                        // be found among its real children.
                        current.Expand();
                    }
                }

                SelectedNode = current;
            }
        }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            // Placeholder nodes have no FileSystemNode tag and raise no notification.
            if (e.Node.Tag is FileSystemNode sr)
            {
                NotifyNodeSelected(sr);
                lastSelected = sr;
            }
        }

        // recall a node
        internal event EventHandler<FileEventArgs> NodeSelected;
        void DispatchState(FileEventArgs o) { NodeSelected?.Invoke(this, o); }
        void NotifyNodeSelected(FileSystemNode sr) { DispatchState(new FileEventArgs(sr)); }

        protected override void OnAfterExpand(TreeViewEventArgs e)
        {
            base.OnAfterExpand(e);
            e.Node.ImageIndex = e.Node.SelectedImageIndex = 1;
        }

        protected override void OnAfterCollapse(TreeViewEventArgs e)
        {
            base.OnAfterCollapse(e);
            e.Node.ImageIndex = e.Node.SelectedImageIndex = 0;
        }

        void Tree_OnMenu_Expand(object s, EventArgs a)
        {
            if (SelectedNode != null)
            {
                ControlRedraw.SuspendRedraw(this);

                // Each node that ExpandAll opens fires OnBeforeExpand, so placeholders are
                // replaced level by level and the whole directory subtree gets built.
                SelectedNode.ExpandAll();
                SelectedNode.EnsureVisible();
                EnsureScrollbarVisibility();

                ControlRedraw.ResumeRedraw(this);
            }
        }
        void Tree_OnMenu_Collapse(object s, EventArgs a)
        {
            if (SelectedNode != null)
            {
                ControlRedraw.SuspendRedraw(this);

                // Passing false collapses all descendants as well as this node.
                SelectedNode.Collapse(false);
                SelectedNode.EnsureVisible();
                EnsureScrollbarVisibility();

                ControlRedraw.ResumeRedraw(this);
            }
        }

        // mouse down, focus
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Right)
            {
                TreeNode node = GetNodeAt(e.Location);
                if (node != null)
                {
                    SelectedNode = node;
                }
            }
        }

        void EnsureScrollbarVisibility() { SendMessage(Handle, WM_HSCROLL, SB_LEFT, 0); }

        enum NodeState
        {
            Collapsed,
            Expanded
        }
    }
}
