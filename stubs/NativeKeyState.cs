// Stand-in for user32 GetKeyState (Windows only): answers from Control.ModifierKeys and Control.IsKeyLocked.
using System.Windows.Forms;

namespace Core
{
    internal static class NativeKeyState
    {
        /// <summary>
        /// Same bits as GetKeyState: the high bit when the key is down, the low bit when it is toggled.
        /// </summary>
        internal static short GetKeyState(int virtualKey)
        {
            Keys key = (Keys)virtualKey;
            Keys modifier = key == Keys.ShiftKey ? Keys.Shift : key == Keys.ControlKey ? Keys.Control : key == Keys.Menu ? Keys.Alt : Keys.None;
            bool down = modifier != Keys.None && (Control.ModifierKeys & modifier) != 0;
            bool toggled = (key == Keys.CapsLock || key == Keys.NumLock || key == Keys.Scroll) && Control.IsKeyLocked(key);
            return (short)((down ? -32768 : 0) | (toggled ? 1 : 0));
        }
    }
}
