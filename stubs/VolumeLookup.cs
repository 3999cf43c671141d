// Stand-in for Windows volume enumeration (drive letters, labels, serial numbers, volume-change notifications): reports the mounted volumes DriveInfo lists; no serials, no notifications.
using System;
using System.Collections.Generic;
using System.IO;

namespace App.Archiving
{
    /// <summary>
    /// Lists the ready drives that DriveInfo reports, and Refresh replaces the whole list. The
    /// changed event is never raised. Serials keep their defaults, so Find matches only a
    /// VolumeSerial of zero, with an empty SerialNumber.
    /// </summary>
    internal static class VolumeLookup
    {
        private static List<VolumeIdentity> volumes = new List<VolumeIdentity>();
        private static event EventHandler<EventArgs> volumesChanged;

        internal static void Initialize()
        {
            Refresh();
        }

        internal static void Refresh()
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

        internal static void AddVolumesChangedHandler(EventHandler<EventArgs> handler)
        {
            volumesChanged += handler;
        }

        internal static void RemoveVolumesChangedHandler(EventHandler<EventArgs> handler)
        {
            volumesChanged -= handler;
        }

        internal static VolumeIdentity Find(uint volumeSerial)
        {
            return volumes.Find(v => v.VolumeSerial == volumeSerial);
        }

        internal static VolumeIdentity Find(string serialNumber, uint volumeSerial)
        {
            return volumes.Find(v => v.SerialNumber == serialNumber && v.VolumeSerial == volumeSerial);
        }

        internal static VolumeIdentity FindByLabel(string volumeLabel)
        {
            return volumes.Find(v => v.VolumeLabel == volumeLabel);
        }
    }

    internal class VolumeIdentity
    {
        internal string SerialNumber = string.Empty;
        internal string VolumeLabel;
        internal uint VolumeSerial;
        private readonly string rootPath;

        internal VolumeIdentity(DriveInfo drive)
        {
            VolumeLabel = drive.VolumeLabel;
            rootPath = drive.Name;
        }

        internal char GetDriveLetter()
        {
            return char.IsLetter(rootPath[0]) ? rootPath[0] : LocationBase.NullDriveLetter;
        }
    }
}
