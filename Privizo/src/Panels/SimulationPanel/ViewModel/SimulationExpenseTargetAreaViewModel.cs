/*
 * Wraps one expense target area entity for the simulation panel, exposing its name, a status
 * property kept in sync with the entity, and a main-area flag. The cost tree is built lazily the
 * first time AggregateTree is read, and that read also loads its items. Once loaded, a price
 * change on any descendant recalculates the entity and re-raises AggregateItemPriceChanged.
 */
using System;
using System.Collections.ObjectModel;
using Prism.Mvvm;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Privizo.Core.Entities.Expenses;
using Privizo.Pages.ExpenseDetails.ViewModel;
using Privizo.Types;

namespace Privizo.Panels.SimulationPanel.ViewModel
{
    public class SimulationExpenseTargetAreaViewModel : BindableBase, IDisposable
	{
		public event EventHandler AggregateItemPriceChanged;

		AggregateTreeViewModel aggregateTree;
		public ObservableCollection<ExpenseItemViewModel> ExpenseItems { get; } = new ObservableCollection<ExpenseItemViewModel>();

		public ReactivePropertySlim<bool> RpIsMainArea { get; } = new ReactivePropertySlim<bool>(false);

		public SimulationExpenseTargetAreaViewModel(ExpenseTargetAreaEntity area, bool isMainArea)
		{
			Entity = area;
			Name = area.ExpenseTargetAreaName;

			// Two-way binding to the entity's status: it emits the current value on subscribe and
			// skips repeated equal values.
			RpExpenseTargetAreaStatusType = area.ExpenseTargetAreaStatusType.ToReactivePropertyAsSynchronized(x => x.Value, mode: ReactivePropertyMode.RaiseLatestValueOnSubscribe | ReactivePropertyMode.DistinctUntilChanged);
			RpIsMainArea.Value = isMainArea;
		}

		public string Name { get; }
		public ExpenseTargetAreaEntity Entity { get; }

		public ReactiveProperty<ExpenseTargetAreaStatusType> RpExpenseTargetAreaStatusType { get; }

        public bool IsCombinedArea { get; set; }

        public AggregateTreeViewModel AggregateTree {
			get {
				if (aggregateTree == null)
				{
					aggregateTree = new AggregateTreeViewModel();
					// This must follow the assignment, because LoadAggregateItems does nothing
					// while aggregateTree is null.
					LoadAggregateItems();
				}
				return aggregateTree;
            }
        }

        public void LoadAggregateItems()
        {
            // Calling this before AggregateTree has been read, or when the kind is not Valid,
            // leaves items unloaded and totals uncalculated.
            if (aggregateTree != null && Entity.ExpenseKind.ConditionState== ExpenseKindConditionStateType.Valid)
            {
                aggregateTree.Load(Entity);

				// The entity's root is set from the freshly loaded tree before Calculate runs at
				// the end.
				Entity.AggregateRoot = aggregateTree.TreeRoot.Value.Entity;

                foreach (var item in aggregateTree.TreeRoot.Value.Decendants)
                {
                    item.PriceChanged += AggregateItem_PriceChanged;
                }

				Entity.Calculate();
            }
		}

		void AggregateItem_PriceChanged(object sender, EventArgs e)
		{
			Entity.Calculate();
            AggregateItemPriceChanged?.Invoke(this, EventArgs.Empty);
        }

		public void Dispose()
		{
			// Only the synced status property is disposed here.
			RpExpenseTargetAreaStatusType.Dispose();
		}
	}
}
