/*
 * Wraps one hierarchy row from the database as a tree node. The constructor copies the element
 * type, category name and expense-kind code. The caller fills Children with sub-nodes, and
 * IsExpanded and IsSelected carry the node's tree state.
 */
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.MariaDB.DBEntities;
using System.Collections.Generic;

namespace Privizo.MasterMaintenance.Pages.LoadExpenseKindHierarchy.ViewModels.Controls
{
    class ExpenseKindHierarchyViewModel
    {
        public List<ExpenseKindHierarchyViewModel> Children { get; set; }
        public ReactiveProperty<string> DisplayName
        {
            // Each read builds a new property from the current fields: type 1 shows the category
            // name, type 2 shows the expense-kind code, and any other type shows an empty string.
            get
            {
                string name = string.Empty;
                if(this.ElementType == 1)
                {
                    name = this.CategoryName;
                }
                else if(this.ElementType == 2)
                {
                    name = this.ExpenseKindCode;
                }
                else
                {
                    name = string.Empty;
                }
                return new ReactiveProperty<string>(name, ReactivePropertyMode.DistinctUntilChanged | ReactivePropertyMode.RaiseLatestValueOnSubscribe);
            }
        }

        private short ElementType { get; set; }
        private string CategoryName { get; set; }
        private string ExpenseKindCode { get; set; }
        public ReactiveProperty<bool> IsExpanded { get; set; } = new ReactiveProperty<bool>();
        public ReactiveProperty<bool> IsSelected { get; set; } = new ReactiveProperty<bool>();

        public ExpenseKindHierarchyViewModel(ExpenseKindHierarchyDBEntity entity)
        {
            this.ElementType = entity.ElementType;
            this.CategoryName = entity.CategoryName;
            this.ExpenseKindCode = entity.ExpenseKindCode;
        }
    }
}
