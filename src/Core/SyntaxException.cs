/*
 * An exception whose detail text is its Message, read back through Detail.
 */
using System;

namespace Core
{
    internal class SyntaxException : Exception
    {
        internal SyntaxException(string detail) : base(detail)
        {
        }

        internal string Detail => Message;
    }
}
