/*
 * The rounding of a quantity: one method at one length, written as a round formula.
 */
using Privizo.Core.Elements;
using Privizo.Types;

namespace Privizo.Core.Entities
{
    /// <summary>
    /// The rounding of a quantity: one method at one length, written as a round formula.
    /// </summary>
    public class QuantityRoundSettingEntity : Privizo.Common.ICloneable<QuantityRoundSettingEntity>
    {
        public RoundLengthElement RoundLength { get; private set; }
        public RoundMethodElement RoundMethod { get; private set; }

        [Newtonsoft.Json.JsonConstructor]
        public QuantityRoundSettingEntity(RoundLengthElement roundLength, RoundMethodElement roundMethod)
        {
            RoundLength = roundLength ?? new RoundLengthElement(0);
            RoundMethod = roundMethod ?? new RoundMethodElement(RoundMethodType.None);
        }

        /// <summary>
        /// From a round formula such as "{2:3:1}"; "{0}" or anything else gives no rounding.
        /// </summary>
        public QuantityRoundSettingEntity(string roundFormula) : this(null, null)
        {
            var parts = (roundFormula ?? string.Empty).Trim('{', '}').Split(':');
            if (parts.Length == 3 && parts[0] == "2" && int.TryParse(parts[1], out var method) && int.TryParse(parts[2], out var length))
            {
                SetValues(new RoundLengthElement(length), new RoundMethodElement(method));
            }
        }

        public QuantityRoundSettingEntity(QuantityRoundSettingEntity source) : this(source.RoundLength.Clone(), source.RoundMethod.Clone()) { }

        public void SetValues(RoundLengthElement roundLength, RoundMethodElement roundMethod)
        {
            RoundLength = roundLength;
            RoundMethod = roundMethod;
        }

        public void SetValues(int roundLength, RoundMethodType roundMethod)
        {
            RoundLength.Value = roundLength;
            RoundMethod.Value = roundMethod;
        }

        public QuantityRoundSettingEntity Clone() => new QuantityRoundSettingEntity(this);

        public override string ToString() => RoundMethod.Value == RoundMethodType.None ? "{0}" : $"{{2:{(int)RoundMethod.Value}:{RoundLength.Value}}}";
    }
}
