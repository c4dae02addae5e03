/*
 * Holds a correction's year as a string, built empty or from the given text.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 補正の年です。
    /// </summary>
    public class CorrectionYearElement : StringValueBaseElement
    {
        public CorrectionYearElement() { }
        public CorrectionYearElement(string value) : base(value) { }
    }
}
