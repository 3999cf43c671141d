/*
 * Adds extra items to a form's window (system) menu through user32 and runs an Action when one is
 * chosen. Items added before the form has a window handle are cached and appended once the handle
 * exists; afterwards they are appended at once. Each item gets an id that also picks its Action
 * from a list, and WM_SYSCOMMAND messages must be passed to InternalWndProc for any Action to run.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Collections.Generic;

namespace DriveSnap
{
    /// <summary>
    /// Adds custom items of type Action to a form's system menu and runs them when chosen.
    /// </summary>
    public class SystemMenu
    {
        private const int MF_SEPARATOR = 0x800;
        private const int MF_STRING = 0;
        private const int WM_SYSCOMMAND = 0x112;

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool AppendMenu(IntPtr hMenu, int uFlags, int uIDNewItem, string lpNewItem);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool InsertMenu(IntPtr hMenu, int uPosition, int uFlags, int uIDNewItem, string lpNewItem);

        private Form form;
        private IntPtr systemMenuHandle;
        /// <summary>
        /// Last id handed out; ids start at 1, and item n's Action is delegates[n - 1].
        /// </summary>
        private int id = 0;
        private List<Action> delegates = new List<Action>();

        private class Item
        {
            public int ID { get; set; }
            public string Title { get; set; }
            public Action Delegate { get; set; }
            public bool BeginGroup { get; set; }
        }

        private List<Item> itemCache;

        public SystemMenu(Form form)
        {
            this.form = form;
            if (!form.IsHandleCreated)
                form.HandleCreated += handleCreated;
            else handleCreated(null, null);
        }

        internal void AddMenuItemInternal(string title, Action @delegate, bool beginGroup)
        {
            // Pre-increment makes the first id 1, so 0 stays free for separators.
            int nextId = ++id;

            // Before the form handle is created, cache all the menu items to add when the handle *is* created
            if (!form.IsHandleCreated)
            {
                if (itemCache == null) itemCache = new List<Item>();

                // The id is fixed now, so cached items keep the same id-to-Action mapping later.
                itemCache.Add(new Item() { ID = nextId, Title = title, Delegate = @delegate, BeginGroup = beginGroup });
            }
            else
            {
                if (beginGroup)
                {
                    //Separator before the item
                    AppendMenu(systemMenuHandle, MF_SEPARATOR, 0, null);
                }

                AppendMenu(systemMenuHandle, MF_STRING, nextId, title);
            }

            // Added in both branches, so delegates.Count always equals id and the index lookup
            // holds.
            delegates.Add(@delegate);
        }

        internal void InternalWndProc(ref Message m)
        {
            if (m.Msg == WM_SYSCOMMAND)
            {
                HandleMenuSysCommand(ref m);
            }
        }

        void handleCreated(object sender, EventArgs e)
        {
            // Unsubscribing means the cache is appended only once; when called directly, removing
            // an unattached handler does nothing.
            form.HandleCreated -= handleCreated;

            AddMenus();
        }

        internal void AddMenus()
        {
            // Passing false asks Windows for the menu to modify, not a reset to the default.
            systemMenuHandle = GetSystemMenu(form.Handle, false);

            if (itemCache != null)
            {
                foreach (var item in itemCache)
                {
                    if (item.BeginGroup)
                    {
                        // Separator before the item
                        AppendMenu(systemMenuHandle, MF_SEPARATOR, 0, null);
                    }

                    AppendMenu(systemMenuHandle, MF_STRING, item.ID, item.Title);
                }

                // Clearing the cache stops the items from being appended twice.
                itemCache = null;
            }
        }

        private void HandleMenuSysCommand(ref Message m)
        {
            // Only wParam values from 1 to id belong to added items; all other system commands are
            // ignored. For example, wParam 3 runs delegates[2].
            if (m.WParam.ToInt64() > 0 && m.WParam.ToInt64() <= id)
            {
                delegates[m.WParam.ToInt32() - 1]();
            }
        }
    }
}
