/*
 * 基礎単価集計分類コード.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public sealed class AggregateCategoryCodeElement : VariableCodeBaseElement, Privizo.Common.ICloneable<AggregateCategoryCodeElement>
    {
        /// <summary>
        /// Json.NET creates the element through this constructor and then assigns Value.
        /// </summary>
        [JsonConstructor]
        public AggregateCategoryCodeElement() { }
        public AggregateCategoryCodeElement(string value) : base(value) { }
        /// <summary>
        /// Returns a new element holding this one's Value, set through the object initializer.
        /// </summary>
        public AggregateCategoryCodeElement Clone() => new AggregateCategoryCodeElement { Value = this.Value };
    }
}
