/*
 * Visitor callback that each rule node calls with itself through Accept.
 */
namespace App.Archiving
{
    internal abstract class RuleVisitor
    {
        internal abstract void Visit(RuleNode node);
    }
}
