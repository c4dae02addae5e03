/*
 * 表のセル値.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public sealed class CellValueElement : StringValueBaseElement, Privizo.Common.ICloneable<CellValueElement>
    {
        [JsonConstructor]
        public CellValueElement() { }
        public CellValueElement(string value) : base(value) { }
        /// <summary>
        /// Cloning assigns Value on a fresh element, so the copy can change without touching the
        /// source cell value.
        /// </summary>
        public CellValueElement Clone() => new CellValueElement { Value = this.Value };
    }
}
