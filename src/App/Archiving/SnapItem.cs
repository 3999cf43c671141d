/*
 * Pairs one snapshot with a free-text note and builds a text key from its location, group,
 * timestamp and note.
 */
namespace App.Archiving
{
    internal class SnapItem
    {
        internal Snapshot Record;
        internal string Note = string.Empty;

        internal LocationBase GetLocation()
        {
            return GetSnapGroup().Location;
        }

        internal SnapGroup GetSnapGroup()
        {
            return Record.SnapGroup;
        }

        /// <summary>
        /// The grid matches saved selections by this key.
        /// </summary>
        internal string GetDisplayKey()
        {
            return GetLocation().DisplayName() + GetSnapGroup().BasePath + Record.TimestampText() + Note;
        }
    }
}
