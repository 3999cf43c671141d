/*
 * One lexical unit of a search expression, produced by SearchParser.Tokenize. Operator tokens
 * carry only a kind, while Variable and Quoted tokens also carry their text; ToString renders
 * either form for syntax-error messages.
 */
using a;
namespace App.Archiving
{
	internal class SearchToken
	{
		internal SearchTokenKind Kind;

		internal string Text;

		internal SearchToken(SearchTokenKind kind)
		{
			Kind = kind;
		}

		internal SearchToken(SearchTokenKind kind, string text)
		{
			Kind = kind;
			Text = text;
		}

		/// <summary>
		/// Returns, for each operator kind, the same UiText keyword that Tokenize matches, so an
		/// operator token prints back as its keyword. Any kind not listed yields UiText.epi().
		/// </summary>
		internal static string KindToKeyword(SearchTokenKind kind)
		{
			string result = UiText.epi();
			switch (kind)
			{
			case SearchTokenKind.Equal:
				result = UiText.fgr();
				break;
			case SearchTokenKind.NotEqual:
				result = UiText.fgs();
				break;
			case SearchTokenKind.Variable:
				result = UiText.fgw();
				break;
			case SearchTokenKind.Quoted:
				result = UiText.flm();
				break;
			case SearchTokenKind.Contains:
				result = UiText.fln();
				break;
			case SearchTokenKind.StartsWith:
				result = UiText.flo();
				break;
			case SearchTokenKind.EndsWith:
				result = UiText.flp();
				break;
			case SearchTokenKind.Matches:
				result = UiText.flq();
				break;
			}
			return result;
		}

		public override string ToString()
		{
			// Text is null for operator tokens and empty for an empty quoted phrase, and both
			// cases print as the bare keyword.
			if (!string.IsNullOrEmpty(Text))
			{
				return string.Format(UiText.fgx(), KindToKeyword(Kind), Text);
			}
			return KindToKeyword(Kind);
		}
	}
}
