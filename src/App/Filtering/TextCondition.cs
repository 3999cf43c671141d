/*
 * Evaluates a two-sided text comparison between criteria for the filtering rules. The constructor
 * fixes the operands, operator and case mode. Evaluate resolves both sides through the resolver on
 * each call and applies the operator. EvaluateTri turns evaluation failures into an unknown
 * result, Describe renders the condition as text, and Accept walks a visitor through the condition
 * and its operands.
 */
using System;
using System.Linq;
using App.Archiving;
using Core;
using a;

namespace App.Filtering
{
    #region INTERNAL

    internal class TextCondition : Condition
    {
        #region CONSTRUCTORS

        internal TextCondition(Criterion leftExpression, SearchTokenKind oper, Criterion rightExpression, bool caseInsensitive)
        {
            Left = leftExpression;
            Operator = oper;
            Right = rightExpression;
            this.caseInsensitive = caseInsensitive;
        }

        #endregion CONSTRUCTORS

        #region FIELDS

        internal Criterion Left;
        internal Criterion Right;
        internal SearchTokenKind Operator;

        #endregion FIELDS

        #region OVERRIDE METHODS

        /// <summary>
        /// Only an EvaluationException becomes Unknown; exceptions of other types are not caught
        /// here and reach the caller.
        /// </summary>
        internal override TriState EvaluateTri(VariableResolver resolver)
        {
            var result = new TriState(TriState.TriStateValue.False);
            try
            {
                result = new TriState(Evaluate(resolver) ? TriState.TriStateValue.True : TriState.TriStateValue.False);
            }
            catch (EvaluationException)
            {
                result = new TriState(TriState.TriStateValue.Unknown);
            }
            return result;
        }

        /// <summary>
        /// Both operands are resolved afresh on every call, and an operator not listed below leaves
        /// the result false.
        /// </summary>
        internal override bool Evaluate(VariableResolver resolver)
        {
            var result = false;
            switch (Operator)
            {
                case SearchTokenKind.Equal:
                    // string.Compare returns 0 for equal text, and its third argument ignores
                    // case, so "ABC" equals "abc" when caseInsensitive is set.
                    result = string.Compare(Left.ResolveValue(resolver), Right.ResolveValue(resolver), caseInsensitive) == 0;
                    break;
                case SearchTokenKind.NotEqual:
                    result = string.Compare(Left.ResolveValue(resolver), Right.ResolveValue(resolver), caseInsensitive) != 0;
                    break;
                case SearchTokenKind.Contains:
                    // In case-insensitive mode both sides are lowercased first: "Report.PDF"
                    // containing "pdf" becomes "report.pdf" containing "pdf", which is true.
                    result = caseInsensitive
                        ? Left.ResolveValue(resolver).ToLower().Contains(Right.ResolveValue(resolver).ToLower())
                        : Left.ResolveValue(resolver).Contains(Right.ResolveValue(resolver));
                    break;
                case SearchTokenKind.StartsWith:
                    result = caseInsensitive
                        ? Left.ResolveValue(resolver).ToLower().StartsWith(Right.ResolveValue(resolver).ToLower())
                        : Left.ResolveValue(resolver).StartsWith(Right.ResolveValue(resolver));
                    break;
                case SearchTokenKind.EndsWith:
                    result = caseInsensitive
                        ? Left.ResolveValue(resolver).ToLower().EndsWith(Right.ResolveValue(resolver).ToLower())
                        : Left.ResolveValue(resolver).EndsWith(Right.ResolveValue(resolver));
                    break;
                case SearchTokenKind.Matches:
                    // Only a RegexCriterion on the right carries a pattern, so Right is never
                    // resolved to text here; any other right operand is a syntax error.
                    if (Right is RegexCriterion regex)
                    {
                        result = regex.Pattern.IsMatch(Left.ResolveValue(resolver));
                    }
                    else
                    {
                        throw new SyntaxException(UiText.icb());
                    }
                    break;
            }
            return result;
        }

        internal override string Describe(string prefix)
        {
            // The text reads as the left operand, a separator, the operator keyword, a separator,
            // then the right operand.
            return Left.AppendTo(prefix) + UiText.fto() + SearchToken.KindToKeyword(Operator) + UiText.fto() + Right.AppendTo(prefix);
        }

        internal override void Accept(RuleVisitor visitor)
        {
            // The visitor sees this condition first, then its left operand, then its right.
            base.Accept(visitor);
            Left.Accept(visitor);
            Right.Accept(visitor);
        }

        /// <summary>
        /// The constructor always overwrites this initial value.
        /// </summary>
        private bool caseInsensitive = true;

        #endregion OVERRIDE METHODS
    }

    #endregion INTERNAL
}
