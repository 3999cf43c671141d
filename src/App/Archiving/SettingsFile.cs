using System;
using System.IO;
using System.Linq;

namespace App.Archiving
{
    /// <summary>
    /// The settings text file. Before each save the previous file is copied into the backup
    /// folder, and only the newest backupCount copies are kept there.
    /// </summary>
    internal class SettingsFile
    {
        private readonly string path;
        private readonly int backupCount;
        private readonly string backupFolder;

        internal SettingsFile(string path, int backupCount, string backupFolder)
        {
            this.path = path;
            this.backupCount = backupCount;
            this.backupFolder = backupFolder;
        }

        /// <summary>
        /// The lines of the file; none when it does not exist yet.
        /// </summary>
        internal string[] ReadLines()
        {
            return File.Exists(path) ? File.ReadAllLines(path) : new string[0];
        }

        internal void Save(string text)
        {
            if (File.Exists(path))
            {
                File.Copy(path, Path.Combine(backupFolder, Path.GetFileName(path) + DateTime.Now.Ticks.ToString()), true);
                foreach (string old in Directory.GetFiles(backupFolder, Path.GetFileName(path) + "*").OrderByDescending(f => f).Skip(backupCount))
                {
                    File.Delete(old);
                }
            }
            File.WriteAllText(path, text);
        }
    }
}
