/*
 * Represents a true/false value as a numeric factor so it can pass through the same stack
 * evaluation and conversions as numbers. Constructors reduce strings, doubles and other numeric
 * factors to a bool, Eval pushes the factor itself as an operand, and the conversions map true to
 * 1 and false to 0. And, Or and Not each return a new factor, while every rounding override throws
 * NotImplementedException.
 */
using System;
using System.Collections.Generic;
using Privizo.Common.Calculator.Formulas;
using Privizo.Common.Calculator.Types;

namespace Privizo.Common.Calculator.Factors
{
    // bool値のファクター
    public class BoolFactor : NumericFactor
    {
        // 計算時に使われる値
        public new bool BaseValue
        {
            get { return (bool) base.BaseValue; }
        }

        /// <summary>
        /// Only a case-insensitive "true" gives true; null, "1", "yes" and any other text give
        /// false.
        /// </summary>
        public BoolFactor(string value) : base(value != null && value.ToLower() == "true")
        {
        }

        public BoolFactor(bool value) : base(value)
        {
        }

        /// <summary>
        /// Any value other than zero is true, including NaN because NaN.Equals(0) is false; both
        /// 0.0 and -0.0 give false.
        /// </summary>
        public BoolFactor(double value) : base(!value.Equals(0))
        {
        }

        /// <summary>
        /// Uses the other factor's ToBool, so a BigDecimalFactor is true when nonzero; null gives
        /// false instead of throwing.
        /// </summary>
        public BoolFactor(NumericFactor o) : base(o != null && o.ToBool())
        {
        }

        // 自身をスタックにプッシュ
        public override bool Eval(Stack<Factor> stack, Dictionary<string, Factor> variables,
            FormulaSet formulas = null)
        {
            // A literal evaluates to itself: it is pushed unchanged for the next operator or
            // function to pop.
            if (stack == null)
            {
                throw new ArgumentException();
            }
            stack.Push(this);
            return true;
        }

        public override decimal ToDecimal()
        {
            return BaseValue ? 1.0m : 0.0m;
        }

        public override double ToDouble()
        {
            return BaseValue ? 1.0 : 0.0;
        }

        public override int ToInt()
        {
            return BaseValue ? 1 : 0;
        }

        public override string ToString()
        {
            // Renders as "1" or "0" rather than True/False, so concatenating a bool produces a
            // digit.
            return BaseValue ? "1" : "0";
        }

        public BoolFactor And(BoolFactor o)
        {
            // A null argument is rejected with ArgumentException; otherwise a new factor holds the
            // logical AND of the two values.
            if (o == null)
            {
                throw new ArgumentException();
            }
            return new BoolFactor(BaseValue && (o.BaseValue));
        }

        public BoolFactor Or(BoolFactor o)
        {
            return new BoolFactor(BaseValue || (o.BaseValue));
        }

        public override BoolFactor Not()
        {
            return new BoolFactor(!BaseValue);
        }

        protected override NumericFactor Create(BigDecimalGm value)
        {
            // Converts the computed value through BigDecimalGm's explicit bool conversion so the
            // result stays a BoolFactor.
            return new BoolFactor((bool) value);
        }

        public override BigDecimalGm ToBigDecimal()
        {
            // Returns 1 or 0, matching ToInt and ToDecimal, so a bool mixes with arithmetic as a
            // number.
            return BaseValue ? new BigDecimalGm(1) : new BigDecimalGm(0);
        }

        public override bool ToBool()
        {
            return BaseValue;
        }

        /// <summary>
        /// Applying any rounding or left-rounding function to a bool operand ends here or in one of
        /// the overloads below with NotImplementedException.
        /// </summary>
        public override NumericFactor Round(NumericFactor value)
        {
            throw new NotImplementedException();
        }

        public override NumericFactor RoundM(NumericFactor value)
        {
            throw new NotImplementedException();
        }

        public override NumericFactor RoundUp(NumericFactor value)
        {
            throw new NotImplementedException();
        }

        public override NumericFactor RoundUpM(NumericFactor value)
        {
            throw new NotImplementedException();
        }

        public override NumericFactor Round56(NumericFactor value)
        {
            throw new NotImplementedException();
        }

        public override NumericFactor Round56M(NumericFactor value)
        {
            throw new NotImplementedException();
        }

        public override NumericFactor RoundDown(NumericFactor value)
        {
            throw new NotImplementedException();
        }

        public override NumericFactor RoundDownM(NumericFactor value)
        {
            throw new NotImplementedException();
        }

        public override NumericFactor RoundJIS(NumericFactor value)
        {
            throw new NotImplementedException();
        }

        public override NumericFactor LeftRoundJIS(NumericFactor value)
        {
            throw new NotImplementedException();
        }

        public override NumericFactor LeftRoundUp(NumericFactor leftDigits)
        {
            throw new NotImplementedException();
        }

        public override NumericFactor LeftRoundDown(NumericFactor leftDigits)
        {
            throw new NotImplementedException();
        }

        public override NumericFactor LeftRound(NumericFactor leftDigits)
        {
            throw new NotImplementedException();
        }

        public override NumericFactor LeftRound56(NumericFactor leftDigits)
        {
            throw new NotImplementedException();
        }

        public override NumericFactor LeftRoundDownM(NumericFactor leftDigits)
        {
            throw new NotImplementedException();
        }

        public override NumericFactor LeftRoundUpM(NumericFactor leftDigits)
        {
            throw new NotImplementedException();
        }

        public override NumericFactor LeftRoundM(NumericFactor leftDigits)
        {
            throw new NotImplementedException();
        }

        public override NumericFactor LeftRound56M(NumericFactor leftDigits)
        {
            throw new NotImplementedException();
        }
    }
}
