/*
 * 基礎単価分類名.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    /// <summary>
    /// Unlike the code elements, this name derives from StringValueBaseElement rather than
    /// VariableCodeBaseElement.
    /// </summary>
    public sealed class BasicUnitPriceCategoryNameElement : StringValueBaseElement, Privizo.Common.ICloneable<BasicUnitPriceCategoryNameElement>
    {
        [JsonConstructor]
        public BasicUnitPriceCategoryNameElement() { }
        public BasicUnitPriceCategoryNameElement(string value) : base(value) { }
        /// <summary>
        /// Returns a new element with this one's Value, set through the initializer.
        /// </summary>
        public BasicUnitPriceCategoryNameElement Clone() => new BasicUnitPriceCategoryNameElement { Value = this.Value };
    }
}
