/*
 * Holds a position inside a formula as an int through ValueBaseElement<int>.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 式の中の位置です。
    /// </summary>
    public class PositionElement : ValueBaseElement<int>
    {
        public PositionElement() { }
        public PositionElement(int value) : base(value) { }
    }
}
