/*
 * Month string of a stack area, built on MonthBaseElement.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public sealed class StackAreaMonthElement : MonthBaseElement
    {
        [JsonConstructor]
        public StackAreaMonthElement() { }
        public StackAreaMonthElement(string value) : base(value) { }
    }
}
