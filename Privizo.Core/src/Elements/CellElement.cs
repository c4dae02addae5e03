/*
 * 表のセル位置.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    /// <summary>
    /// Keeps the cell position as a string in StringValueBaseElement; Clone copies it through the
    /// Value setter.
    /// </summary>
    public sealed class CellElement : StringValueBaseElement, Privizo.Common.ICloneable<CellElement>
    {
        [JsonConstructor]
        public CellElement() { }
        public CellElement(string value) : base(value) { }
        public CellElement Clone() => new CellElement { Value = this.Value };
    }
}
