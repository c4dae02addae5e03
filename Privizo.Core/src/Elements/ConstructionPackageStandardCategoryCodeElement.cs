/*
 * 施工パッケージ基準分類コード.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    /// <summary>
    /// A standard category code of a construction package, stored by VariableCodeBaseElement; Clone
    /// builds a new element and sets the same code string through the Value setter.
    /// </summary>
    public sealed class ConstructionPackageStandardCategoryCodeElement : VariableCodeBaseElement, Privizo.Common.ICloneable<ConstructionPackageStandardCategoryCodeElement>
    {
        [JsonConstructor]
        public ConstructionPackageStandardCategoryCodeElement() { }
        public ConstructionPackageStandardCategoryCodeElement(string value) : base(value) { }
        public ConstructionPackageStandardCategoryCodeElement Clone() => new ConstructionPackageStandardCategoryCodeElement { Value = this.Value };
    }
}
