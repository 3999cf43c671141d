/*
 * Turns a one-line search expression into a TextCondition. Parse trims the text and splits it into
 * SearchToken objects with the recursive Tokenize. ParseCondition then requires exactly one
 * comparison operator and turns the single token on each side of it into a Criterion through
 * ParseCriterion. For the Matches operator it also compiles the right-hand quoted text into a
 * Regex. Every problem goes through ThrowSyntaxError, which always throws a SyntaxException
 * listing the tokens involved, so a caller never receives a partly built condition. The token list
 * is shared by these methods and is emptied as it is consumed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using App.Filtering;
using Core;
using a;

namespace App.Archiving
{
	internal static class SearchParser
	{
		internal const char QuoteChar = '"';

		/// <summary>
		/// Returns null for a null, empty or whitespace-only expression; otherwise it either
		/// returns a condition or throws SyntaxException. ignoreCase is passed on both to the
		/// TextCondition and to any compiled Regex.
		/// </summary>
		internal static TextCondition Parse(string expression, bool ignoreCase)
		{
			TextCondition result = null;
			if (!string.IsNullOrWhiteSpace(expression))
			{
				List<SearchToken> tokens = new List<SearchToken>();
				Tokenize(expression, tokens);
				result = ParseCondition(tokens, ignoreCase);
				// ParseCondition clears the list once it has built a condition, so a token still
				// present here means some input was left unused.
				if (tokens.Count > 0)
				{
					ThrowSyntaxError(UiText.fgy(), tokens);
				}
			}
			return result;
		}

		/// <summary>
		/// Example: tokens [Variable, Contains, Quoted] have the operator at index 1, so the left
		/// side is GetRange(0, 1) and the right side is GetRange(2, 3 - 1 - 1), one token each.
		/// </summary>
		private static TextCondition ParseCondition(List<SearchToken> tokens, bool ignoreCase)
		{
			TextCondition result = null;
			if (tokens.Count > 0)
			{
				int operatorCount = 0;
				SearchToken operatorToken = null;
				int operatorIndex = 0;
				// Counts every operator-kind token but keeps only the position of the last one,
				// which is enough because any count other than one is rejected below.
				for (int i = 0; i < tokens.Count; i++)
				{
					SearchToken token = tokens[i];
					if (token.Kind == SearchTokenKind.Equal || token.Kind == SearchTokenKind.NotEqual || token.Kind == SearchTokenKind.Contains || token.Kind == SearchTokenKind.StartsWith || token.Kind == SearchTokenKind.EndsWith || token.Kind == SearchTokenKind.Matches)
					{
						operatorCount++;
						operatorToken = token;
						operatorIndex = i;
					}
				}
				if (operatorCount == 0)
				{
					ThrowSyntaxError(UiText.fhb(), tokens);
				}
				if (operatorCount > 1)
				{
					ThrowSyntaxError(UiText.fhc(), tokens);
				}
				// GetRange returns new lists, so the clearing done inside ParseCriterion leaves
				// tokens intact for the error messages that follow.
				List<SearchToken> leftTokens = tokens.GetRange(0, operatorIndex);
				List<SearchToken> rightTokens = tokens.GetRange(operatorIndex + 1, tokens.Count - operatorIndex - 1);
				Criterion left = ParseCriterion(leftTokens);
				Criterion right = ParseCriterion(rightTokens);
				// A side with no tokens yields null, as when the expression starts or ends with
				// the operator.
				if (left == null)
				{
					ThrowSyntaxError(UiText.fhe() + operatorToken.ToString(), tokens);
				}
				if (right == null)
				{
					ThrowSyntaxError(UiText.fhf() + operatorToken.ToString(), tokens);
				}
				// Matches accepts only a quoted pattern on the right; a variable there is a syntax
				// error.
				if (operatorToken.Kind == SearchTokenKind.Matches)
				{
					if (right is QuotedCriterion quoted)
					{
						Regex regex = null;
						// An invalid pattern makes the Regex constructor throw, and the failure is
						// reported as a syntax error quoting the pattern. Because ThrowSyntaxError
						// never returns, regex is non-null when the RegexCriterion is built.
						try
						{
							regex = new Regex(quoted.Phrase, ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None);
						}
						catch (Exception)
						{
							ThrowSyntaxError(UiText.flr() + quoted.Phrase, tokens);
						}
						right = new RegexCriterion(quoted.Phrase, regex);
					}
					else
					{
						ThrowSyntaxError(UiText.fls() + operatorToken.ToString(), tokens);
					}
				}
				result = new TextCondition(left, operatorToken.Kind, right, ignoreCase);
				// Emptying the list tells Parse that every token was consumed.
				tokens.Clear();
			}
			return result;
		}

		/// <summary>
		/// Accepts exactly one Variable or Quoted token. An empty list returns null, while more
		/// than one token, or a token of any other kind, throws. The list is cleared before
		/// returning.
		/// </summary>
		private static Criterion ParseCriterion(List<SearchToken> tokens)
		{
			Criterion result = null;
			if (tokens.Count == 1)
			{
				if (tokens[0].Kind == SearchTokenKind.Variable)
				{
					result = new VariableCriterion(tokens[0].Text);
				}
				else if (tokens[0].Kind == SearchTokenKind.Quoted)
				{
					result = new QuotedCriterion(tokens[0].Text);
				}
				else
				{
					ThrowSyntaxError(string.Format(UiText.fhl(), tokens[0]), tokens);
				}
			}
			else if (tokens.Count > 1)
			{
				ThrowSyntaxError(UiText.flt(), tokens);
			}
			tokens.Clear();
			return result;
		}

		/// <summary>
		/// Starts from UiText.epi() and adds UiText.fhm() before each token's ToString(), except
		/// while the text built so far still equals that starting value, so the separator falls
		/// only between tokens.
		/// </summary>
		internal static string JoinTokens(List<SearchToken> tokens)
		{
			string text = UiText.epi();
			foreach (SearchToken item in tokens)
			{
				if (text != UiText.epi())
				{
					text += UiText.fhm();
				}
				text += item.ToString();
			}
			return text;
		}

		/// <summary>
		/// Always throws, and callers rely on this because the code after each call assumes the
		/// failed check passed. The token listing is appended only when tokens is non-empty.
		/// </summary>
		private static void ThrowSyntaxError(string message, List<SearchToken> tokens)
		{
			string text = string.Format(UiText.fhn(), message);
			if (tokens != null && tokens.Count > 0)
			{
				text += string.Format(UiText.fho(), JoinTokens(tokens));
			}
			throw new SyntaxException(text);
		}

		/// <summary>
		/// Characters allowed after the '$' of a variable name: letters, digits, and any character
		/// in UiText.ezp().
		/// </summary>
		private static bool IsNameChar(char c)
		{
			return char.IsLetterOrDigit(c) || UiText.ezp().Contains(c);
		}

		/// <summary>
		/// Consumes one token from the front of the trimmed text and recurses on the rest, so the
		/// recursion depth equals the token count. The first matching branch wins, which means
		/// branch order decides between keywords that share a prefix. Keywords are matched as
		/// prefixes, with no separator required after them.
		/// </summary>
		private static void Tokenize(string expression, List<SearchToken> tokens)
		{
			if (string.IsNullOrWhiteSpace(expression))
			{
				return;
			}
			string text = expression.Trim();
			// Variable names keep their leading '$'. A lone '$' is an error, while '$' followed by
			// a space or a non-name character yields the name "$".
			if (text[0] == '$')
			{
				if (text.Length < 2)
				{
					ThrowSyntaxError(UiText.fgz(), tokens);
				}
				int end = 1;
				while (end < text.Length && !char.IsWhiteSpace(text[end]) && IsNameChar(text[end]))
				{
					end++;
				}
				string name = text.Substring(0, end);
				tokens.Add(new SearchToken(SearchTokenKind.Variable, name));
				Tokenize(text.Substring(name.Length), tokens);
			}
			else if (text[0] == '"')
			{
				// end is the index of the closing quote in text, or 0 when there is none, which is
				// rejected. For "ab" x, Substring(1) finds the quote at 2, so end = 3, the phrase
				// is Substring(1, 2) = ab, and recursion continues from index 4. A phrase can
				// therefore never contain the quote character.
				int end = text.Substring(1).IndexOf('"') + 1;
				if (text.Length < 2 || end < 1)
				{
					ThrowSyntaxError(UiText.flu(), tokens);
				}
				string phrase = text.Substring(1, end - 1);
				tokens.Add(new SearchToken(SearchTokenKind.Quoted, phrase));
				Tokenize(text.Substring(end + 1), tokens);
			}
			else if (text.StartsWith(UiText.fgr()))
			{
				tokens.Add(new SearchToken(SearchTokenKind.Equal));
				Tokenize(text.Substring(UiText.fgr().Length), tokens);
			}
			else if (text.StartsWith(UiText.fgs()))
			{
				tokens.Add(new SearchToken(SearchTokenKind.NotEqual));
				Tokenize(text.Substring(UiText.fgs().Length), tokens);
			}
			else if (text.ToLower().StartsWith(UiText.fln()))
			{
				tokens.Add(new SearchToken(SearchTokenKind.Contains));
				Tokenize(text.Substring(UiText.fln().Length), tokens);
			}
			else if (text.ToLower().StartsWith(UiText.flo()))
			{
				tokens.Add(new SearchToken(SearchTokenKind.StartsWith));
				Tokenize(text.Substring(UiText.flo().Length), tokens);
			}
			else if (text.ToLower().StartsWith(UiText.flp()))
			{
				tokens.Add(new SearchToken(SearchTokenKind.EndsWith));
				Tokenize(text.Substring(UiText.flp().Length), tokens);
			}
			else
			{
				// Any other leading text is rejected directly with a SyntaxException naming the
				// unparsed remainder, without the token listing that ThrowSyntaxError adds.
				if (!text.ToLower().StartsWith(UiText.flq()))
				{
					throw new SyntaxException(string.Format(UiText.flv(), text));
				}
				tokens.Add(new SearchToken(SearchTokenKind.Matches));
				Tokenize(text.Substring(UiText.flq().Length), tokens);
			}
		}
	}
}
