/*
 * Holds a construction package's revision number as a short, handed straight to
 * ValueBaseElement<short>.
 */
using Privizo.Elements.Bases;

namespace Privizo.Elements
{
    /// <summary>
    /// 施工パッケージの改訂番号です。
    /// </summary>
    public class ConstructionPackageRevisionElement : ValueBaseElement<short>
    {
        public ConstructionPackageRevisionElement() { }
        public ConstructionPackageRevisionElement(short value) : base(value) { }
    }
}
