/*
 * Abstract rule condition with three parts: a boolean test per file, a tri-state test per
 * snapshot, and a text description.
 */
using App.Archiving;

namespace Core
{
    internal abstract class Condition : RuleNode
    {
        internal abstract bool Evaluate(VariableResolver resolver);
        internal abstract TriState EvaluateTri(VariableResolver resolver);
        internal abstract string Describe(string prefix);
    }
}
