using System;
using System.Drawing;

namespace DriveSnap
{
    /// <summary>
    /// Button images; the original bitmaps are not in the source, so each is a blank placeholder.
    /// </summary>
    internal static class ButtonImages
    {
        internal static Image MenuArrow() => new Bitmap(16, 16);

        internal static Image BackArrow() => new Bitmap(16, 16);

        internal static Image ForwardArrow() => new Bitmap(16, 16);
    }
}
