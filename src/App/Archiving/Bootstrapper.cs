using System;

namespace App.Archiving
{
    internal static class Bootstrapper
    {
    }
}
