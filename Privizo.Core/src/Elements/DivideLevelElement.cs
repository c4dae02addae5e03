/*
 * Holds a divide level restricted to 0 through 5 when built from a value.
 */
using System;

namespace Privizo.Core.Elements
{
    /// <summary>
    /// 分割レベル.
    /// </summary>
    public class DivideLevelElement : IntValueBaseElement
    {
        private static readonly int MinValue = 0;
        private static readonly int MaxValue = 5;

        //Jsonでシリアライズ保存するために必須
        [Newtonsoft.Json.JsonConstructor]
        public DivideLevelElement()
        {
        }

        public DivideLevelElement(int value) : base(value)
        {
            // The base constructor has already stored the value when these checks throw; 0 and 5
            // pass, while -1 and 6 throw.
            if (value<MinValue)
            {
                throw new ArgumentOutOfRangeException();
            }

            if (value > MaxValue)
            {
                throw new ArgumentOutOfRangeException();
            }
        }
    }
}
