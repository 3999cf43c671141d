using System;

namespace DriveSnap
{
    internal class DiffViewSettings
    {
    }
}
