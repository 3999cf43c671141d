/*
 * Immutable snapshot of one key: which key, whether it was held down and whether its toggle was
 * on. Empty gives Keys.None with both flags false.
 */
using System.Windows.Forms;

namespace Core
{
	internal struct KeyState
	{
		private readonly Keys key;

		private readonly bool isDown;

		private readonly bool isToggled;

		internal KeyState(Keys key, bool isDown, bool isToggled)
		{
			this.key = key;
			this.isDown = isDown;
			this.isToggled = isToggled;
		}

		internal static KeyState Empty()
		{
			return new KeyState(Keys.None, false, false);
		}

		public Keys GetKey()
		{
			return this.key;
		}

		public bool IsDown()
		{
			return this.isDown;
		}

		public bool IsToggled()
		{
			return this.isToggled;
		}
	}
}
