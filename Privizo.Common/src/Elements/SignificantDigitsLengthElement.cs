/*
 * Holds the count of significant digits as an int through ValueBaseElement<int>.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 有効桁数です。
    /// </summary>
    public class SignificantDigitsLengthElement : ValueBaseElement<int>
    {
        public SignificantDigitsLengthElement() { }
        public SignificantDigitsLengthElement(int value) : base(value) { }
    }
}
