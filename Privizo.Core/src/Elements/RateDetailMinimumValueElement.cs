/*
 * Lower bound of a rate detail as a nullable decimal, which may be left without a value.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    public sealed class RateDetailMinimumValueElement : NullableDecimalValueBaseElement
    {
        [JsonConstructor]
        public RateDetailMinimumValueElement() { }
        public RateDetailMinimumValueElement(decimal? value) : base(value) { }
    }
}
