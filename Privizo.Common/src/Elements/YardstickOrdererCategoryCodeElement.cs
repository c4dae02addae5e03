/*
 * Holds a yardstick's orderer category code as text, built empty or from the given string.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 歩掛の発注者分類コードです。
    /// </summary>
    public class YardstickOrdererCategoryCodeElement : StringValueBaseElement
    {
        public YardstickOrdererCategoryCodeElement() { }
        public YardstickOrdererCategoryCodeElement(string value) : base(value) { }
    }
}
