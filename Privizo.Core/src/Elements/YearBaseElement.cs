/*
 * Base for year strings: although named MaxLength, the limit is an exact length, so "123" and
 * "12345" both throw from the value constructor.
 */
using Newtonsoft.Json;
using System;

namespace Privizo.Core.Elements
{
    public abstract class YearBaseElement : StringValueBaseElement
    {
        private int MaxLength { get; } = 4;

        [JsonConstructor]
        public YearBaseElement() { }
        protected YearBaseElement(string value) : base(value)
        {
            if (value == null) { throw new ArgumentNullException(); }
            if (value.Length != this.MaxLength) { throw new ArgumentOutOfRangeException(); }
        }
    }
}
