/*
 * Turns rule text into a Condition tree in two passes. Tokenize splits the text into bracket, And,
 * Or, Not and text tokens, and ignores brackets and marker text inside quotes when deciding where
 * to split. The recursive-descent methods then consume that token list from the front: ParseTerm
 * handles single terms and ParseExpression handles and/or chains, and Parse reports any tokens
 * left over. Text tokens become search or comparison conditions through SearchParser and
 * FormulaParser. Every parse error is a SyntaxException built by ThrowError, which quotes the
 * tokens still pending.
 */
using System;
using System.Collections.Generic;
using Core;
using App.Filtering;
using System.Linq;

namespace App.Archiving
{
    internal static class RuleParser
    {
        internal static Condition Parse(string text, bool caseSensitive)
        {
            // Blank or whitespace-only text yields null rather than an error, so callers must
            // handle a null result.
            Condition condition = null;
            if (!string.IsNullOrWhiteSpace(text))
            {
                List<RuleToken> tokens = new List<RuleToken>();
                Tokenize(text, tokens);
                condition = ParseExpression(tokens, caseSensitive);
                // Reached when the text starts with a token that cannot begin a term, such as a
                // leading ')' or And token, because ParseTerm then consumes nothing.
                if (tokens.Count > 0)
                {
                    ThrowError(a.UiText.fgy(), tokens);
                }
            }
            return condition;
        }
        /// <summary>
        /// Right-recursive, with no precedence between And and Or: A and B or C parses as And(A,
        /// Or(B, C)), so brackets are the only way to group to the left.
        /// </summary>
        private static Condition ParseExpression(List<RuleToken> tokens, bool caseSensitive)
        {
            Condition condition = ParseTerm(tokens, caseSensitive);
            if (condition != null && tokens.Count > 0)
            {
                if (tokens[0].Kind == RuleTokenKind.And)
                {
                    tokens.Remove(tokens[0]);
                    Condition right = ParseExpression(tokens, caseSensitive);
                    if (right != null)
                    {
                        condition = new AndCondition(condition, right);
                    }
                    else
                    {
                        ThrowError(a.UiText.fht(), tokens);
                    }
                }
                else if (tokens[0].Kind == RuleTokenKind.Or)
                {
                    tokens.Remove(tokens[0]);
                    Condition right = ParseExpression(tokens, caseSensitive);
                    if (right != null)
                    {
                        condition = new OrCondition(condition, right);
                    }
                    else
                    {
                        ThrowError(a.UiText.fhu(), tokens);
                    }
                }
                else
                {
                    // After a term only And or Or may follow; for example, two bracketed texts
                    // side by side, or a stray ')' at the top level, fail here.
                    ThrowError(a.UiText.fhh(), tokens);
                }
            }
            return condition;
        }
        /// <summary>
        /// Returns null without consuming anything when the first token cannot start a term (a
        /// closing bracket, And or Or), leaving the caller to report it.
        /// </summary>
        private static Condition ParseTerm(List<RuleToken> tokens, bool caseSensitive)
        {
            Condition condition = null;
            if (tokens.Count > 0)
            {
                if (tokens[0].Kind == RuleTokenKind.Not)
                {
                    tokens.Remove(tokens[0]);
                    // Not binds to the next single term only, so not A and B becomes And(Not(A),
                    // B).
                    Condition operand = ParseTerm(tokens, caseSensitive);
                    if (operand != null)
                    {
                        condition = new NotCondition(operand);
                    }
                    else
                    {
                        ThrowError(a.UiText.fhv(), tokens);
                    }
                }
                else if (tokens[0].Kind == RuleTokenKind.Text)
                {
                    string text = tokens[0].Text;
                    // Text containing a double quote is parsed as a search, otherwise as a formula
                    // comparison; the search parser receives the inverted case flag.
                    if (text.Contains('"'))
                    {
                        condition = SearchParser.Parse(tokens[0].Text, !caseSensitive);
                    }
                    else
                    {
                        condition = FormulaParser.ParseComparison(text);
                    }
                    tokens.Remove(tokens[0]);
                }
                else if (tokens[0].Kind == RuleTokenKind.OpenBracket)
                {
                    // Finds the matching close bracket by depth. For example, the tokens ( ( A )
                    // and B ) reach depth 2 at index 1, drop to 1 at index 3 and to 0 at index 6,
                    // so inner is the five tokens from index 1 to 5.
                    int index = 1;
                    int depth = 1;
                    for (; index < tokens.Count; index++)
                    {
                        if (tokens[index].Kind == RuleTokenKind.OpenBracket)
                        {
                            depth++;
                        }
                        else if (tokens[index].Kind == RuleTokenKind.CloseBracket && --depth == 0)
                        {
                            // GetRange returns a separate list, so parsing inner leaves tokens
                            // untouched until the RemoveRange below.
                            List<RuleToken> inner = tokens.GetRange(1, index - 1);
                            // Empty brackets () are an error.
                            if (inner.Count == 0)
                            {
                                ThrowError(a.UiText.fhw(), tokens);
                            }
                            condition = ParseExpression(inner, caseSensitive);
                            // As at the top level, inner tokens that no term took are an error.
                            if (inner.Count > 0)
                            {
                                ThrowError(a.UiText.fgy(), inner);
                            }
                            // Removes the opening bracket, the inner tokens and the closing
                            // bracket in one step.
                            tokens.RemoveRange(0, index + 1);
                            break;
                        }
                    }
                    // depth stays above zero only when no matching close bracket exists.
                    if (depth > 0)
                    {
                        ThrowError(a.UiText.fhx(), tokens);
                    }
                }
            }
            return condition;
        }
        private static void ThrowError(string message, List<RuleToken> tokens)
        {
            // Pending tokens are appended so the message shows where parsing stopped.
            string text = string.Format(a.UiText.fhn(), message);
            if (tokens != null && tokens.Count > 0)
            {
                text += string.Format(a.UiText.fho(), TokensToText(tokens));
            }
            throw new SyntaxException(text);
        }
        /// <summary>
        /// Joins token texts with the UiText.fhm() separator; the first token gets no separator
        /// because text still equals its starting value at that point.
        /// </summary>
        internal static string TokensToText(List<RuleToken> tokens)
        {
            string text = a.UiText.epi();
            foreach (RuleToken token in tokens)
            {
                if (text != a.UiText.epi())
                {
                    text += a.UiText.fhm();
                }
                text += token.ToString();
            }
            return text;
        }
        /// <summary>
        /// Drops every double quote and everything between pairs of them, so a "(x)" b becomes a
        /// b; an unclosed quote drops the rest of the text.
        /// </summary>
        private static string StripQuoted(string text)
        {
            string result = string.Empty;
            bool inQuotes = false;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\"')
                {
                    inQuotes = !inQuotes;
                }
                else if (!inQuotes)
                {
                    result += text[i];
                }
            }
            return result;
        }
        private static void Tokenize(string text, List<RuleToken> tokens)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return;
            }
            string trimmed = text.Trim();
            string unquoted = StripQuoted(trimmed);
            // With no bracket and none of the three UiText markers outside quotes, the whole
            // remaining text becomes one Text token, so a plain trailing comparison needs no
            // brackets.
            if (!unquoted.Contains('[') &&
                !unquoted.Contains(']') &&
                !unquoted.Contains('(') &&
                !unquoted.Contains(')') &&
                !unquoted.Contains(a.UiText.fhy()) &&
                !unquoted.Contains(a.UiText.fhz()) &&
                !unquoted.Contains(a.UiText.fia()))
            {
                tokens.Add(new RuleToken(RuleTokenKind.Text, trimmed));
                return;
            }
            int closeIndex;
            bool inQuotes;
            string content;
            int i;
            // A bracketed text runs to the first ']' outside quotes; a ']' inside quotes belongs
            // to the text.
            if (trimmed[0] == '[')
            {
                closeIndex = -1;
                inQuotes = false;
                for (i = 0; i < trimmed.Length; i++)
                {
                    if (trimmed[i] == '\"')
                    {
                        inQuotes = !inQuotes;
                    }
                    else if (!inQuotes && trimmed[i] == ']')
                    {
                        closeIndex = i;
                        break;
                    }
                }
                if (closeIndex == -1)
                {
                    throw new SyntaxException(a.UiText.fib());
                }
                // closeIndex below 3 means fewer than two characters between the brackets, so [a]
                // fails while [ab] passes.
                if (trimmed.Length < 3 || closeIndex < 3)
                {
                    throw new SyntaxException(a.UiText.fic());
                }
                content = trimmed.Substring(1, closeIndex - 1);
                tokens.Add(new RuleToken(RuleTokenKind.Text, content));
                // Skips the content plus its two brackets, so [ab] and x continues with " and x",
                // which the next call trims.
                Tokenize(trimmed.Substring(content.Length + 2), tokens);
                return;
            }
            else if (trimmed[0] == '(')
            {
                tokens.Add(new RuleToken(RuleTokenKind.OpenBracket));
                Tokenize(trimmed.Substring(1), tokens);
                return;
            }
            else if (trimmed[0] == ')')
            {
                tokens.Add(new RuleToken(RuleTokenKind.CloseBracket));
                Tokenize(trimmed.Substring(1), tokens);
                return;
            }
            else if (trimmed.ToLower().StartsWith(a.UiText.fhr()))
            {
                tokens.Add(new RuleToken(RuleTokenKind.Not));
                Tokenize(trimmed.Substring(a.UiText.fhr().Length), tokens);
                return;
            }
            else if (trimmed.ToLower().StartsWith(a.UiText.fhp()))
            {
                tokens.Add(new RuleToken(RuleTokenKind.And));
                Tokenize(trimmed.Substring(a.UiText.fhp().Length), tokens);
                return;
            }
            else if (trimmed.ToLower().StartsWith(a.UiText.fhq()))
            {
                tokens.Add(new RuleToken(RuleTokenKind.Or));
                Tokenize(trimmed.Substring(a.UiText.fhq().Length), tokens);
                return;
            }
            // Anything else is an error naming the first word, meaning the text up to the first
            // space; the tokens passed are those already produced, not the rest of the text.
            string word = trimmed;
            int spaceIndex = word.IndexOf(' ');
            if (spaceIndex > -1)
            {
                word = word.Substring(0, spaceIndex);
            }
            ThrowError(string.Format(a.UiText.fhl(), word), tokens);
        }
    }
}
