/*
 * Holds the rounding kind as the enum nested in RoundKindType, through ValueBaseElement.
 */
using Privizo.Types;
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 丸め方式です。
    /// </summary>
    public class RoundKindElement : ValueBaseElement<RoundKindType.EnumRoundKind>
    {
        public RoundKindElement() { }
        public RoundKindElement(RoundKindType.EnumRoundKind value) : base(value) { }
    }
}
