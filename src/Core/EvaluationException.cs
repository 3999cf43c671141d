using System;

namespace Core
{
    internal class EvaluationException : Exception
    {
    }
}
