using System;

namespace a
{
    internal class fw
    {
    }
}
