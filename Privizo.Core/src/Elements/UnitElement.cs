/*
 * Unit text of at most 64 characters: null or 65 characters throws from the value constructor,
 * while empty text is accepted.
 */
using Newtonsoft.Json;
using System;

namespace Privizo.Core.Elements
{
    public sealed class UnitElement : StringValueBaseElement
    {
        private int MaxLength { get; } = 64;

        [JsonConstructor]
        public UnitElement() { }
        public UnitElement(string value) : base(value)
        {
            if (value == null) { throw new ArgumentNullException(); }
            if (value.Length > this.MaxLength) { throw new ArgumentOutOfRangeException(); }
        }
    }
}
