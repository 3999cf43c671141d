using System;

namespace DriveSnap
{
    internal static class ButtonImages
    {
    }
}
