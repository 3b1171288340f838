// Stand-in for torneTec.EIF.Action (the action language): the values an action computes with.
using System;

namespace torneTec.EIF.Action
{
    // A number that may be invalid. (bool) is the validity, (int)/(ulong) the number.
    public class ValueType
    {
        private ulong number;
        private bool valid;

        public static readonly ValueType Invalid = new ValueType();

        public ValueType()
        {
        }

        public bool ValueValid => valid;

        public static ValueType New<T>(ulong number) where T : ValueType
        {
            var value = (T)Activator.CreateInstance(typeof(T), true);
            value.number = number;
            value.valid = true;
            return value;
        }

        // Arithmetic of this value type; the result is a new valid value or Invalid. The base type has none.
        internal virtual ValueType Unary(string op, ulong a)
        {
            return Invalid;
        }

        internal virtual ValueType Binary(string op, ulong a, ulong b)
        {
            return Invalid;
        }

        public static explicit operator bool(ValueType value) => value != null && value.valid;

        public static explicit operator int(ValueType value) => unchecked((int)(value?.number ?? 0));

        public static explicit operator ulong(ValueType value) => value?.number ?? 0;

        public static bool operator !(ValueType value) => !(bool)value;

        public override string ToString() => valid ? number.ToString() : "invalid";
    }

    // 64-bit unsigned arithmetic with wrap-around; comparisons and logical operators give 1 or 0.
    public class ValueTypeUInt64 : ValueType
    {
        public ValueTypeUInt64()
        {
        }

        internal override ValueType Unary(string op, ulong a)
        {
            switch (op)
            {
                case "-": return New<ValueTypeUInt64>(unchecked(0UL - a));
                case "~": return New<ValueTypeUInt64>(~a);
                case "!": return New<ValueTypeUInt64>(a == 0 ? 1UL : 0UL);
                default: return Invalid;
            }
        }

        internal override ValueType Binary(string op, ulong a, ulong b)
        {
            ulong r;
            switch (op)
            {
                case "*": r = unchecked(a * b); break;
                case "/": if (b == 0) { return Invalid; } r = a / b; break;
                case "%": if (b == 0) { return Invalid; } r = a % b; break;
                case "+": r = unchecked(a + b); break;
                case "-": r = unchecked(a - b); break;
                case "<<": r = b >= 64 ? 0 : a << (int)b; break;
                case ">>": r = b >= 64 ? 0 : a >> (int)b; break;
                case "<": r = a < b ? 1UL : 0UL; break;
                case "<=": r = a <= b ? 1UL : 0UL; break;
                case ">": r = a > b ? 1UL : 0UL; break;
                case ">=": r = a >= b ? 1UL : 0UL; break;
                case "==": r = a == b ? 1UL : 0UL; break;
                case "!=": r = a != b ? 1UL : 0UL; break;
                case "&": r = a & b; break;
                case "^": r = a ^ b; break;
                case "|": r = a | b; break;
                case "&&": r = (a != 0 && b != 0) ? 1UL : 0UL; break;
                case "||": r = (a != 0 || b != 0) ? 1UL : 0UL; break;
                default: return Invalid;
            }
            return New<ValueTypeUInt64>(r);
        }
    }
}
