// Stand-in: see README.
using System;

namespace App.Archiving
{
    internal static class VolumeLookup
    {
    }

    internal class VolumeIdentity
    {
    }
}
