/*
 * Base for month strings of exactly two characters, checked when built from a value.
 */
using System;

namespace Privizo.Core.Elements
{
    // 年月
    public abstract class MonthBaseElement : StringValueBaseElement
    {
        private int MaxLength { get; } = 2;

        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public MonthBaseElement()
        {
        }

        protected MonthBaseElement(string value) : base(value)
        {
            if (value == null)
            {
                throw new ArgumentNullException();
            }

            // MaxLength is an exact length here: "04" passes, while "4" and "123" throw.
            if (value.Length != MaxLength)
            {
                throw new ArgumentOutOfRangeException();
            }
        }
    }
}
