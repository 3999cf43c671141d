using System;

namespace Core
{
    internal class WildcardMatcher
    {
    }
}
