/*
 * Supplies named variables to rule evaluation, as numbers or as text, through subclass overrides.
 */
using System;

namespace Core
{
    internal abstract class VariableResolver
    {
        internal abstract double ResolveNumber(string name);

        internal abstract string ResolveText(string name);
    }
}
