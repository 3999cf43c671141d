using System;
using System.Globalization;
using App.Archiving;
using Core;

namespace App.Filtering
{
    /// <summary>
    /// One term of a numeric formula: a variable resolved through ResolveNumber, or a number
    /// written as is when Name is null. Negative marks a term that is subtracted.
    /// </summary>
    internal class VariableReference : RuleNode
    {
        internal string Name;
        internal double Value;
        internal bool Negative;

        internal VariableReference(string name, double value, bool negative)
        {
            Name = name;
            Value = value;
            Negative = negative;
        }

        internal double Resolve(VariableResolver resolver)
        {
            double value = Name == null ? Value : resolver.ResolveNumber(Name);
            return Negative ? -value : value;
        }

        public override string ToString()
        {
            return (Negative ? "-" : "+") + (Name ?? Value.ToString(CultureInfo.InvariantCulture));
        }
    }
}
