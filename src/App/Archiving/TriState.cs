/*
 * Three-valued logic value whose operators follow Kleene rules: a result is Unknown only when the
 * known operands cannot decide it. Conditions combine these values so ScanJob can judge a whole
 * snapshot before its files are scanned.
 */
namespace App.Archiving
{
    internal class TriState
    {
        internal enum TriStateValue
        {
            True,
            False,
            Unknown
        }
        /// <summary>
        /// The False default is always replaced by the constructor argument.
        /// </summary>
        internal TriStateValue Value = TriStateValue.False;
        internal TriState(TriStateValue value)
        {
            Value = value;
        }
        /// <summary>
        /// Unknown negates to Unknown; only True and False swap.
        /// </summary>
        public static TriState operator !(TriState operand)
        {
            TriStateValue result = TriStateValue.Unknown;
            if (operand.Value == TriStateValue.False)
            {
                result = TriStateValue.True;
            }
            else if (operand.Value == TriStateValue.True)
            {
                result = TriStateValue.False;
            }
            return new TriState(result);
        }
        /// <summary>
        /// True wins over anything, and with one side False the other side decides. So False |
        /// Unknown gives Unknown, and Unknown | Unknown stays Unknown.
        /// </summary>
        public static TriState operator |(TriState left, TriState right)
        {
            TriStateValue result = TriStateValue.Unknown;
            if (left.Value == TriStateValue.True || right.Value == TriStateValue.True)
            {
                result = TriStateValue.True;
            }
            else if (left.Value == TriStateValue.False)
            {
                result = right.Value;
            }
            else if (right.Value == TriStateValue.False)
            {
                result = left.Value;
            }
            return new TriState(result);
        }
        /// <summary>
        /// False wins over anything, and with one side True the other side decides. So True &amp;
        /// Unknown gives Unknown, while Unknown &amp; False gives False.
        /// </summary>
        public static TriState operator &(TriState left, TriState right)
        {
            TriStateValue result = TriStateValue.Unknown;
            if (left.Value == TriStateValue.False || right.Value == TriStateValue.False)
            {
                result = TriStateValue.False;
            }
            else if (left.Value == TriStateValue.True && right.Value == TriStateValue.True)
            {
                result = TriStateValue.True;
            }
            else if (left.Value == TriStateValue.True)
            {
                result = right.Value;
            }
            else if (right.Value == TriStateValue.True)
            {
                result = left.Value;
            }
            return new TriState(result);
        }
    }
}
