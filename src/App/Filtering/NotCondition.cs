/*
 * Negation node created by RuleParser for a Not token; it inverts one operand in both the boolean
 * and the tri-state form.
 */
using App.Archiving;
using Core;

namespace App.Filtering
{
    internal class NotCondition : Condition
    {
        internal Condition Operand;
        internal NotCondition(Condition operand)
        {
            Operand = operand;
        }
        internal override bool Evaluate(VariableResolver resolver)
        {
            return !Operand.Evaluate(resolver);
        }
        internal override TriState EvaluateTri(VariableResolver resolver)
        {
            // Through TriState's operator an Unknown operand stays Unknown, so negation never
            // turns an undecided snapshot into a False one.
            return !Operand.EvaluateTri(resolver);
        }
        internal override string Describe(string prefix)
        {
            return prefix + a.UiText.hpv() + Operand.Describe(a.UiText.epi()) + a.UiText.hpw();
        }
        internal override void Accept(RuleVisitor visitor)
        {
            // Pre-order walk: this node, then the operand.
            base.Accept(visitor);
            Operand.Accept(visitor);
        }
    }
}
