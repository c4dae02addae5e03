/*
 * 施工パッケージ年.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    /// <summary>
    /// A year of a construction package held as a string by YearBaseElement; Clone assigns it
    /// through the Value setter.
    /// </summary>
    public sealed class ConstructionPackageYearElement : YearBaseElement, Privizo.Common.ICloneable<ConstructionPackageYearElement>
    {
        [JsonConstructor]
        public ConstructionPackageYearElement() { }
        public ConstructionPackageYearElement(string value) : base(value) { }
        public ConstructionPackageYearElement Clone() => new ConstructionPackageYearElement { Value = this.Value };
    }
}
