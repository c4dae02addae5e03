/*
 * Base for name strings; it rejects null when built from a value but allows any length.
 */
using System;

namespace Privizo.Core.Elements
{
    public abstract class NameBaseElement : StringValueBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public NameBaseElement()
        {
        }

        protected NameBaseElement(string value) : base(value)
        {
            if (value == null)
            {
                throw new ArgumentNullException();
            }
        }
    }
}
