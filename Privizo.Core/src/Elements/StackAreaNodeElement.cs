/*
 * Stack area node as a long, with Clone copying the number into a fresh instance.
 */
using Newtonsoft.Json;
using Privizo.Common;
using System;

namespace Privizo.Core.Elements
{
    public class StackAreaNodeElement : LongValueBaseElement, ICloneable<StackAreaNodeElement>
    {
        [JsonConstructor]
        public StackAreaNodeElement() { }
        public StackAreaNodeElement(long value) : base(value) { }
        public StackAreaNodeElement Clone() { return new StackAreaNodeElement(this.Value); }
    }
}
