/*
 * Wraps one price-table element type for a list view, pairing it with a display name, a
 * system-type flag and reactive status, count and count-visibility properties that a view can bind
 * to. The constructor reads the display name from a StackType, so the name shown depends on how
 * the element type maps onto StackType. Entries built from an element type are never system types;
 * system entries come from the name-based factory instead. The private count handler turns
 * visibility on only for a count above zero, so a count of 0 hides it and 3 shows it.
 */
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Function.EditOriginalPriceTable.Model;
using Privizo.Types;

namespace Privizo.Function.EditOriginalPriceTable.ViewModel
{
    public partial class OriginalPriceTableElementTypeViewModel : BindableBase
    {
        /// <summary>要素タイプ</summary>
        public PriceTableElementType ElementType { get; }
        /// <summary>要素タイプ名</summary>
        public string ElementTypeName { get; }
        /// <summary>システム要素タイプ判別</summary>
        public bool IsSystemElementType { get; }
        /// <summary>ステータス種類</summary>
        public ReactiveProperty<OriginalPriceTableEditStatusType> RpStatusType { get; }
            = new ReactiveProperty<OriginalPriceTableEditStatusType>(OriginalPriceTableEditStatusType.None);
        /// <summary>カウント表示判別</summary>
        public ReactiveProperty<bool> RpIsShowCount { get; } = new ReactiveProperty<bool>(false);
        /// <summary>カウント</summary>
        public ReactiveProperty<int> RpItemCount { get; } = new ReactiveProperty<int>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="elementType">入力値</param>
        public OriginalPriceTableElementTypeViewModel(PriceTableElementType elementType)
        {
            // スタックタイプセット
            StackType stackType;
            // The element type is converted to a StackType only so that its display name can be
            // read.
            switch (elementType)
            {
                case PriceTableElementType.OriginalYardstick:
                    stackType = StackType.OriginalYardstick;
                    break;
                case PriceTableElementType.OriginalMachineOperation:
                    stackType = StackType.OriginalMachineOperation;
                    break;
                case PriceTableElementType.OriginalConstructionPackage:
                    stackType = StackType.OriginalConstructionPackage;
                    break;
                // Any element type not listed above is shown under the display name of
                // StackType.None, so a newly added original type needs its own case here.
                default:
                    stackType = StackType.None;
                    break;
            }

            // プロパティセット
            ElementType = elementType;
            // The name is fixed when the object is built and does not follow later changes.
            ElementTypeName = stackType.GetDisplayName();
            // Always false on this path, whatever the element type is.
            IsSystemElementType = false;
        }

        /// <summary>
        /// システム要素タイプ作成
        /// </summary>
        /// <param name="name">入力値</param>
        /// <summary>
        /// A category of the screen's own, such as the trash, shown under the given name.
        /// </summary>
        private OriginalPriceTableElementTypeViewModel(string name)
        {
            ElementTypeName = name;
            IsSystemElementType = true;
        }

        public static OriginalPriceTableElementTypeViewModel CreateSystemElementType(string name)
        {
            // プロパティセット
            return new OriginalPriceTableElementTypeViewModel(name);
        }

        /// <summary>
        /// カウント更新
        /// </summary>
        /// <param name="newValue">入力値</param>
        private void ChangedItemCount(int newValue)
        {
            // カウント表示判別更新
            RpIsShowCount.Value = newValue > 0;
        }
    }
}
