/*
 * Holds one price table type and its display name, both fixed at construction, so a list can show
 * names while the selected item still yields the enum value.
 */
using Prism.Mvvm;
using Privizo.Types;

namespace Privizo.Function.EditOriginalPriceTable.ViewModel
{
    public class PriceTableTypeViewModel : BindableBase
    {
        /// <summary>単価表タイプ名</summary>
        public string PriceTableTypeName { get; }
        /// <summary>単価表タイプ</summary>
        public PriceTableType PriceTableType { get; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="priceTableType">入力値</param>
        public PriceTableTypeViewModel(PriceTableType priceTableType)
        {
            // プロパティセット
            PriceTableTypeName = priceTableType.GetDisplayName();
            PriceTableType     = priceTableType;
        }
    }
}
