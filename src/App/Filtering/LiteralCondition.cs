/*
 * Leaf condition holding bare text: it never matches a file and is always Unknown for a snapshot.
 * On its own it therefore neither selects files nor excludes a snapshot.
 */
using App.Archiving;
using Core;
using System.Linq;

namespace App.Filtering
{
    internal class LiteralCondition : Condition
    {
        private string text = a.UiText.epi();
        internal LiteralCondition(string value)
        {
            text = value;
        }
        internal override bool Evaluate(VariableResolver resolver)
        {
            return false;
        }
        internal override TriState EvaluateTri(VariableResolver resolver)
        {
            return new TriState(TriState.TriStateValue.Unknown);
        }
        internal override string Describe(string prefix)
        {
            // Text containing a space is wrapped in the UiText.ftg() text so the description reads
            // as one item.
            return prefix + (text.Contains(' ') ? a.UiText.ftg() + text + a.UiText.ftg() : text);
        }
        internal override void Accept(RuleVisitor visitor)
        {
            base.Accept(visitor);
        }
    }
}
