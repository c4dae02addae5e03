/*
 * 施工パッケージ発注者分類コード.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    /// <summary>
    /// An orderer category code of a construction package, stored by VariableCodeBaseElement; Clone
    /// creates a new element and assigns the same code string through Value.
    /// </summary>
    public sealed class ConstructionPackageOrdererCategoryCodeElement : VariableCodeBaseElement, Privizo.Common.ICloneable<ConstructionPackageOrdererCategoryCodeElement>
    {
        [JsonConstructor]
        public ConstructionPackageOrdererCategoryCodeElement() { }
        public ConstructionPackageOrdererCategoryCodeElement(string value) : base(value) { }
        public ConstructionPackageOrdererCategoryCodeElement Clone() => new ConstructionPackageOrdererCategoryCodeElement { Value = this.Value };
    }
}
