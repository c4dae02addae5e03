/*
 * Holds as a bool whether yen stop is applied, through ValueBaseElement<bool>.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 円止めするかどうかです。
    /// </summary>
    public class IsYenStopElement : ValueBaseElement<bool>
    {
        public IsYenStopElement() { }
        public IsYenStopElement(bool value) : base(value) { }
    }
}
