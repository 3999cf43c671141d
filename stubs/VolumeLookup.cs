// Stand-in for Windows volume enumeration (drive letters, labels, serial numbers, volume-change notifications): reports the mounted volumes DriveInfo lists; no serials, no notifications.
using System;
using System.Collections.Generic;
using System.IO;

namespace App.Archiving
{
    internal static class VolumeLookup
    {
        private static List<VolumeIdentity> volumes = new List<VolumeIdentity>();
        private static event EventHandler<EventArgs> volumesChanged;

        internal static void dfn()
        {
            dfp();
        }

        internal static void dfp()
        {
            List<VolumeIdentity> found = new List<VolumeIdentity>();
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                if (drive.IsReady)
                {
                    found.Add(new VolumeIdentity(drive));
                }
            }
            volumes = found;
        }

        internal static void dfn(EventHandler<EventArgs> handler)
        {
            volumesChanged += handler;
        }

        internal static void dfo(EventHandler<EventArgs> handler)
        {
            volumesChanged -= handler;
        }

        internal static VolumeIdentity dfn(uint volumeSerial)
        {
            return volumes.Find(v => v.dfv == volumeSerial);
        }

        internal static VolumeIdentity dfn(string serialNumber, uint volumeSerial)
        {
            return volumes.Find(v => v.dft == serialNumber && v.dfv == volumeSerial);
        }

        internal static VolumeIdentity dfo(string volumeLabel)
        {
            return volumes.Find(v => v.dfu == volumeLabel);
        }
    }

    internal class VolumeIdentity
    {
        internal string dft = string.Empty;
        internal string dfu;
        internal uint dfv;
        private readonly string rootPath;

        internal VolumeIdentity(DriveInfo drive)
        {
            dfu = drive.VolumeLabel;
            rootPath = drive.Name;
        }

        internal char dfw()
        {
            return char.IsLetter(rootPath[0]) ? rootPath[0] : LocationBase.NullDriveLetter;
        }
    }
}
