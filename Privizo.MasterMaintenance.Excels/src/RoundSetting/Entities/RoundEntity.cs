/*
 * Rounding rule shared by every round-setting row type: a length element and a method element,
 * both set once in the constructor.
 */
using Privizo.Elements;

namespace Privizo.MasterMaintenance.Excels.RoundSetting.Entities
{
    /// <summary>
    /// 丸め
    /// </summary>
    public sealed class RoundEntity
    {
        public RoundLengthElement RoundLength { get; }

        public RoundMethodElement RoundMethod { get; }

        public RoundEntity(RoundLengthElement roundLength, RoundMethodElement roundMethod)
        {
            RoundLength = roundLength;
            RoundMethod = roundMethod;
        }
    }
}
