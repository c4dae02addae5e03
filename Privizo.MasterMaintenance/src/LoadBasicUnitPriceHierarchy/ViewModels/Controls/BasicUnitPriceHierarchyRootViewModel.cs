/*
 * Holds the list of top-level hierarchy nodes that the tree view uses as its root.
 */
using System.Collections.Generic;

namespace Privizo.MasterMaintenance.Pages.LoadBasicUnitPriceHierarchy.ViewModels.Controls
{
    class BasicUnitPriceHierarchyRootViewModel
    {
        /// <summary>単価グループ階層ViewModelリスト</summary>
        public List<BasicUnitPriceHierarchyViewModel> Children { get; set; }
    }
}
