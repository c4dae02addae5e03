/*
 * Chooses the construction's fixed hierarchy level from 0 to 6 and writes it back through the undo
 * system, so the change can be undone as one step.
 */
using Reactive.Bindings;
using Privizo.Core.UndoRedo;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Function.StackSetting.ViewModel
{
	public class StackLevelSettingViewModel : AbstractSettingViewModel
	{
		public IList<int> Levels { get; } = Enumerable.Range(0, 7).ToList();
		public ReactiveProperty<int> RpSelectedLevel { get; } = new ReactiveProperty<int>();

		private Core.Entities.Construction.ConstructionEntity Construction => App.RpConstructionManager.Value.Construction;
		public override string Title => "階層形式のレベル固定";

		protected override void InitializeInternal()
		{
			// Ordering by whether a level differs puts the current one first, since false sorts
			// before true. A stored level of 3 selects 3, and a value outside 0 to 6 falls back to
			// 0.
			RpSelectedLevel.Value = Levels.OrderBy(x => x != Construction.StackFixLevel.Value).First();
		}

		public override bool Validate()
		{
			return true;
		}

		public override bool IsUpdateTarget()
		{
			return Construction.StackFixLevel.Value != RpSelectedLevel.Value;
		}

		public override void Save()
		{
			var id = UndoRedo.StartTransactionMode();
			// The old value is taken before the change so the undo action can restore it.
			var beforeStackFixLevelValue = Construction.StackFixLevel.Clone().Value;
			UndoRedo.AddUndo(
				() =>
				{
					Construction.StackFixLevel.Value = RpSelectedLevel.Value;
				},
				() =>
				{
					Construction.StackFixLevel.Value = beforeStackFixLevelValue;
				},
				AddUndoStackReasonType.None,
				null);
			UndoRedo.ExitTransactionMode(
				id,
				AddUndoStackReasonType.StackLevelSetting,
				view: new UndoRedoStackView(Construction.DocumentViewType.DocumentViewType.Value, Construction.DocumentViewType.DocumentViewType.Value, null, null, null, null));
		}
	}
}
