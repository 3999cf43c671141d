using System;

namespace Core
{
    internal class SyntaxException : Exception
    {
    }
}
