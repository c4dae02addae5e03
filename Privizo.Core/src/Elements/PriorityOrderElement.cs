/*
 * Integer priority order whose Clone returns a new instance with the same int, so the copy can
 * change without touching the original.
 */
using Newtonsoft.Json;
using Privizo.Common;
using System;

namespace Privizo.Core.Elements
{
    public sealed class PriorityOrderElement : IntValueBaseElement, ICloneable<PriorityOrderElement>
    {
        [JsonConstructor]
        public PriorityOrderElement() { }
        public PriorityOrderElement(int value) : base(value) { }

        public PriorityOrderElement Clone()
        {
            return new PriorityOrderElement(this.Value);
        }
    }
}
