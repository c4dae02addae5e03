/*
 * Holds the hierarchy level to divide at as an int through ValueBaseElement<int>.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 分ける階層です。
    /// </summary>
    public class DivideLevelElement : ValueBaseElement<int>
    {
        public DivideLevelElement() { }
        public DivideLevelElement(int value) : base(value) { }
    }
}
