/*
 * Holds the number of digits to round to as an int through ValueBaseElement<int>.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 丸め桁数です。
    /// </summary>
    public class RoundLengthElement : ValueBaseElement<int>
    {
        public RoundLengthElement() { }
        public RoundLengthElement(int value) : base(value) { }
    }
}
