/*
 * 施工パッケージ改定回.
 */
using Newtonsoft.Json;

namespace Privizo.Core.Elements
{
    /// <summary>
    /// The revision number of a construction package, held as a short by RevisionBaseElement; Clone
    /// passes that short to the constructor.
    /// </summary>
    public sealed class ConstructionPackageRevisionElement : RevisionBaseElement, Privizo.Common.ICloneable<ConstructionPackageRevisionElement>
    {
        [JsonConstructor]
        public ConstructionPackageRevisionElement() { }
        public ConstructionPackageRevisionElement(short value) : base(value) { }
        public ConstructionPackageRevisionElement Clone() => new ConstructionPackageRevisionElement(this.Value);
    }
}
