/*
 * District code that also carries a district name in a separate Element<string>, created with the
 * object and filled by the two-argument constructor.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public class UnitPriceDistrictCodeElement : VariableCodeBaseElement
    {
        public Element<string> UnitPriceDistrictName { get; } = new Element<string>();

        [JsonConstructor]
        public UnitPriceDistrictCodeElement() { }
        public UnitPriceDistrictCodeElement(string value, string nameValue) : base(value) { this.UnitPriceDistrictName.Value = nameValue; }
    }
}
