/*
 * Holds a display code string limited to 16 characters; the sealed concrete class adds nothing
 * beyond the base checks.
 */
using System;

namespace Privizo.Core.Elements
{
    // 区分[ViewModel用]
    public abstract class DisplayCodeBaseElement : StringValueBaseElement
    {
        //変数にはDataBaseスキーマからとってきた最大文字列長を指定します
        private int MaxLength { get; } = 16;
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public DisplayCodeBaseElement()
        {
        }
        /// <summary>
        /// The checks run after the base constructor has already taken the value, and the
        /// parameterless constructor used for JSON skips them.
        /// </summary>
        protected DisplayCodeBaseElement(string value) : base(value)
        {
            if (value == null)
            {
                throw new ArgumentNullException();
            }

            // A 16-character code passes; one of 17 characters throws.
            if (value.Length > MaxLength)
            {
                throw new ArgumentOutOfRangeException();
            }
        }
    }

    public sealed class DisplayCodeElement : DisplayCodeBaseElement
    {
        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public DisplayCodeElement()
        {
        }

        public DisplayCodeElement(string value) : base(value)
        {
        }
    }
}
