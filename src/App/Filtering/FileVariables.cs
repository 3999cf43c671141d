/*
 * Resolves rule variables for one file inside one snapshot during a scan. Numeric names map to
 * file times, file size and snapshot time; times are converted to seconds through DateFormatter so
 * they compare with $datetime, $now and $days values. Any other numeric name falls to
 * VariableBase.ParseValue. Text names map to file and snapshot properties, and unknown ones raise
 * a SyntaxException through ThrowUnknown.
 */
using a;
using App.Archiving;
using Core;
using System;

namespace App.Filtering
{
    internal class FileVariables : VariableBase
    {
        private FileSystemNode node;
        private Snapshot snapshot;
        public FileVariables(Snapshot snapshot, FileSystemNode node)
        {
            this.snapshot = snapshot;
            this.node = node;
        }
        internal override double ResolveNumber(string name)
        {
            double value = 0.0;
            // Names are lower-cased because every constant they are matched against is lower case,
            // so $FileSize and $filesize resolve alike.
            name = name.ToLower();
            FileSystemNode file = node;
            if (name == FileLastWriteTime)
            {
                value = DateFormatter.ToTotalSeconds(file.LastWriteTime);
            }
            else if (name == FileLastAccessTime)
            {
                value = DateFormatter.ToTotalSeconds(file.LastAccessTime);
            }
            else if (name == FileCreationTime)
            {
                value = DateFormatter.ToTotalSeconds(file.CreationTime);
            }
            else if (name == FileSize)
            {
                // Compared directly with $kb., $mb. and $gb. values, which are multiples of 1024.
                value = file.Length;
            }
            else if (name == SnapTimestamp)
            {
                value = DateFormatter.ToTotalSeconds(snapshot.Timestamp);
            }
            else
            {
                // Computed names such as $days.7 or $now are worked out rather than read from the
                // file.
                value = ParseValue(name);
            }
            return value;
        }
        internal override string ResolveText(string name)
        {
            string value = UiText.epi();
            name = name.ToLower();
            FileSystemNode file = node;
            if (name == FileName)
            {
                value = file.Name;
            }
            else if (name == FilePath)
            {
                value = file.RelativePath();
            }
            else if (name == FileFolder)
            {
                value = file.GetFolderPath();
            }
            else if (name == FileExtension)
            {
                value = file.GetExtension();
            }
            else if (name == FileAttributes)
            {
                value = FileUtil.AttributeString(file.Attributes);
            }
            else if (name == DiskName)
            {
                value = snapshot.SnapGroup.Location.DisplayName();
            }
            else if (name == SnapFolder)
            {
                // The base path is prefixed the same way as in SnapshotVariables, so both give the
                // same text.
                value = UiText.fal() + snapshot.SnapGroup.BasePath;
            }
            else
            {
                // ThrowUnknown always throws, so an unknown name never returns the empty default.
                ThrowUnknown(name);
            }
            return value;
        }
    }
}
