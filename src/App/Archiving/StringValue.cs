namespace App.Archiving
{
	/// <summary>
	/// Holds a string value.
	/// </summary>
	internal class StringValue
	{
		private readonly string value = string.Empty;

		/// <summary>
		/// Constructor.
		/// </summary>
		internal StringValue(string value)
		{
			// A null argument replaces the empty default.
			this.value = value;
		}

		/// <summary>
		/// Gets the value.
		/// </summary>
		internal string GetValue()
		{
			return value;
		}
	}
}
