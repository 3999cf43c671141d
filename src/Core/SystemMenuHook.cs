/*
 * Adds custom entries to a form's window menu and runs the matching action when one is chosen.
 * Entries added before the window handle exists are queued in additions and appended when
 * HandleCreated fires; after that they are appended at once. Command ids are handed out from 1
 * upward, and actionMap keeps each action at index id - 1. Nothing runs unless the owning form
 * passes its window messages to HandleMessage.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Core
{
    internal class SystemMenuHook
    {
        // user32's system menu is not answered under Mono; the calls go to the stand-in NativeSystemMenu.
        private static IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert) => NativeSystemMenu.GetSystemMenu(hWnd, bRevert);
        private static bool AppendMenu(IntPtr hMenu, int wFlags, int wIDNewItem, string lpNewItem) => NativeSystemMenu.AppendMenu(hMenu, wFlags, wIDNewItem, lpNewItem);
        private static bool InsertMenu(IntPtr hMenu, int wPosition, int wFlags, int wIDNewItem, string lpNewItem) => NativeSystemMenu.InsertMenu(hMenu, wPosition, wFlags, wIDNewItem, lpNewItem);

        /// <summary>
        /// WM_SYSCOMMAND carries the chosen item's id in WParam.
        /// </summary>
        const int WM_SYSCOMMAND = 0x112;
        const int MF_STRING = 0x0;
        const int MF_SEPARATOR = 0x800;
        private class MenuItemEntry
        {
            private int id;
            private string text;
            private Action action;
            private bool isSeparator;

            internal int GetId()
            {
                return id;
            }

            internal void SetId(int value)
            {
                id = value;
            }

            internal string GetText()
            {
                return text;
            }

            internal void SetText(string value)
            {
                text = value;
            }

            internal Action GetAction()
            {
                return action;
            }

            internal void SetAction(Action value)
            {
                action = value;
            }

            internal bool GetIsSeparator()
            {
                return isSeparator;
            }

            internal void SetIsSeparator(bool value)
            {
                isSeparator = value;
            }
        }

        private Form form;
        private IntPtr hmenu_sys;
        /// <summary>
        /// Last id handed out; it also sets the upper bound on the ids HandleSysCommand accepts.
        /// </summary>
        private int lastCommandId;
        private System.Collections.Generic.List<Action> actionMap =
              new System.Collections.Generic.List<Action>();
        /// <summary>
        /// Null unless entries were queued before the handle existed; it is set back to null after
        /// they are installed.
        /// </summary>
        private System.Collections.Generic.List<MenuItemEntry> additions;

        internal SystemMenuHook(Form f)
        {
            form = f;
            if (!f.IsHandleCreated)
            {
                f.HandleCreated += OnHandleCreated;
            }
            else
            {
                // The handle already exists, so the entries are installed now; the null arguments
                // are never read.
                OnHandleCreated(null, null);
            }
        }

        internal void AddMenuItem(string label, Action proc, bool separatorAboveID)
        {
            // Pre-increment makes the first id 1, which leaves 0 for separators.
            var id = ++lastCommandId; //unique value
            if (!form.IsHandleCreated)
            {
                if (additions == null)
                {
                    additions = new System.Collections.Generic.List<MenuItemEntry>();
                }
                var entry = new MenuItemEntry();
                entry.SetId(id);
                entry.SetText(label);
                entry.SetAction(proc);
                entry.SetIsSeparator(separatorAboveID);
                additions.Add(entry);
            }
            else
            {
                if (separatorAboveID)
                {
                    AppendMenu(hmenu_sys, MF_SEPARATOR, 0, null);
                }
                AppendMenu(hmenu_sys, MF_STRING, id, label);
            }
            // This runs in both branches, so an action's index matches its id whether the entry
            // was queued or appended. For example, the third call stores its action at index 2.
            actionMap.Add(proc); //the action for menu id n is at index n - 1
        }

        internal void HandleMessage(ref Message msg)
        {
            if (msg.Msg == WM_SYSCOMMAND)
            {
                HandleSysCommand(ref msg);
            }
        }

        private void OnHandleCreated(object sender, EventArgs e)
        {
            // Detaching means installation happens once; a handle created again later does not run
            // it a second time.
            form.HandleCreated -= OnHandleCreated;
            InstallMenuItems();
        }

        internal void InstallMenuItems()
        {
            hmenu_sys = GetSystemMenu(form.Handle, false);
            if (additions != null)
            {
                foreach (MenuItemEntry entry in additions)
                {
                    // The separator goes in just before its item, the same order AddMenuItem uses
                    // when it appends directly.
                    if (entry.GetIsSeparator()) { AppendMenu(hmenu_sys, MF_SEPARATOR, 0, null); }
                    AppendMenu(hmenu_sys, MF_STRING, entry.GetId(), entry.GetText());
                }
                // Cleared so that a later call does not append the queued entries a second time.
                additions = null;
            }
        }

        private void HandleSysCommand(ref Message msg)
        {
            long command = msg.WParam.ToInt64();
            // Ids outside 1..lastCommandId are ignored, so other system commands get no action
            // here. Id 2, for example, runs actionMap[1].
            if (command > 0 && command <= lastCommandId)
            {
                actionMap[(int)command - 1].Invoke();
            }
        }
    }
}
