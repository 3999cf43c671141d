/*
 * Evaluates a comparison between two sums of terms against a VariableResolver, in two-valued and
 * three-valued forms, renders it as text and passes a RuleVisitor over its terms. Evaluate
 * resolves every term through the resolver and compares the totals, and EvaluateTri wraps
 * Evaluate.
 */
using System.Collections.Generic;
using System.Linq;
using App.Archiving;
using Core;
using a;

namespace App.Filtering
{
    /// <summary>
    /// Compares the sums of two lists of numeric terms; built by FormulaParser for a bracketed
    /// term without a quote.
    /// </summary>
    internal class ComparisonCondition : Condition
    {
        internal List<VariableReference> Left;
        internal string Operator;
        internal List<VariableReference> Right;

        internal ComparisonCondition(List<VariableReference> left, string oper, List<VariableReference> right)
        {
            Left = left;
            Operator = oper;
            Right = right;
        }

        /// <summary>
        /// Each side's terms are added up, so an empty list counts as 0; the operator text is then
        /// matched against the UiText values in turn.
        /// </summary>
        internal override bool Evaluate(VariableResolver resolver)
        {
            double left = Left.Sum(term => term.Resolve(resolver));
            double right = Right.Sum(term => term.Resolve(resolver));
            if (Operator == UiText.fgr())
            {
                return left == right;
            }
            if (Operator == UiText.fgs())
            {
                return left != right;
            }
            if (Operator == UiText.FormulaLess())
            {
                return left < right;
            }
            if (Operator == UiText.FormulaLessOrEqual())
            {
                return left <= right;
            }
            if (Operator == UiText.FormulaGreater())
            {
                return left > right;
            }
            // Fallback: an operator text matching none of the five above compares with >=.
            return left >= right;
        }

        /// <summary>
        /// A variable the resolver cannot answer at this level gives Unknown, as in TextCondition.
        /// </summary>
        internal override TriState EvaluateTri(VariableResolver resolver)
        {
            try
            {
                return new TriState(Evaluate(resolver) ? TriState.TriStateValue.True : TriState.TriStateValue.False);
            }
            catch (EvaluationException)
            {
                return new TriState(TriState.TriStateValue.Unknown);
            }
        }

        internal override string Describe(string prefix)
        {
            // string.Concat joins the terms' texts and TrimStart drops every leading '+', so terms
            // written "+a" and "+b" show as "a+b"; the operator sits between two UiText.fto()
            // texts.
            return prefix + string.Concat(Left).TrimStart('+') + UiText.fto() + Operator + UiText.fto() + string.Concat(Right).TrimStart('+');
        }

        internal override void Accept(RuleVisitor visitor)
        {
            // The base visit comes first, then the left terms in order, then the right ones.
            base.Accept(visitor);
            Left.ForEach(term => term.Accept(visitor));
            Right.ForEach(term => term.Accept(visitor));
        }
    }
}
