/*
 * Holds one token of a rule expression, a kind and, for kinds that need it, a text, and turns it
 * back into display text.
 */
using System;

namespace App.Archiving
{
    internal class RuleToken
    {
        internal RuleTokenKind Kind;
        internal string Text;

        internal RuleToken(RuleTokenKind kind)
        {
            Kind = kind;
        }

        internal RuleToken(RuleTokenKind kind, string text)
        {
            Kind = kind;
            Text = text;
        }

        /// <summary>
        /// And, Or and Not take their text from UiText and the brackets are literal; every other
        /// kind shows its Text in square brackets, so Text "size" gives "[size]" and a token made
        /// without text gives "[]".
        /// </summary>
        public override string ToString()
        {
            switch (Kind)
            {
                case RuleTokenKind.And:
                    return a.UiText.fhp();
                case RuleTokenKind.Or:
                    return a.UiText.fhq();
                case RuleTokenKind.Not:
                    return a.UiText.fhr();
                case RuleTokenKind.OpenBracket:
                    return "(";
                case RuleTokenKind.CloseBracket:
                    return ")";
            }
            return "[" + Text + "]";
        }
    }
}
