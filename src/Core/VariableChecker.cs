/*
 * Rule visitor that rejects unknown variable names before a scan; ScanJob runs it over the parsed
 * tree through Accept.
 */
using System;
using App.Archiving;
using App.Filtering;

namespace Core
{
    internal class VariableChecker : RuleVisitor
    {
        internal override void Visit(RuleNode node)
        {
            string name = string.Empty;
            if (node is VariableCriterion criterion)
            {
                name = criterion.GetVariableName();
            }
            else if (node is VariableReference reference)
            {
                name = reference.Name;
            }
            // The name is lower-cased only for the lookup; the error shows it as written.
            if (!string.IsNullOrEmpty(name) && !VariableBase.IsKnown(name.ToLower()))
            {
                throw new SyntaxException(a.UiText.hfz() + name + a.UiText.fqt());
            }
        }
    }
}
