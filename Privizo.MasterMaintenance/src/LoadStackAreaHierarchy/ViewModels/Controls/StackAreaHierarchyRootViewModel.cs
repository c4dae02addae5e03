/*
 * Top of the tree, whose Children are the nodes with ParentNode 0.
 */
using System.Collections.Generic;

namespace Privizo.MasterMaintenance.Pages.LoadStackAreaHierarchy.ViewModels.Controls
{
    internal class StackAreaHierarchyRootViewModel
    {
        public List<StackAreaHierarchyViewModel> Children { get; set; }
    }
}
