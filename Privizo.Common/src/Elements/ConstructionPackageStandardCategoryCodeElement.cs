/*
 * Holds a construction package's standard category code as text, built empty or from the given
 * string.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 施工パッケージの基準分類コードです。
    /// </summary>
    public class ConstructionPackageStandardCategoryCodeElement : StringValueBaseElement
    {
        public ConstructionPackageStandardCategoryCodeElement() { }
        public ConstructionPackageStandardCategoryCodeElement(string value) : base(value) { }
    }
}
