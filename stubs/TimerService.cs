// Stand-in for the Windows wake timer (waking the machine for a scheduled snapshot): none is available here, so no timer is ever set.
using System;

namespace Core
{
    internal static class TimerService
    {
        internal static DateTime GetWakeTime()
        {
            return DateTime.MinValue;
        }

        internal static bool CancelWakeTimer()
        {
            return false;
        }

        internal static bool SetWakeTimer(DateTime time)
        {
            return false;
        }
    }
}
