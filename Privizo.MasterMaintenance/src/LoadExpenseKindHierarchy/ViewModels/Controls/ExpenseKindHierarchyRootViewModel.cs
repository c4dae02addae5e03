/*
 * Holds the top-level nodes of an expense-kind hierarchy tree as one object, with its Children
 * list assigned after construction.
 */
using System.Collections.Generic;

namespace Privizo.MasterMaintenance.Pages.LoadExpenseKindHierarchy.ViewModels.Controls
{
    class ExpenseKindHierarchyRootViewModel
    {
        public List<ExpenseKindHierarchyViewModel> Children { get; set; }

        public ExpenseKindHierarchyRootViewModel()
        {
        }
    }
}
