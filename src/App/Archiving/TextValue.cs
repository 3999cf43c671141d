namespace App.Archiving
{
	/// <summary>
	/// Holds a text value.
	/// </summary>
	internal class TextValue
	{
		private readonly string text = string.Empty;

		/// <summary>
		/// Constructor.
		/// </summary>
		internal TextValue(string text)
		{
			// A null argument replaces the empty default.
			this.text = text;
		}

		/// <summary>
		/// Gets the text.
		/// </summary>
		internal string GetText()
		{
			return text;
		}
	}
}
