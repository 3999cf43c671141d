using System;

namespace Core
{
    internal abstract class Job
    {
    }
}
