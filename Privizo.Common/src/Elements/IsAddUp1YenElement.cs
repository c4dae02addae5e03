/*
 * Holds as a bool whether 1 yen is added, through ValueBaseElement<bool>.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 1円を加算するかどうかです。
    /// </summary>
    public class IsAddUp1YenElement : ValueBaseElement<bool>
    {
        public IsAddUp1YenElement() { }
        public IsAddUp1YenElement(bool value) : base(value) { }
    }
}
