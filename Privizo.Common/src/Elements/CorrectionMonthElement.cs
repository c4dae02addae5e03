/*
 * Holds a correction's month as a string, built empty or from the given text.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 補正の月です。
    /// </summary>
    public class CorrectionMonthElement : StringValueBaseElement
    {
        public CorrectionMonthElement() { }
        public CorrectionMonthElement(string value) : base(value) { }
    }
}
