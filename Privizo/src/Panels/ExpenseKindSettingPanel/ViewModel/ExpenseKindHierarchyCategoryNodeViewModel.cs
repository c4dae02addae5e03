/*
 * A category node in an expandable tree, holding its node number, its name and its child nodes,
 * with selection and expansion state that can be bound. Nodes start expanded and unselected.
 */
using Prism.Mvvm;
using Reactive.Bindings;
using System.Collections.Generic;

namespace Privizo.Panels.ExpenseKindSettingPanel.ViewModel
{
	public class ExpenseKindHierarchyCategoryNodeViewModel : BindableBase
	{
		public ReactivePropertySlim<bool> RpIsSelected { get; } = new ReactivePropertySlim<bool>();
		public ReactivePropertySlim<bool> RpIsExpanded { get; } = new ReactivePropertySlim<bool>(true);
		public long Node { get; set; }
		public string CategoryName { get; set; }
		/// <summary>
		/// Null until assigned, because the constructor does not set it.
		/// </summary>
		public IEnumerable<ExpenseKindHierarchyCategoryNodeViewModel> Children { get; set; }

		public ExpenseKindHierarchyCategoryNodeViewModel(long node, string categoryName)
		{
			Node = node;
			CategoryName = categoryName;
		}
	}
}
