using System;

namespace Core
{
    internal static partial class ScheduleService
    {
    }
}
