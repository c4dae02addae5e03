/*
 * Holds a construction package's orderer category code as text, built empty or from the given
 * string.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 施工パッケージの発注者分類コードです。
    /// </summary>
    public class ConstructionPackageOrdererCategoryCodeElement : StringValueBaseElement
    {
        public ConstructionPackageOrdererCategoryCodeElement() { }
        public ConstructionPackageOrdererCategoryCodeElement(string value) : base(value) { }
    }
}
