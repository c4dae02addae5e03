/*
 * Holds an orderer code as text, built empty or from the given string.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 発注者コードです。
    /// </summary>
    public class OrdererCodeElement : StringValueBaseElement
    {
        public OrdererCodeElement() { }
        public OrdererCodeElement(string value) : base(value) { }
    }
}
