using System;

namespace DriveSnap.Properties
{
    internal static class Resources
    {
    }
}
