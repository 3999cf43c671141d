/*
 * Criterion naming a variable, keeping the leading '$' that Tokenize leaves in place. Each
 * ResolveValue call looks the name up through the resolver's ResolveText, and AppendTo writes the
 * name after UiText.fto().
 */
using App.Archiving;
using Core;
using a;

namespace App.Filtering
{
	internal class VariableCriterion : Criterion
	{
		private string variableName = UiText.fjk();

		internal VariableCriterion(string name)
		{
			variableName = name;
		}

		internal override string ResolveValue(VariableResolver resolver)
		{
			return resolver.ResolveText(variableName);
		}

		internal string GetVariableName()
		{
			return variableName;
		}

		internal override string AppendTo(string text)
		{
			return text + UiText.fto() + variableName;
		}
	}
}
