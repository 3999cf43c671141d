using System;

namespace App.Archiving
{
    internal class ParseError
    {
        internal Channel Kind;
        internal string age;

        internal ParseError(Channel kind)
        {
            Kind = kind;
        }

        internal ParseError(Channel kind, string text)
        {
            Kind = kind;
            age = text;
        }

        public override string ToString()
        {
            switch (Kind)
            {
                case Channel.And:
                    return a.UiText.fhp();
                case Channel.Or:
                    return a.UiText.fhq();
                case Channel.Not:
                    return a.UiText.fhr();
                case Channel.OpenBracket:
                    return "(";
                case Channel.CloseBracket:
                    return ")";
            }
            return "[" + age + "]";
        }
    }
}
