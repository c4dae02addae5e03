/*
 * Summary text of at most 1024 characters; the value constructor throws on null or on a
 * 1025-character string.
 */
using Newtonsoft.Json;
using System;

namespace Privizo.Core.Elements
{
    public sealed class SummaryElement : StringValueBaseElement
    {
        private int MaxLength { get; } = 1024;

        [JsonConstructor]
        public SummaryElement() { }
        public SummaryElement(string value) : base(value)
        {
            if (value == null) { throw new ArgumentNullException(); }
            if (value.Length > this.MaxLength) { throw new ArgumentOutOfRangeException(); }
        }
    }
}
