/*
 * Base for standard names that rejects null in the value constructor while accepting empty
 * strings.
 */
using Newtonsoft.Json;
using System;

namespace Privizo.Core.Elements
{
    public abstract class StandardNameBaseElement : StringValueBaseElement
    {
        [JsonConstructor]
        public StandardNameBaseElement() { }
        protected StandardNameBaseElement(string value) : base(value) { if (value == null) { throw new ArgumentNullException(); } }
    }
}
