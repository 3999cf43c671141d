using a;
namespace App.Archiving
{
	/// <summary>
	/// A lexical unit of a search expression. Text is set only for variables and quoted phrases.
	/// </summary>
	internal class SearchToken
	{
		internal Stage Kind;

		internal string Text;

		internal SearchToken(Stage kind)
		{
			Kind = kind;
		}

		internal SearchToken(Stage kind, string text)
		{
			Kind = kind;
			Text = text;
		}

		/// <summary>
		/// Unknown kinds fall back to the default text set just above.
		/// </summary>
		internal static string KindToKeyword(Stage kind)
		{
			string result = UiText.epi();
			switch (kind)
			{
			case Stage.Equal:
				result = UiText.fgr();
				break;
			case Stage.NotEqual:
				result = UiText.fgs();
				break;
			case Stage.Variable:
				result = UiText.fgw();
				break;
			case Stage.Quoted:
				result = UiText.flm();
				break;
			case Stage.Contains:
				result = UiText.fln();
				break;
			case Stage.StartsWith:
				result = UiText.flo();
				break;
			case Stage.EndsWith:
				result = UiText.flp();
				break;
			case Stage.Matches:
				result = UiText.flq();
				break;
			}
			return result;
		}

		public override string ToString()
		{
			if (!string.IsNullOrEmpty(Text))
			{
				return string.Format(UiText.fgx(), KindToKeyword(Kind), Text);
			}
			return KindToKeyword(Kind);
		}
	}
}
