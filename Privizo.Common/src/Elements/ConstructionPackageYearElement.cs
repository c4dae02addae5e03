/*
 * Holds a construction package's year as a string, built empty or from the given text.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 施工パッケージの年です。
    /// </summary>
    public class ConstructionPackageYearElement : StringValueBaseElement
    {
        public ConstructionPackageYearElement() { }
        public ConstructionPackageYearElement(string value) : base(value) { }
    }
}
