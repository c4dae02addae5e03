/*
 * Represents one node of a price table hierarchy tree for binding. The constructor copies the
 * element type, category name and code from a database entity, and DisplayName derives the shown
 * text from them. IsExpanded and IsSelected hold tree view state. Children is not filled here: the
 * screen's view model assigns it while building the tree, so a node's Children stays null until
 * then.
 */
using Reactive.Bindings;
using System.Collections.Generic;

namespace Privizo.MasterMaintenance.Pages.LoadPriceTableHierarchy.ViewModels.Controls
{
    /// <summary>明細書階層リストビューモデル</summary>
    class PriceTableHierarchyViewModel
    {
        /// <summary>子ビューモデルリスト</summary>
        public List<PriceTableHierarchyViewModel> Children { get; set; }
        /// <summary>表示名称</summary>
        public ReactiveProperty<string> DisplayName
        {
            // Each read builds a new ReactiveProperty from the copied fields, so the shown name is
            // computed on demand rather than stored.
            get
            {
                var name = string.Empty;
                // Type 1 shows the category name, types 2 to 4 show the price table code, and any
                // other value shows an empty string.
                if (ElementType == 1)
                {
                    // 区分。
                    name = CategoryName;
                }
                else if (ElementType == 2)
                {
                    // 品目。
                    name = PriceTableCode;
                }
                else if (ElementType == 3)
                {
                    // 部品。
                    name = PriceTableCode;
                }
                else if (ElementType == 4)
                {
                    // 材料。
                    name = PriceTableCode;
                }
                else
                {
                    name = string.Empty;
                }

                return new ReactiveProperty<string>(name, ReactivePropertyMode.DistinctUntilChanged | ReactivePropertyMode.RaiseLatestValueOnSubscribe);
            }
        }
        /// <summary>展開状態</summary>
        public ReactiveProperty<bool> IsExpanded { get; set; } = new ReactiveProperty<bool>();
        /// <summary>選択状態</summary>
        public ReactiveProperty<bool> IsSelected { get; set; } = new ReactiveProperty<bool>();
        /// <summary>要素種別</summary>
        private short ElementType { get; set; }
        /// <summary>区分名称</summary>
        private string CategoryName { get; set; }
        /// <summary>明細書コード</summary>
        private string PriceTableCode { get; set; }

        /// <summary>コンストラクタ</summary>
        /// <param name="entity">明細書階層エンティティ</param>
        public PriceTableHierarchyViewModel(MariaDB.DBEntities.PriceTableHierarchyDBEntity entity)
        {
            this.ElementType = entity.ElementType;
            CategoryName = entity.CategoryName;
            PriceTableCode = entity.PriceTableCode;

        }
    }
}
