/*
 * Base for rule tree nodes; Accept hands the node to a visitor.
 */
namespace App.Archiving
{
    internal abstract class RuleNode
    {
        internal virtual void Accept(RuleVisitor visitor)
        {
            visitor.Visit(this);
        }
    }
}
