/*
 * Wraps one row of the unit price group hierarchy for display in a tree. The constructor copies
 * the element type, category name and unit price code from the database entity. The caller fills
 * Children, and DisplayName picks the label from the element type. IsExpanded and IsSelected hold
 * the item's expand and selection state.
 */
using System.Collections.Generic;
using Privizo.MariaDB.DBEntities;
using Reactive.Bindings;

namespace Privizo.MasterMaintenance.Pages.LoadBasicUnitPriceHierarchy.ViewModels.Controls
{
    class BasicUnitPriceHierarchyViewModel
    {
        /// <summary>単価グループ階層ViewModel</summary>
        public List<BasicUnitPriceHierarchyViewModel> Children { get; set; }

        /// <summary>ツリー内で表示される名称</summary>
        public ReactiveProperty<string> DisplayName
        {
            get
            {
                var name = string.Empty;

                // Type 1 shows the category name and type 2 shows the unit price code. Any other
                // value, including 0, shows an empty label.
                if (ElementType == 1)
                {
                    name = CategoryName;
                }
                else
                if (ElementType == 2)
                {
                    name = BasicUnitPriceCode;
                }
                else
                {
                    name = string.Empty;
                }

                // Each read returns a new ReactiveProperty holding the label computed from the
                // current field values at that moment.
                return new ReactiveProperty<string>(name);
            }
        }

        /// <summary>要素種別番号</summary>
        short ElementType { get; set; }

        /// <summary>単価カテゴリ名称</summary>
        string CategoryName { get; set; }

        /// <summary>選択された単価項目コード</summary>
        string BasicUnitPriceCode { get; set; }

        /// <summary>展開状態</summary>
        public ReactiveProperty<bool> IsExpanded { get; set; } = new ReactiveProperty<bool>();

        /// <summary>選択状態</summary>
        public ReactiveProperty<bool> IsSelected { get; set; } = new ReactiveProperty<bool>();

        public BasicUnitPriceHierarchyViewModel(BasicUnitPriceHierarchyDBEntity entity)
        {
            ElementType = entity.ElementType;
            CategoryName = entity.CategoryName;
            BasicUnitPriceCode = entity.BasicUnitPriceCode;
        }
    }
}
