/*
 * Holds the yen stop digit as a YenStopLengthType value through ValueBaseElement, with no int
 * constructor.
 */
using Privizo.Types;
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 円止めの桁です。
    /// </summary>
    public class YenStopLengthElement : ValueBaseElement<YenStopLengthType>
    {
        public YenStopLengthElement() { }
        public YenStopLengthElement(YenStopLengthType value) : base(value) { }
    }
}
