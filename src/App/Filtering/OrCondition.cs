/*
 * Logical OR node of a parsed rule, built by RuleParser when an Or token joins two terms.
 */
using App.Archiving;
using Core;

namespace App.Filtering
{
    internal class OrCondition : Condition
    {
        internal Condition Left;
        internal Condition Right;
        internal OrCondition(Condition left, Condition right)
        {
            Left = left;
            Right = right;
        }
        internal override bool Evaluate(VariableResolver resolver)
        {
            // Short-circuits, so Right is skipped for a file once Left is true.
            return Left.Evaluate(resolver) || Right.Evaluate(resolver);
        }
        internal override TriState EvaluateTri(VariableResolver resolver)
        {
            // Both sides are always evaluated; the result is Unknown unless one side is True or
            // both are False.
            return Left.EvaluateTri(resolver) | Right.EvaluateTri(resolver);
        }
        internal override string Describe(string prefix)
        {
            return prefix + a.UiText.hpo() + Left.Describe(a.UiText.epi()) + a.UiText.hpu() + Right.Describe(a.UiText.epi()) + a.UiText.hpp();
        }
        internal override void Accept(RuleVisitor visitor)
        {
            // Pre-order walk: this node, then Left, then Right.
            base.Accept(visitor);
            Left.Accept(visitor);
            Right.Accept(visitor);
        }
    }
}
