/*
 * Selection unit price kept as text; unlike UnitPriceElement it offers no decimal conversion.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public class SelectionUnitPriceElement : StringValueBaseElement
    {
        [JsonConstructor]
        public SelectionUnitPriceElement() { }
        public SelectionUnitPriceElement(string value) : base(value) { }
    }
}
