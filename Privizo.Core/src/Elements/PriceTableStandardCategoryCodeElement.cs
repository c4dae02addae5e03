/*
 * Category code string validated here rather than in a base constructor: null, or text longer than
 * the inherited MaxLength, throws before Value is assigned.
 */
using Newtonsoft.Json;
using System;

namespace Privizo.Core.Elements
{
    public class PriceTableStandardCategoryCodeElement : VariableCodeBaseElement
    {
        [JsonConstructor]
        public PriceTableStandardCategoryCodeElement() { }
        public PriceTableStandardCategoryCodeElement(string value)
        {
            if (value == null) { throw new ArgumentNullException(); }
            if (value.Length > this.MaxLength) { throw new ArgumentOutOfRangeException(); }
            this.Value = value;
        }
    }
}
