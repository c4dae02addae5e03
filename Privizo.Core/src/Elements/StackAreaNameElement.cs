/*
 * Stack area name built on NameBaseElement; Clone passes the current Value to a new instance, so
 * the base constructor runs on it again.
 */
using Newtonsoft.Json;
using Privizo.Common;
using System;

namespace Privizo.Core.Elements
{
    public class StackAreaNameElement : NameBaseElement, ICloneable<StackAreaNameElement>
    {
        [JsonConstructor]
        public StackAreaNameElement() : base() { }
        public StackAreaNameElement(string value) : base(value) { }
        public StackAreaNameElement Clone() { return new StackAreaNameElement(this.Value); }
    }
}
