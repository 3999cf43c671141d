using System;

namespace App.Archiving
{
    internal class NetworkConnection
    {
    }
}
