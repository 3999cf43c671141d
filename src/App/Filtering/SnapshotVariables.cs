/*
 * Resolves rule variables for a snapshot as a whole, for the pre-check ScanJob runs before
 * scanning its files. Snapshot-level names resolve as in FileVariables. File-level names throw an
 * EvaluationException carrying the name, since no file is in scope.
 */
using System;
using a;
using App.Archiving;
using Core;

namespace App.Filtering
{
    internal class SnapshotVariables : VariableBase
    {
        private Snapshot snapshot;
        internal SnapshotVariables(Snapshot snapshot)
        {
            this.snapshot = snapshot;
        }
        internal override double ResolveNumber(string name)
        {
            double value = 0.0;
            name = name.ToLower();
            if (name == FileLastWriteTime ||
                name == FileLastAccessTime ||
                name == FileCreationTime ||
                name == FileSize)
            {
                // File-level numbers have no value before a file is chosen, so they raise an
                // EvaluationException rather than a syntax error.
                throw new EvaluationException(name);
            }
            if (name == SnapTimestamp)
            {
                value = DateFormatter.ToTotalSeconds(snapshot.Timestamp);
            }
            else
            {
                value = ParseValue(name);
            }
            return value;
        }
        internal override string ResolveText(string name)
        {
            string value = UiText.epi();
            name = name.ToLower();
            if (name == FileName ||
                name == FilePath ||
                name == FileFolder ||
                name == FileExtension ||
                name == FileAttributes)
            {
                throw new EvaluationException(name);
            }
            if (name == DiskName)
            {
                value = snapshot.SnapGroup.Location.DisplayName();
            }
            else if (name == SnapFolder)
            {
                value = UiText.fal() + snapshot.SnapGroup.BasePath;
            }
            else
            {
                // Names outside both lists reach ThrowUnknown, which always throws.
                ThrowUnknown(name);
            }
            return value;
        }
    }
}
