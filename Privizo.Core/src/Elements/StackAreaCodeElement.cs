/*
 * Stack area code passed to CodeBaseElement through VariableCodeBaseElement; Clone creates a new
 * element from the current Value.
 */
using Newtonsoft.Json;
using Privizo.Common;
using System;

namespace Privizo.Core.Elements
{
    public class StackAreaCodeElement : VariableCodeBaseElement, ICloneable<StackAreaCodeElement>
    {
        [JsonConstructor]
        public StackAreaCodeElement() : base() { }
        public StackAreaCodeElement(string value) : base(value) { }
        public StackAreaCodeElement Clone() { return new StackAreaCodeElement(this.Value); }
    }
}
