/*
 * Holds a category as text, built empty or from the given string.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 分類です。
    /// </summary>
    public class CategoryElement : StringValueBaseElement
    {
        public CategoryElement() { }
        public CategoryElement(string value) : base(value) { }
    }
}
