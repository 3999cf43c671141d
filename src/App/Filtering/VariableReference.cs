using System;

namespace App.Filtering
{
    internal class VariableReference : RuleNode
    {
    }
}
