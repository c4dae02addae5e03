/*
 * Wraps one undo/redo stack as a history row, caching its reason's display name and whether it
 * lies ahead of the current position.
 */
using Reactive.Bindings;
using Privizo.Core.UndoRedo;
using Privizo.Types;



namespace Privizo.Panels.HistoryPanel.ViewModel
{

	public class HistoryItemViewModel
	{
		public UndoRedoStack Stack { get; }
		public string ReasonText { get; }
		public ReactivePropertySlim<bool> RpIsCanRedo { get; } = new ReactivePropertySlim<bool>();
		
		public HistoryItemViewModel(UndoRedoStack stack, bool isCanRedo)
		{
			Stack = stack;
			ReasonText = stack.Reason.GetDisplayName();
			RpIsCanRedo.Value = isCanRedo;
		}
	}

}
