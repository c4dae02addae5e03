/*
 * One price rounding rule from the round setting master: rounding to RoundLength decimals, then to
 * SignificantDigitsLength significant digits, then the yen stop. ToString gives the rule as the
 * calculator's round formula: "{0}" for none, "{2:method:length}" for one step,
 * "{2:(method:length),(method:length)...}" for several.
 */
using Newtonsoft.Json;
using Privizo.Common;
using Privizo.Core.Elements;
using Privizo.Types;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Core.Entities
{
    /// <summary>
    /// Each part is an element object holding a Value. The properties have no setters, but
    /// SetValues and SetValueByRoundFormulaString write into those elements, so anyone holding the
    /// same element objects sees the change.
    /// </summary>
    public class PriceRoundSettingEntity : ICloneable<PriceRoundSettingEntity>
    {
        public IsYenStopElement IsYenStop { get; }
        public YenStopLengthElement YenStopLength { get; }
        public YenStopMethodElement YenStopMethod { get; }
        public IsSignificantDigitsElement IsSignificantDigits { get; }
        public SignificantDigitsLengthElement SignificantDigitsLength { get; }
        public SignificantDigitsMethodElement SignificantDigitsMethod { get; }
        public RoundLengthElement RoundLength { get; }
        public RoundMethodElement RoundMethod { get; }

        /// <summary>
        /// Newtonsoft.Json fills instances through this constructor, and the elements are kept as
        /// given.
        /// </summary>
        [JsonConstructor]
        public PriceRoundSettingEntity(IsYenStopElement isYenStop, YenStopLengthElement yenStopLength, YenStopMethodElement yenStopMethod,
            IsSignificantDigitsElement isSignificantDigits, SignificantDigitsLengthElement significantDigitsLength, SignificantDigitsMethodElement significantDigitsMethod,
            RoundLengthElement roundLength, RoundMethodElement roundMethod)
        {
            IsYenStop = isYenStop;
            YenStopLength = yenStopLength;
            YenStopMethod = yenStopMethod;
            IsSignificantDigits = isSignificantDigits;
            SignificantDigitsLength = significantDigitsLength;
            SignificantDigitsMethod = significantDigitsMethod;
            RoundLength = roundLength;
            RoundMethod = roundMethod;
        }

        /// <summary>
        /// A rule that does not round.
        /// </summary>
        public PriceRoundSettingEntity() : this(new IsYenStopElement(false), new YenStopLengthElement(YenStopLengthType.None), new YenStopMethodElement(RoundMethodType.None),
            new IsSignificantDigitsElement(false), new SignificantDigitsLengthElement(0), new SignificantDigitsMethodElement(RoundMethodType.None),
            new RoundLengthElement(0), new RoundMethodElement(RoundMethodType.None))
        {
        }

        /// <summary>
        /// Clones each element, so the new rule and the source can change apart.
        /// </summary>
        public PriceRoundSettingEntity(PriceRoundSettingEntity source) : this(source.IsYenStop.Clone(), source.YenStopLength.Clone(), source.YenStopMethod.Clone(),
            source.IsSignificantDigits.Clone(), source.SignificantDigitsLength.Clone(), source.SignificantDigitsMethod.Clone(), source.RoundLength.Clone(), source.RoundMethod.Clone())
        {
        }

        /// <summary>
        /// Overwrites all eight values in place; the element objects themselves stay the same.
        /// </summary>
        public void SetValues(bool isYenStop, YenStopLengthType yenStopLength, RoundMethodType yenStopMethod,
            bool isSignificantDigits, int significantDigitsLength, RoundMethodType significantDigitsMethod, int roundLength, RoundMethodType roundMethod)
        {
            IsYenStop.Value = isYenStop;
            YenStopLength.Value = yenStopLength;
            YenStopMethod.Value = yenStopMethod;
            IsSignificantDigits.Value = isSignificantDigits;
            SignificantDigitsLength.Value = significantDigitsLength;
            SignificantDigitsMethod.Value = significantDigitsMethod;
            RoundLength.Value = roundLength;
            RoundMethod.Value = roundMethod;
        }

        /// <summary>
        /// Reads a round formula as ToString writes it: the first plain step is the rounding, a
        /// left-hand step the significant digits, a plain step after those the yen stop.
        /// "{0}" or a formula that is not "{2:...}" gives no rounding.
        /// </summary>
        public void SetValueByRoundFormulaString(string roundFormula)
        {
            // Parses into a fresh rule with no rounding, so a part missing from the formula ends
            // up switched off instead of keeping its old value. The result is copied in at the end
            // by one SetValues call.
            var rule = new PriceRoundSettingEntity();
            // A null formula is treated as empty, which gives no rounding.
            var text = (roundFormula ?? string.Empty).Trim();
            // Only "{2:...}" is parsed. "{0}" and any other text leave the fresh rule as it is.
            if (text.StartsWith("{2:") && text.EndsWith("}"))
            {
                // Drops "{2:" and the final "}", splits the steps at commas, trims parentheses and
                // spaces, then splits method from length. "{2:(1:2),(3:-1)}" gives the pairs 1,2
                // and 3,-1, and "{2:1:2}" gives 1,2.
                var steps = text.Substring(3, text.Length - 4).Split(',').Select(x => x.Trim('(', ')', ' ').Split(':')).ToArray();
                foreach (var step in steps)
                {
                    // A step that doesn't split into exactly two parts, or has a part that isn't
                    // an integer, such as "(x:2)", is skipped.
                    if (step.Length != 2 || !int.TryParse(step[0], out var method) || !int.TryParse(step[1], out var length))
                    {
                        continue;
                    }
                    // A method above RoundJIS marks a significant digits step. Taking 5 off undoes
                    // the +5 that ToRoundFormula adds, and SetValues keeps every other part as
                    // parsed so far.
                    if (method > (int)RoundMethodType.RoundJIS)
                    {
                        rule.SetValues(rule.IsYenStop.Value, rule.YenStopLength.Value, rule.YenStopMethod.Value, true, length, (RoundMethodType)(method - 5), rule.RoundLength.Value, rule.RoundMethod.Value);
                    }
                    else if (rule.RoundMethod.Value == RoundMethodType.None && !rule.IsSignificantDigits.Value)
                    {
                        // The first plain step, if no significant digits step came before it, is
                        // the rounding, since ToRoundFormula writes the rounding first.
                        rule.RoundLength.Value = length;
                        rule.RoundMethod.Value = (RoundMethodType)method;
                    }
                    else
                    {
                        // Any other plain step is the yen stop. 1 - length undoes the length that
                        // ToRoundFormula writes, so a length of -1 gives the YenStopLengthType
                        // whose value is 2.
                        rule.IsYenStop.Value = true;
                        rule.YenStopLength.Value = (YenStopLengthType)(1 - length);
                        rule.YenStopMethod.Value = (RoundMethodType)method;
                    }
                }
            }
            SetValues(rule.IsYenStop.Value, rule.YenStopLength.Value, rule.YenStopMethod.Value, rule.IsSignificantDigits.Value, rule.SignificantDigitsLength.Value,
                rule.SignificantDigitsMethod.Value, rule.RoundLength.Value, rule.RoundMethod.Value);
        }

        /// <summary>
        /// Makes the same deep copy as the copy constructor.
        /// </summary>
        public PriceRoundSettingEntity Clone() => new PriceRoundSettingEntity(IsYenStop.Clone(), YenStopLength.Clone(), YenStopMethod.Clone(),
            IsSignificantDigits.Clone(), SignificantDigitsLength.Clone(), SignificantDigitsMethod.Clone(), RoundLength.Clone(), RoundMethod.Clone());

        /// <summary>
        /// Writes the current values as a round formula, which SetValueByRoundFormulaString can
        /// read back.
        /// </summary>
        public override string ToString() => ToRoundFormula(IsYenStop.Value, YenStopLength.Value, YenStopMethod.Value,
            IsSignificantDigits.Value, SignificantDigitsLength.Value, SignificantDigitsMethod.Value, RoundLength.Value, RoundMethod.Value);

        /// <summary>
        /// Collects up to three steps in the fixed order rounding, significant digits, yen stop. A
        /// part is skipped when its method is None or, for the last two, when its flag is off; the
        /// yen stop also needs a length.
        /// </summary>
        internal static string ToRoundFormula(bool isYenStop, YenStopLengthType yenStopLength, RoundMethodType yenStopMethod,
            bool isSignificantDigits, int significantDigitsLength, RoundMethodType significantDigitsMethod, int roundLength, RoundMethodType roundMethod)
        {
            var steps = new List<string>();
            if (roundMethod != RoundMethodType.None)
            {
                // Writes "method:length" using the enum's int value, so method 1 with RoundLength
                // 2 gives "1:2".
                steps.Add($"{(int)roundMethod}:{roundLength}");
            }
            if (isSignificantDigits && significantDigitsMethod != RoundMethodType.None)
            {
                // Significant digits count from the left: the plain methods take their left-hand kind.
                var method = (int)significantDigitsMethod <= (int)RoundMethodType.RoundJIS ? (int)significantDigitsMethod + 5 : (int)significantDigitsMethod;
                steps.Add($"{method}:{significantDigitsLength}");
            }
            if (isYenStop && yenStopLength != YenStopLengthType.None && yenStopMethod != RoundMethodType.None)
            {
                // 1 yen stop rounds to 0 decimals, 10 yen to -1, and so on.
                steps.Add($"{(int)yenStopMethod}:{1 - (int)yenStopLength}");
            }
            // With no step to apply, the formula is "{0}".
            if (steps.Count == 0)
            {
                return "{0}";
            }
            // One step is written bare and several each in parentheses. The rounding "1:2" alone
            // gives "{2:1:2}", and with a yen stop "3:-1" it gives "{2:(1:2),(3:-1)}".
            return steps.Count == 1 ? "{2:" + steps[0] + "}" : "{2:" + string.Join(",", steps.Select(x => "(" + x + ")")) + "}";
        }
    }
}
