/*
 * Stack area year, a string of exactly four characters.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public sealed class StackAreaYearElement : YearBaseElement
    {
        [JsonConstructor]
        public StackAreaYearElement() { }
        public StackAreaYearElement(string value) : base(value) { }
    }
}
