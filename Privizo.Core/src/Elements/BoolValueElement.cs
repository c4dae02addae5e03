/*
 * 真偽値.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public sealed class BoolValueElement : BoolValueBaseElement, Privizo.Common.ICloneable<BoolValueElement>
    {
        [JsonConstructor]
        public BoolValueElement() { }
        public BoolValueElement(bool value) : base(value) { }
        /// <summary>
        /// For example, 2 and -1 both give True, and 0 gives False.
        /// </summary>
        public BoolValueElement(int value) : base(value) { }
        /// <summary>
        /// Clone passes the bool, so a copy of an element built from 2 holds true and not 2.
        /// </summary>
        public BoolValueElement Clone() => new BoolValueElement(this.Value);
    }
}
