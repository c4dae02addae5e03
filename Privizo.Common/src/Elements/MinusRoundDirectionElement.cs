/*
 * Holds the rounding direction for negative values as a RoundDirectionType; unlike some enum
 * elements, it has no int constructor.
 */
using Privizo.Types;
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// マイナス値の丸め方向です。
    /// </summary>
    public class MinusRoundDirectionElement : ValueBaseElement<RoundDirectionType>
    {
        public MinusRoundDirectionElement() { }
        public MinusRoundDirectionElement(RoundDirectionType value) : base(value) { }
    }
}
