/*
 * Keeps a list of history rows that mirrors the shared undo/redo history, rebuilding the whole
 * list whenever the history's length, stacks or current index change. Two triggers start a
 * rebuild: the length, bound two-way to the history's length, and the history's combined change
 * event. Selecting a row moves the document to that stack with the event detached, then rebuilds
 * once. Dispose must be called to detach this handler from the history's event.
 */
using Reactive.Bindings;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Privizo.Common.Utility;
using System.Reactive.Disposables;

using Reactive.Bindings.Extensions;
using Privizo.Core.UndoRedo;

namespace Privizo.Panels.HistoryPanel.ViewModel
{
	
	public class HistoryPanelViewModel : IDisposable
	{
		public ReactivePropertySlim<int> RpUndoRedoLength { get; } = new ReactivePropertySlim<int>();
		
		public ReactivePropertySlim<int> RpCurrentStackIndex { get; } = new ReactivePropertySlim<int>();
		public ObservableCollection<HistoryItemViewModel> UndoRedoStacReasons { get; } = new ObservableCollection<HistoryItemViewModel>();
		public CompositeDisposable Disposable { get; internal set; } = new CompositeDisposable();

		public HistoryPanelViewModel()
		{
			// Replaces the property created by the initializer; the subscription goes into
			// Disposable, so Dispose ends it.
			RpUndoRedoLength = UndoRedo.PrivizoUndoRedoHistory.UndoRedoLength.ToReactivePropertySlimAsSynchronized(x => x.Value).AddTo(Disposable);

		    RpUndoRedoLength.PropertyChanged += RpUndoRedoLength_PropertyChanged; 
		    UndoRedoStacReasonsInitialize();
		  
			UndoRedo.PrivizoUndoRedoHistory.UndoRedoStacksOrCurrentStackIndexChanged += UndoRedoCurrentStackIndex_PropertyChanged;
		}
		
		

		private void UndoRedoStacReasonsInitialize()
		{
			UndoRedoStacReasons.Clear();
			UndoRedoStacReasons.AddRange(UndoRedo.PrivizoUndoRedoHistory.UndoRedoStacks.Select(x =>
																{
																	// A row is redoable when it comes after the current
																	// index: with a current index of 2 and five stacks,
																	// rows 3 and 4 are marked.
																	return new HistoryItemViewModel(x, UndoRedo.PrivizoUndoRedoHistory.UndoRedoStacks.IndexOf(x) >  UndoRedo.PrivizoUndoRedoHistory.CurrentStackIndex.Value);
																}));

			RpCurrentStackIndex.Value = UndoRedo.PrivizoUndoRedoHistory.CurrentStackIndex.Value;
		}

		private void RpUndoRedoLength_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			UndoRedoStacReasonsInitialize();
		}

		private void UndoRedoCurrentStackIndex_PropertyChanged(object sender, EventArgs e)
		{
			UndoRedoStacReasonsInitialize();
		}

		public void SelectedUndoRedoStacReason(HistoryItemViewModel selectedHistoryItemViewModel)
		{
			if (selectedHistoryItemViewModel == null)
			{
				throw new ArgumentException();
			    
			}
            // Detached so the history's notifications during the jump do not each rebuild the
            // list; a single rebuild follows.
            UndoRedo.PrivizoUndoRedoHistory.UndoRedoStacksOrCurrentStackIndexChanged -= UndoRedoCurrentStackIndex_PropertyChanged;

            UndoRedo.SpecifiedUndoRedo(selectedHistoryItemViewModel.Stack);

            UndoRedoStacReasonsInitialize();

		    UndoRedo.PrivizoUndoRedoHistory.UndoRedoStacksOrCurrentStackIndexChanged += UndoRedoCurrentStackIndex_PropertyChanged;
		}

		public void Dispose()
		{
			UndoRedo.PrivizoUndoRedoHistory.UndoRedoStacksOrCurrentStackIndexChanged -= UndoRedoCurrentStackIndex_PropertyChanged;

			Disposable.Dispose();
		}
	}
}
