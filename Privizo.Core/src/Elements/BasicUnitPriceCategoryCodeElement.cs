/*
 * 基礎単価分類コード.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public sealed class BasicUnitPriceCategoryCodeElement : VariableCodeBaseElement, Privizo.Common.ICloneable<BasicUnitPriceCategoryCodeElement>
    {
        /// <summary>
        /// Json.NET creates the element through this constructor and then assigns Value.
        /// </summary>
        [JsonConstructor]
        public BasicUnitPriceCategoryCodeElement() { }
        public BasicUnitPriceCategoryCodeElement(string value) : base(value) { }
        /// <summary>
        /// Returns a separate element with the same Value, filled in through the object initializer
        /// rather than the string constructor.
        /// </summary>
        public BasicUnitPriceCategoryCodeElement Clone() => new BasicUnitPriceCategoryCodeElement { Value = this.Value };
    }
}
