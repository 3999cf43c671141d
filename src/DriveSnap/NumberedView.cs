using System;

namespace DriveSnap
{
    public class NumberedView : View
    {
    }
}
