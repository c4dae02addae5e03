/*
 * PDF照合不可.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    /// <summary>
    /// A flag saying PDF matching cannot be done; bool storage and the int-to-bool constructor come
    /// from BoolValueBaseElement.
    /// </summary>
    public sealed class CanNotPDFMatchingElement : BoolValueBaseElement, Privizo.Common.ICloneable<CanNotPDFMatchingElement>
    {
        [JsonConstructor]
        public CanNotPDFMatchingElement() { }
        public CanNotPDFMatchingElement(bool value) : base(value) { }
        public CanNotPDFMatchingElement(int value) : base(value) { }
        /// <summary>
        /// Clone copies the bool.
        /// </summary>
        public CanNotPDFMatchingElement Clone() => new CanNotPDFMatchingElement(this.Value);
    }
}
