/*
 * Text value that takes part in formula evaluation as a NumericFactor. Every constructor hands the
 * base a string, whether from a quoted literal, a boolean, a number or another factor's text, and
 * Eval pushes the value itself onto the stack. Conversions parse the text and fall back to zero or
 * false when parsing fails. Comparisons work on the text ordinally rather than numerically, and
 * every rounding operation throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Deveel.Math;
using Privizo.Common.Calculator.Formulas;
using Privizo.Common.Calculator.Types;
using Privizo.Common.Utility;

namespace Privizo.Common.Calculator.Factors
{
    public class StringFactor : NumericFactor
    {
        /// <summary>
        /// Hides the base property; the cast holds because every constructor stores a string.
        /// </summary>
        public new string BaseValue
        {
            get => (string)base.BaseValue;
        }

        public StringFactor(string str, bool noQuote = false) : base(Init(str, noQuote))
        {
        }
        /// <summary>
        /// Unless noQuote is set, removes one pair of enclosing double quotes: the five characters
        /// "abc" including the quotes yield abc. A single quote character is kept, since it is
        /// shorter than two.
        /// </summary>
        private static string Init(string str, bool noQuote)
        {
            if (!noQuote)
            {
                if (str.Length >= 2 && str[0] == '"' && str[str.Length - 1] == '"')
                    return str.Substring(1, str.Length - 2);
                else
                    return str;
            }
            else
                return str;
        }
        /// <summary>
        /// Stored as "true" or "false", the same spelling that ToBool accepts.
        /// </summary>
        public StringFactor(bool flag) : base(flag ? "true" : "false")
        {
        }

        public StringFactor(int val) : base(val.ToString(CultureInfo.InvariantCulture))
        {
        }

        /// <summary>
        /// Numbers are formatted with the invariant culture, so 1.5 is always stored as "1.5",
        /// whatever the machine locale.
        /// </summary>
        public StringFactor(double val) : base(val.ToString(CultureInfo.InvariantCulture))
        {
        }

        public StringFactor(decimal val) : base(val.ToString(CultureInfo.InvariantCulture))
        {
        }

        /// <summary>
        /// A null argument stores the empty string instead of failing; the Factor constructor below
        /// does the same.
        /// </summary>
        public StringFactor(BigDecimalGm val) : base(val == null ? "" : val.ToString())
        {
        }
        public StringFactor(Factor o) : base(o == null ? "" : o.ToString())
        {
        }

        /// <summary>
        /// A literal evaluates to itself; a null stack throws ArgumentException.
        /// </summary>
        public override bool Eval(Stack<Factor> stack, Dictionary<string, Factor> variables, FormulaSet formulas = null)
        {
            if (stack == null)
                throw new ArgumentException();

            stack.Push(this);
            return true;
        }

        /// <summary>
        /// Parsing is delegated to Utility.TryParseRoundDecimal, and any failure yields 0.
        /// </summary>
        public override decimal ToDecimal()
        {
            decimal val;
            if (Utility.Utility.TryParseRoundDecimal(BaseValue, out val))
                return val;
            else
                return 0m;
        }
        /// <summary>
        /// Accepts exponents and thousands separators under the invariant culture, so "1,234.5"
        /// gives 1234.5; unparseable text gives 0.
        /// </summary>
        public override double ToDouble()
        {
            double val;
            if (!double.TryParse(BaseValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out val))
                return 0;
            else
                return val;
        }

        public override BigDecimalGm ToBigDecimal()
        {
            BigDecimal val;
            if (BigDecimal.TryParse(BaseValue, out val))
                return new BigDecimalGm(val);
            else
                return new BigDecimalGm(0);
        }

        /// <summary>
        /// int.TryParse here uses the current culture and the integer style, so "12.0" or "1,000"
        /// fail and give 0.
        /// </summary>
        public override int ToInt()
        {
            int val;
            if (!int.TryParse(BaseValue, out val))
                return 0;
            else
                return val;
        }

        public override string ToString()
        {
            return BaseValue;
        }

        /// <summary>
        /// Integer text is true when non-zero ("2" is true, "0" is false). Any other text is true
        /// only when it is exactly "true", so "True" is false.
        /// </summary>
        public override bool ToBool()
        {
            int val;
            if (!int.TryParse(BaseValue, out val))
                return BaseValue == "true";
            else
                return val != 0;
        }

        /// <summary>
        /// Equality compares the text of both sides with case-sensitive ordinal string equality,
        /// not their numeric values; a null argument throws ArgumentException.
        /// </summary>
        public override BoolFactor Eq(NumericFactor value)
        {
            if (value == null)
                throw new ArgumentException();

            return new BoolFactor(ToString() == value.ToString());
        }

        public override BoolFactor Ne(NumericFactor value)
        {
            if (value == null)
                throw new ArgumentException();

            return new BoolFactor(ToString() != value.ToString());
        }

        /// <summary>
        /// Ordering is ordinal on the text, so "10" is less than "9" because '1' sorts before '9'.
        /// Le, Gt and Ge follow the same rule.
        /// </summary>
        public override BoolFactor Lt(NumericFactor value)
        {
            if (value == null)
                throw new ArgumentException();

            return new BoolFactor(string.CompareOrdinal(this.ToString(), value.ToString()) < 0);
        }

        public override BoolFactor Le(NumericFactor value)
        {
            if (value == null)
                throw new ArgumentException();

            return new BoolFactor(string.CompareOrdinal(ToString(), value.ToString()) <= 0);
        }

        public override BoolFactor Gt(NumericFactor value)
        {
            if (value == null)
                throw new ArgumentException();

            return new BoolFactor(string.CompareOrdinal(ToString(), value.ToString()) > 0);
        }

        public override BoolFactor Ge(NumericFactor value)
        {
            if (value == null)
                throw new ArgumentException();

            return new BoolFactor(string.CompareOrdinal(ToString(), value.ToString()) >= 0);
        }

        /// <summary>
        /// Wraps a computed BigDecimalGm as a StringFactor holding its text, or the empty string
        /// for null.
        /// </summary>
        protected override NumericFactor Create(BigDecimalGm value)
        {
            return new StringFactor(value);
        }

        /// <summary>
        /// Text has no digits to round, so this method and every rounding variant below throw
        /// NotSupportedException.
        /// </summary>
        public override NumericFactor RoundUp(NumericFactor value)
        {
            throw new NotSupportedException();
        }

        public override NumericFactor Round(NumericFactor value)
        {
            throw new NotSupportedException();
        }

        public override NumericFactor Round56(NumericFactor value)
        {
            throw new NotSupportedException();
        }

        public override NumericFactor RoundJIS(NumericFactor value)
        {
            throw new NotSupportedException();
        }

        public override NumericFactor LeftRoundJIS(NumericFactor value)
        {
            throw new NotSupportedException();
        }

        public override NumericFactor RoundDownM(NumericFactor value)
        {
            throw new NotSupportedException();
        }

        public override NumericFactor RoundUpM(NumericFactor value)
        {
            throw new NotSupportedException();
        }

        public override NumericFactor RoundM(NumericFactor value)
        {
            throw new NotSupportedException();
        }

        public override NumericFactor Round56M(NumericFactor value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The left-digit rounding family throws NotSupportedException as well.
        /// </summary>
        public override NumericFactor LeftRoundDown(NumericFactor leftDigits)
        {
            throw new NotSupportedException();
        }

        public override NumericFactor LeftRoundUp(NumericFactor leftDigits)
        {
            throw new NotSupportedException();
        }

        public override NumericFactor LeftRound(NumericFactor leftDigits)
        {
            throw new NotSupportedException();
        }

        public override NumericFactor LeftRound56(NumericFactor leftDigits)
        {
            throw new NotSupportedException();
        }

        public override NumericFactor LeftRoundDownM(NumericFactor leftDigits)
        {
            throw new NotSupportedException();
        }

        public override NumericFactor LeftRoundUpM(NumericFactor leftDigits)
        {
            throw new NotSupportedException();
        }

        public override NumericFactor LeftRoundM(NumericFactor leftDigits)
        {
            throw new NotSupportedException();
        }

        public override NumericFactor LeftRound56M(NumericFactor leftDigits)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// RoundDown throws like the other rounding operations.
        /// </summary>
        public override NumericFactor RoundDown(NumericFactor value)
        {
            throw new NotSupportedException();
        }
    }
}
