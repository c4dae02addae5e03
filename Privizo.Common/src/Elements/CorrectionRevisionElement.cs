/*
 * Holds a correction's revision number as a short through ValueBaseElement<short>.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 補正の改訂番号です。
    /// </summary>
    public class CorrectionRevisionElement : ValueBaseElement<short>
    {
        public CorrectionRevisionElement() { }
        public CorrectionRevisionElement(short value) : base(value) { }
    }
}
