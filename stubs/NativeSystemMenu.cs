// Stand-in for the user32 system-menu calls GetSystemMenu, AppendMenu and InsertMenu, which Mono does not answer: it records the items.
using System;
using System.Collections.Generic;

namespace Core
{
    internal static class NativeSystemMenu
    {
        /// <summary>
        /// The recorded items of each window's menu: command id and text (null for a separator).
        /// </summary>
        internal static readonly Dictionary<IntPtr, List<KeyValuePair<int, string>>> Menus =
            new Dictionary<IntPtr, List<KeyValuePair<int, string>>>();

        /// <summary>
        /// The window handle stands for its menu; bRevert drops the recorded items and returns zero, as user32 does.
        /// </summary>
        internal static IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert)
        {
            if (bRevert)
            {
                Menus.Remove(hWnd);
                return IntPtr.Zero;
            }
            if (!Menus.ContainsKey(hWnd))
            {
                Menus[hWnd] = new List<KeyValuePair<int, string>>();
            }
            return hWnd;
        }

        internal static bool AppendMenu(IntPtr hMenu, int wFlags, int wIDNewItem, string lpNewItem)
        {
            return InsertMenu(hMenu, -1, wFlags, wIDNewItem, lpNewItem);
        }

        /// <summary>
        /// A position outside the list appends.
        /// </summary>
        internal static bool InsertMenu(IntPtr hMenu, int wPosition, int wFlags, int wIDNewItem, string lpNewItem)
        {
            List<KeyValuePair<int, string>> items;
            if (!Menus.TryGetValue(hMenu, out items))
            {
                return false;
            }
            if (wPosition < 0 || wPosition > items.Count)
            {
                wPosition = items.Count;
            }
            items.Insert(wPosition, new KeyValuePair<int, string>(wIDNewItem, lpNewItem));
            return true;
        }
    }
}
