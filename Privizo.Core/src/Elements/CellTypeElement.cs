/*
 * 表のセル種別.
 */
using Newtonsoft.Json;
using Privizo.Types;

namespace Privizo.Core.Elements
{
    /// <summary>
    /// Wraps the nested enum CellType.EnumCellType; the constructors store the value directly, and
    /// later changes through Value call SetProperty.
    /// </summary>
    public sealed class CellTypeElement : BaseElement, Privizo.Common.ICloneable<CellTypeElement>
    {
        private CellType.EnumCellType value;
        public CellType.EnumCellType Value
        {
            get => this.value;
            set => this.SetProperty(ref this.value, value);
        }

        [JsonConstructor]
        public CellTypeElement() { }
        public CellTypeElement(CellType.EnumCellType value) { this.value = value; }
        /// <summary>A code from the database: any int is cast unchecked.</summary>
        public CellTypeElement(int value) { this.value = (CellType.EnumCellType)value; }
        public CellTypeElement Clone() => new CellTypeElement(this.Value);
        /// <summary>
        /// Emits the cell type's integer code, for example "2" for a value built from 2, which is
        /// the same int the int constructor accepts.
        /// </summary>
        public override string ToString() => ((int)this.Value).ToString();
    }
}
