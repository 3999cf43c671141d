/*
 * Base for one side of a condition: subclasses supply a resolved string value and a text form.
 */
using App.Archiving;

namespace Core
{
	internal abstract class Criterion : RuleNode
	{
		internal abstract string ResolveValue(VariableResolver resolver);

		internal abstract string AppendTo(string text);
	}
}
