using System;

namespace DriveSnap
{
    internal static class Program
    {
        [STAThread]
        private static int Main()
        {
            return 0;
        }
    }
}
