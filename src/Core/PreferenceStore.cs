using System;

namespace Core
{
    internal static class PreferenceStore
    {
    }
}
