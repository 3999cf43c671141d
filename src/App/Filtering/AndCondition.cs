/*
 * Logical AND node of a parsed rule, built by RuleParser when an And token joins two terms.
 */
using App.Archiving;
using Core;

namespace App.Filtering
{
    internal class AndCondition : Condition
    {
        internal Condition Left;
        internal Condition Right;
        internal AndCondition(Condition left, Condition right)
        {
            Left = left;
            Right = right;
        }
        internal override bool Evaluate(VariableResolver resolver)
        {
            // Short-circuits, so Right is not evaluated for a file once Left is false.
            return Left.Evaluate(resolver) && Right.Evaluate(resolver);
        }
        internal override TriState EvaluateTri(VariableResolver resolver)
        {
            // The overloaded & does not short-circuit, so both sides are evaluated for the
            // snapshot pre-check.
            return Left.EvaluateTri(resolver) & Right.EvaluateTri(resolver);
        }
        internal override string Describe(string prefix)
        {
            return prefix + a.UiText.hpr() + Left.Describe(a.UiText.epi()) + a.UiText.hps() + Right.Describe(a.UiText.epi()) + a.UiText.hpt();
        }
        internal override void Accept(RuleVisitor visitor)
        {
            // Visits this node before its children, giving a pre-order walk.
            base.Accept(visitor);
            Left.Accept(visitor);
            Right.Accept(visitor);
        }
    }
}
