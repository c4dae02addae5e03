/*
 * Base for revision numbers: a short that the value constructor rejects when negative, so -1
 * throws while 0 is accepted; the parameterless constructor checks nothing.
 */
using Newtonsoft.Json;
using System;

namespace Privizo.Core.Elements
{
    public abstract class RevisionBaseElement : ShortValueBaseElement
    {
        [JsonConstructor]
        public RevisionBaseElement() { }
        protected RevisionBaseElement(short value) :
            base(value)
        {
            if (this.Value < 0) { throw new ArgumentOutOfRangeException(); }
        }
    }
}
