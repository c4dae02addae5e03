/*
 * Fix level of a stack as an int with a Clone that copies the number; no range is enforced here.
 */
using Newtonsoft.Json;
using Privizo.Common;
using System;

namespace Privizo.Core.Elements
{
    public class StackFixLevelElement : IntValueBaseElement, ICloneable<StackFixLevelElement>
    {
        [JsonConstructor]
        public StackFixLevelElement() { }
        public StackFixLevelElement(int value) : base(value) { }
        public StackFixLevelElement Clone() { return new StackFixLevelElement(this.Value); }
    }
}
