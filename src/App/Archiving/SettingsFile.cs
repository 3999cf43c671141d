using System;

namespace App.Archiving
{
    internal class SettingsFile
    {
    }
}
