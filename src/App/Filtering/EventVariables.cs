using System;
using a;
using App.Archiving;
using Core;

namespace App.Filtering
{
    /// <summary>
    /// Resolves snapshot-level variables only; file-level names cannot be answered here.
    /// </summary>
    internal class EventVariables : VariableBase
    {
        private Snapshot snapshot;
        internal EventVariables(Snapshot snapshot)
        {
            this.snapshot = snapshot;
        }
        internal override double ResolveNumber(string name)
        {
            double value = 0.0;
            name = name.ToLower();
            if (name == UiText.hgk() ||
                name == UiText.hgl() ||
                name == UiText.hgm() ||
                name == UiText.hgn())
            {
                // Throwing EvaluationException instead of returning a value marks a file-level
                // variable as not available at snapshot level.
                throw new EvaluationException(name);
            }
            if (name == UiText.hgj())
            {
                value = DateFormatter.eft(snapshot.Timestamp);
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
            if (name == UiText.hge() ||
                name == UiText.hgf() ||
                name == UiText.hgg() ||
                name == UiText.hgh() ||
                name == UiText.hgi())
            {
                // File-level text variables are likewise refused, leaving them for the per-file
                // scan.
                throw new EvaluationException(name);
            }
            if (name == UiText.hgc())
            {
                value = snapshot.SnapGroup.Location.DisplayName();
            }
            else if (name == UiText.hgd())
            {
                value = UiText.fal() + snapshot.SnapGroup.BasePath;
            }
            else
            {
                ThrowUnknown(name);
            }
            return value;
        }
    }
}
