/*
 * Wraps a price table orderer category code and checks null and length itself before storing it.
 */
using System;

namespace Privizo.Core.Elements
{
    public class PriceTableOrdererCategoryCodeElement : VariableCodeBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public PriceTableOrdererCategoryCodeElement()
        {
        }

        /// <summary>
        /// No value goes to the base constructor, so the checks against the inherited MaxLength run
        /// before Value is set.
        /// </summary>
        public PriceTableOrdererCategoryCodeElement(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException();
            }

            if (value.Length > MaxLength)
            {
                throw new ArgumentOutOfRangeException();
            }

            Value = value;
        }
    }
}
