/*
 * Holds as a bool whether rows are divided by level, through ValueBaseElement<bool>.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 階層で分けるかどうかです。
    /// </summary>
    public class IsDivideLevelElement : ValueBaseElement<bool>
    {
        public IsDivideLevelElement() { }
        public IsDivideLevelElement(bool value) : base(value) { }
    }
}
