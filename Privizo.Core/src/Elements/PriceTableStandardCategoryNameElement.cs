/*
 * Plain string name with no checks, so null and empty strings are stored as given.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public sealed class PriceTableStandardCategoryNameElement : StringValueBaseElement
    {
        [JsonConstructor]
        public PriceTableStandardCategoryNameElement() { }
        public PriceTableStandardCategoryNameElement(string value) : base(value) { }
    }
}
