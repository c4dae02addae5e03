/*
 * String-valued element base that adds only its two constructors to ValueBaseElement<string>.
 */
namespace Privizo.Elements.Bases
{
    /// <summary>
    /// 文字列の値を保持する要素の基底クラスです。
    /// </summary>
    public abstract class StringValueBaseElement : ValueBaseElement<string>
    {
        protected StringValueBaseElement() { }
        protected StringValueBaseElement(string value) : base(value) { }
    }
}
