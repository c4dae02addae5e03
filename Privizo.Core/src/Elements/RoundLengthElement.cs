/*
 * Rounding length as an int with a Clone that copies the value into a new instance; no range is
 * enforced here.
 */
using Newtonsoft.Json;
using Privizo.Common;
using System;

namespace Privizo.Core.Elements
{
    public sealed class RoundLengthElement : IntValueBaseElement, ICloneable<RoundLengthElement>
    {
        [JsonConstructor]
        public RoundLengthElement() { }
        public RoundLengthElement(int value) : base(value) { }
        public RoundLengthElement Clone() { return new RoundLengthElement(this.Value); }

    }
}
