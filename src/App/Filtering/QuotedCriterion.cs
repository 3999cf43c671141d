/*
 * Criterion holding a literal phrase from a quoted token. It resolves to that phrase whatever the
 * resolver, and it appends the phrase between UiText.ica() and UiText.etx().
 */
using App.Archiving;
using Core;
using a;

namespace App.Filtering
{
	internal class QuotedCriterion : Criterion
	{
		internal string Phrase = UiText.epi();

		internal QuotedCriterion(string phrase)
		{
			Phrase = phrase;
		}

		internal override string ResolveValue(VariableResolver resolver)
		{
			return Phrase;
		}

		internal override string AppendTo(string text)
		{
			return text + UiText.ica() + Phrase + UiText.etx();
		}
	}
}
