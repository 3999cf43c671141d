/*
 * Thrown during rule evaluation; the name passed in becomes the exception message.
 */
using System;

namespace Core
{
    internal class EvaluationException : Exception
    {
        internal EvaluationException(string name) : base(name)
        {
        }
    }
}
