/*
 * Keeps an array of error-row view models in step with the error aggregation singleton's Status
 * collection and opens an element's view when its row is double-clicked. InitializeErrorStatus
 * points the aggregation at the current construction, takes a snapshot and subscribes to
 * collection changes. Status_CollectionChanged then patches a copy of the list. The undo/redo
 * notifier first detaches the panel through RemoveReferenceRaised and later rebuilds it through
 * RefreshRaised. Dispose detaches everything.
 */
using Prism.Mvvm;
using Reactive.Bindings;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Privizo.Common;
using Privizo.Core;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Errors;
using Privizo.Model.Notifiers.Singletons;

namespace Privizo.Function.Panels.ErrorPanel.ViewModel {
	internal class ErrorPanelViewModel : BindableBase, IDisposable {
		/// <summary>
		/// Replaced by a new array on every change, never edited in place, so the new reference is
		/// what makes bound views update.
		/// </summary>
		public ReactiveProperty<IEnumerable<ErrorItemViewModel>> RpErrorStatus { get; } = new ReactiveProperty<IEnumerable<ErrorItemViewModel>>();
		public ReactiveCommand<bool> RcDoubleClick { get; } = new ReactiveCommand<bool>();

		public ErrorItemViewModel SelectedErrorItem { get; set; }

		public ErrorPanelViewModel() {
			// In the designer, the constructor stops here and never touches the singletons.
			if (DesignerProperties.GetIsInDesignMode(new System.Windows.DependencyObject())) return;
			UndoRedoNotifierSingleton.Instance.RemoveReferenceRaised += UndoRedo_RemoveReferenceRaised;
			UndoRedoNotifierSingleton.Instance.RefreshRaised += UndoRedo_RefreshRaised;
			RcDoubleClick.Subscribe(DoubleClickCommand_Execute);

			InitializeErrorStatus();
			
		}

		/// <summary>
		/// Each case copies the current rows, edits the copy and assigns it back. Replace and Move
		/// throw.
		/// </summary>
		private void Status_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
			switch (e.Action) {
				case NotifyCollectionChangedAction.Add: {
						var newStatus = RpErrorStatus.Value.ToList();
						foreach (var item in e.NewItems.AsParallel()) {
							if (!(item is ErrorItem errorItem)) { throw new System.Exception(); }
							newStatus.Add(new ErrorItemViewModel(errorItem));
						}
						RpErrorStatus.Value = newStatus.ToArray();
					}
					break;
				case NotifyCollectionChangedAction.Remove: {
						var newStatus = RpErrorStatus.Value.ToList();
						foreach (var item in e.OldItems.AsParallel()) {
							if (!(item is ErrorItem removeItem)) { throw new System.Exception(); }
							// Rows are matched by StackId value, so removing one error drops every
							// row whose entity shares that StackId.
							foreach (var target in newStatus.Where(x => x.Entity.StackId.Value == removeItem.Entity.StackId.Value).ToArray()) {
								newStatus.Remove(target);
							}
						}
						RpErrorStatus.Value = newStatus.ToArray();
					}
					break;
				case NotifyCollectionChangedAction.Reset:
					RpErrorStatus.Value = new ErrorItemViewModel[] { };
					break;
				default:
					throw new NotImplementedException();
			}

		}

		private void DoubleClickCommand_Execute(bool isRowClicked) {
			// Runs only when the click hit a row and a row is selected.
			if (!isRowClicked || SelectedErrorItem == null) return;
			var (level1StackIdElement, level2StackIdElement) = DocumentManager.GetValidUpperLevelIds(SelectedErrorItem.Entity.StackId);
			DocumentManager.NavigateToStackView(level1StackIdElement, level2StackIdElement, null);
		}

		/// <summary>
		/// Detaches the panel from the aggregation. UndoRedo_RefreshRaised reattaches it through
		/// InitializeErrorStatus.
		/// </summary>
		private void UndoRedo_RemoveReferenceRaised(object sender, EventArgs e) {
			ErrorAggregationSingleton.SetInstanceConstruction(null);
			ErrorAggregationSingleton.Instance.Status.CollectionChanged -= Status_CollectionChanged;
		}

		private void UndoRedo_RefreshRaised(object sender, AddUndoStackEventArgs e) {
			InitializeErrorStatus();
		}

		private void InitializeErrorStatus() {
			ErrorAggregationSingleton.SetInstanceConstruction(CoreContext.Construction);
			// The snapshot is taken before the handler is attached, so changes reach the handler
			// only after the full list is in place.
			RpErrorStatus.Value = ErrorAggregationSingleton.Instance.Status.AsParallel().AsOrdered().Select(x => new ErrorItemViewModel(x)).ToArray();
			ErrorAggregationSingleton.Instance.Status.CollectionChanged += Status_CollectionChanged;
		}

		public void Dispose() {
			ErrorAggregationSingleton.SetInstanceConstruction(null);
			ErrorAggregationSingleton.Instance.Status.CollectionChanged -= Status_CollectionChanged;
			UndoRedoNotifierSingleton.Instance.RemoveReferenceRaised -= UndoRedo_RemoveReferenceRaised;
			UndoRedoNotifierSingleton.Instance.RefreshRaised -= UndoRedo_RefreshRaised;
		}
	}
}
