/*
 * Holds one settable Value; ToString gives the value's own string form, or null when Value is
 * null.
 */
namespace Privizo.Elements.Bases
{
    /// <summary>
    /// 値を一つ保持する要素の基底クラスです。
    /// </summary>
    public abstract class ValueBaseElement<T>
    {
        public T Value { get; set; }

        protected ValueBaseElement() { }

        protected ValueBaseElement(T value)
        {
            this.Value = value;
        }

        public override string ToString() { return this.Value?.ToString(); }
    }
}
