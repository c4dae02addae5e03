/*
 * Holds a price as text, built from a string or a decimal, and read back as a decimal.
 */
using Privizo.Common.Utility;
using Privizo.Entities;

namespace Privizo.Core.Elements
{
    public sealed class PriceElement : StringValueBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public PriceElement()
        {
        }

        public PriceElement(string value) : base(value)
        {
        }

        /// <summary>
        /// The decimal is formatted by its default ToString, which follows the current culture.
        /// </summary>
        public PriceElement(decimal value) : base(value.ToString())
        {
        }

        /// <summary>
        /// DecimalへのCast処理
        /// </summary>
        public decimal ToDecimal()
        {
            decimal result;
            if (Utility.TryParseRoundDecimal(this.Value, out result))
            {
                return result;
            }
            else
            {
                // Text that cannot be parsed yields 0, which cannot be told apart from a real
                // zero.
                return 0;
            }
        }
    }
}
