/*
 * 施工パッケージ月.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    /// <summary>
    /// A month of a construction package held as a string through MonthBaseElement; Clone copies it
    /// through the Value setter rather than the string constructor.
    /// </summary>
    public sealed class ConstructionPackageMonthElement : MonthBaseElement, Privizo.Common.ICloneable<ConstructionPackageMonthElement>
    {
        [JsonConstructor]
        public ConstructionPackageMonthElement() { }
        public ConstructionPackageMonthElement(string value) : base(value) { }
        public ConstructionPackageMonthElement Clone() => new ConstructionPackageMonthElement { Value = this.Value };
    }
}
