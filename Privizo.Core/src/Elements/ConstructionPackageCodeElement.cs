/*
 * 施工パッケージコード.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    /// <summary>
    /// A construction package code whose storage comes from VariableCodeBaseElement; Clone copies
    /// the code through the Value setter on a new element.
    /// </summary>
    public sealed class ConstructionPackageCodeElement : VariableCodeBaseElement, Privizo.Common.ICloneable<ConstructionPackageCodeElement>
    {
        [JsonConstructor]
        public ConstructionPackageCodeElement() { }
        public ConstructionPackageCodeElement(string value) : base(value) { }
        public ConstructionPackageCodeElement Clone() => new ConstructionPackageCodeElement { Value = this.Value };
    }
}
