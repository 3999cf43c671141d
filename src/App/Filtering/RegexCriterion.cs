/*
 * Criterion built by SearchParser for the right side of a Matches condition, holding the pattern
 * text and the Regex compiled from it. ResolveValue always throws NotSupportedException, so
 * matching has to go through Pattern, and AppendTo writes the pattern text the same way a quoted
 * phrase is written.
 */
using System;
using System.Text.RegularExpressions;
using App.Archiving;
using Core;
using a;

namespace App.Filtering
{
	internal class RegexCriterion : Criterion
	{
		internal string PatternText = string.Empty;

		internal Regex Pattern;

		internal RegexCriterion(string patternText, Regex pattern)
		{
			PatternText = patternText;
			Pattern = pattern;
		}

		internal override string ResolveValue(VariableResolver resolver)
		{
			throw new NotSupportedException();
		}

		internal override string AppendTo(string text)
		{
			return text + UiText.ica() + PatternText + UiText.etx();
		}
	}
}
