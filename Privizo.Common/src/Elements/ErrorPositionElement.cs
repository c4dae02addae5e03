/*
 * Holds where an error occurred as an int through ValueBaseElement<int>.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// エラー位置です。
    /// </summary>
    public class ErrorPositionElement : ValueBaseElement<int>
    {
        public ErrorPositionElement() { }
        public ErrorPositionElement(int value) : base(value) { }
    }
}
