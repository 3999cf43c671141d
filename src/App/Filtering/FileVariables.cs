using a;
using App.Archiving;
using Core;
using System;

namespace App.Filtering
{
    /// <summary>
    /// Resolves variables for one file within one snapshot.
    /// </summary>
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
            // Names are lowered so variables are matched without regard to case.
            name = name.ToLower();
            FileSystemNode file = node;
            if (name == UiText.hgk())
            {
                value = DateFormatter.eft(file.LastWriteTime);
            }
            else if (name == UiText.hgl())
            {
                value = DateFormatter.eft(file.LastAccessTime);
            }
            else if (name == UiText.hgm())
            {
                value = DateFormatter.eft(file.CreationTime);
            }
            else if (name == UiText.hgn())
            {
                value = file.Length;
            }
            else if (name == UiText.hgj())
            {
                value = DateFormatter.eft(snapshot.Timestamp);
            }
            else
            {
                // Anything that is not a file or snapshot field falls through to the literal forms
                // in ParseValue.
                value = ParseValue(name);
            }
            return value;
        }
        internal override string ResolveText(string name)
        {
            string value = UiText.epi();
            name = name.ToLower();
            FileSystemNode file = node;
            if (name == UiText.hge())
            {
                value = file.Name;
            }
            else if (name == UiText.hgf())
            {
                value = file.RelativePath();
            }
            else if (name == UiText.hgg())
            {
                value = file.GetFolderPath();
            }
            else if (name == UiText.hgh())
            {
                value = file.GetExtension();
            }
            else if (name == UiText.hgi())
            {
                value = FileUtil.ecu(file.Attributes);
            }
            else if (name == UiText.hgc())
            {
                value = snapshot.SnapGroup.Location.DisplayName();
            }
            else if (name == UiText.hgd())
            {
                // The base path is prefixed the same way as in EventVariables, so both give the
                // same text.
                value = UiText.fal() + snapshot.SnapGroup.BasePath;
            }
            else
            {
                // Throws, so the empty default value is never returned for an unknown name.
                ThrowUnknown(name);
            }
            return value;
        }
    }
}
