/*
 * Holds a formula's row number as an int through ValueBaseElement<int>.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 計算式の行番号です。
    /// </summary>
    public class RowNumberElement : ValueBaseElement<int>
    {
        public RowNumberElement() { }
        public RowNumberElement(int value) : base(value) { }
    }
}
