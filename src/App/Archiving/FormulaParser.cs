/*
 * Turns one comparison term into a ComparisonCondition in a single pass, collecting signed
 * variable and number terms for the left side and, after the operator, for the right side. A flag
 * records whether a term or a sign or operator is due next, which is how misplaced terms, signs
 * and operators are caught; every error leaves through ThrowSyntaxError as a SyntaxException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using App.Filtering;
using Core;
using a;

namespace App.Archiving
{
    /// <summary>
    /// Parses a bracketed term without a quote: numeric terms joined by '+' or '-' on each side of
    /// one comparison operator, e.g. $filesize > $mb.10. Terms are variables or plain numbers.
    /// </summary>
    internal static class FormulaParser
    {
        /// <summary>
        /// Returns the condition with the left terms, the operator text as matched and the right
        /// terms. A '+' or '-' counts as a sign only after a term, so a leading -5 is rejected: '-'
        /// is not a digit and no number is read. Example with operator op: 1 - $x op 5 gives left
        /// [1, -$x] and right [5].
        /// </summary>
        internal static Condition ParseComparison(string text)
        {
            // Longer operators are tried first, so "<=" is not read as "<" followed by "=".
            string[] operators = new string[] { UiText.fgr(), UiText.fgs(), UiText.FormulaLess(), UiText.FormulaLessOrEqual(), UiText.FormulaGreater(), UiText.FormulaGreaterOrEqual() }.OrderByDescending(o => o.Length).ToArray();
            List<VariableReference> left = new List<VariableReference>();
            List<VariableReference> side = left;
            string oper = null;
            bool negative = false;
            bool expectTerm = true;
            int i = 0;
            while (i < text.Length)
            {
                int start = i;
                if (char.IsWhiteSpace(text[i]))
                {
                    i++;
                    continue;
                }
                string found = operators.FirstOrDefault(o => string.Compare(text, start, o, 0, o.Length, StringComparison.OrdinalIgnoreCase) == 0);
                if (found != null)
                {
                    if (oper != null)
                    {
                        ThrowSyntaxError(UiText.fhc(), text);
                    }
                    if (expectTerm)
                    {
                        ThrowSyntaxError(UiText.fhe() + found, text);
                    }
                    oper = found;
                    // left still holds the first list; side now collects the right-hand terms.
                    side = new List<VariableReference>();
                    expectTerm = true;
                    i += found.Length;
                    continue;
                }
                if (!expectTerm && (text[i] == '+' || text[i] == '-'))
                {
                    negative = text[i] == '-';
                    expectTerm = true;
                    i++;
                    continue;
                }
                if (expectTerm && text[i] == '$')
                {
                    // A variable runs like in SearchParser: '$' and then letters, digits and name
                    // characters.
                    i++;
                    while (i < text.Length && (char.IsLetterOrDigit(text[i]) || UiText.ezp().Contains(text[i])))
                    {
                        i++;
                    }
                    // Only the '$' was read, so the name is empty.
                    if (i - start < 2)
                    {
                        ThrowSyntaxError(UiText.fgz(), text);
                    }
                    side.Add(new VariableReference(text.Substring(start, i - start), 0.0, negative));
                }
                else
                {
                    while (i < text.Length && (char.IsDigit(text[i]) || text[i] == '.'))
                    {
                        i++;
                    }
                    double value;
                    // Fails where an operator or sign is due (as in 1 2), when no digits were
                    // read, or for text such as 1.2.3 that double.TryParse rejects.
                    if (!expectTerm || i == start || !double.TryParse(text.Substring(start, i - start), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                    {
                        string word = text.Substring(start).Split(' ')[0];
                        ThrowSyntaxError(string.Format(UiText.fhl(), word), text);
                        // Never reached, since ThrowSyntaxError always throws, but the
                        // definite-assignment rule needs it before value is used below.
                        return null;
                    }
                    side.Add(new VariableReference(null, value, negative));
                }
                negative = false;
                expectTerm = false;
            }
            if (oper == null)
            {
                ThrowSyntaxError(UiText.fhb(), text);
            }
            // A trailing operator or sign leaves a term still due.
            if (expectTerm)
            {
                ThrowSyntaxError(UiText.fhf() + oper, text);
            }
            return new ComparisonCondition(left, oper, side);
        }

        /// <summary>
        /// Always throws, with the whole term appended the way SearchParser appends its tokens.
        /// </summary>
        private static void ThrowSyntaxError(string message, string text)
        {
            throw new SyntaxException(string.Format(UiText.fhn(), message) + string.Format(UiText.fho(), text));
        }
    }
}
