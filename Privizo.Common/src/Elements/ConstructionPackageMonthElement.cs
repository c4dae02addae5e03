/*
 * Holds a construction package's month as a string, built empty or from the given text.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 施工パッケージの月です。
    /// </summary>
    public class ConstructionPackageMonthElement : StringValueBaseElement
    {
        public ConstructionPackageMonthElement() { }
        public ConstructionPackageMonthElement(string value) : base(value) { }
    }
}
