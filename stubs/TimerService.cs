// Stand-in: see README.
using System;

namespace Core
{
    internal static class TimerService
    {
    }
}
