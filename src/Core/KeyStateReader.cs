using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Core
{
	internal class KeyStateReader
	{
		private KeyStateReader()
		{
		}

		internal static KeyState ReadKeyState(Keys key)
		{
			// GetKeyState sets the high bit when the key is down and the low bit when toggled. On
			// little-endian Windows, byte 1 is the high byte and byte 0 the low byte, whose 0x80
			// also stands while the key is down, so only its bit 0 tells the toggle.
			byte[] bytes = System.BitConverter.GetBytes(NativeKeyState.GetKeyState((int)key));
			bool isToggled = (bytes[0] & 1) != 0;
			bool isDown = bytes[1] > 0;
			return new KeyState(key, isDown, isToggled);
		}
	}
}
