/*
 * Extension methods for view models that set which overhead category number, 1 to 6, a
 * SystemUnitPriceCalculateStackEntity carries. GetNeighborSundryExpenses finds the sundry expense
 * and rate detail entries among the target's siblings. SetSundryExpenseExpenseNumbersItems builds
 * six popup items from them, each with a flag that is false when another sibling already holds
 * that number. Choosing an item runs SarareSundryExpenseNumberValue, which records undo entries
 * that set the new number, move each sibling's target flag from the old number to the new one, and
 * recalculate the levels above.
 */
using System.Collections.Generic;
using System.Linq;

using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;
using Privizo.Function.Popup.SundryExpenseKind.ViewModel;
using Privizo.Types;

namespace Privizo.Function.Common.Interface
{
	/// <summary>
	/// 諸経費区分 ViewModel オブジェクト 拡張
	/// </summary>
	public static class ISundryExpenseNumberVMObjectExtension
	{
		#region 1. 隣接処理

		/// <summary>
		/// 隣接 諸経費区分 StackEntityを取得する
		/// </summary>
		/// <param name="iSundryExpenseNumber"></param>
		/// <returns></returns>
		public static IEnumerable<SystemUnitPriceCalculateStackEntity> GetNeighborSundryExpenses(this ISundryExpenseNumberVMObject iSundryExpenseNumber)
		{
			var targetStackObj = iSundryExpenseNumber.TargetStack;
			// A missing target gives an empty sequence rather than null, so callers can enumerate
			// it without checking.
			if (targetStackObj == null) return Enumerable.Empty<SystemUnitPriceCalculateStackEntity>();

			var siblingStackEntities = CoreContext.Construction.StackNodes.GetSiblings(targetStackObj.StackId);

			// Siblings are filtered by stack type first and then by runtime type, so a matching
			// type that is not a SystemUnitPriceCalculateStackEntity is dropped. ToArray fixes the
			// result when the method is called.
			return siblingStackEntities
					.Where(x => x.StackType.Value == StackType.SundryExpense || x.StackType.Value == StackType.RateDetail)
					.OfType<SystemUnitPriceCalculateStackEntity>()
					.ToArray();
		}

		/// <summary>
		/// ViewModelの諸経費 1～6 の初期化
		/// </summary>
		/// <param name="iSundryExpenseNumber"></param>
		public static void SetSundryExpenseExpenseNumbersItems(this ISundryExpenseNumberVMObject iSundryExpenseNumber)
		{
			var systemUnitPriceCalculateStackEntity = iSundryExpenseNumber.TargetStack as SystemUnitPriceCalculateStackEntity;
			// Only this entity type has a number to assign; for any other target the six items are
			// left as they are.
			if (systemUnitPriceCalculateStackEntity == null) return;

			// The entity itself is excluded, so its own number never counts as taken.
			var siblingStackEntities = iSundryExpenseNumber.GetNeighborSundryExpenses()
					.Where(x => x.StackId.Value != systemUnitPriceCalculateStackEntity.StackId.Value)
					.ToArray();

			// The third argument is false when another sibling already holds 1: with siblings
			// holding 1 and 3, items 1 and 3 get false and the rest true. The callback acts only
			// when the item is selected.
			iSundryExpenseNumber.RpSundryExpenseNumber1.Value = new SundryExpenseNumberPopupItemViewModel(1, systemUnitPriceCalculateStackEntity.SundryExpenseNumber.Value, !siblingStackEntities.Any(n => n.SundryExpenseNumber.Value == 1), (sundryExpenseNumber, isSelected) =>
			{
				if (!isSelected || systemUnitPriceCalculateStackEntity == null) return;
				SarareSundryExpenseNumberValue(sundryExpenseNumber, systemUnitPriceCalculateStackEntity);
			});

			// Items 2 to 6 repeat the same pattern, and each checks only its own number.
			iSundryExpenseNumber.RpSundryExpenseNumber2.Value = new SundryExpenseNumberPopupItemViewModel(2, systemUnitPriceCalculateStackEntity.SundryExpenseNumber.Value, !siblingStackEntities.Any(n => n.SundryExpenseNumber.Value == 2), (sundryExpenseNumber, isSelected) =>
			{
				if (!isSelected || systemUnitPriceCalculateStackEntity == null) return;
				SarareSundryExpenseNumberValue(sundryExpenseNumber, systemUnitPriceCalculateStackEntity);
			});

			iSundryExpenseNumber.RpSundryExpenseNumber3.Value = new SundryExpenseNumberPopupItemViewModel(3, systemUnitPriceCalculateStackEntity.SundryExpenseNumber.Value, !siblingStackEntities.Any(n => n.SundryExpenseNumber.Value == 3), (sundryExpenseNumber, isSelected) =>
			{
				if (!isSelected || systemUnitPriceCalculateStackEntity == null) return;
				SarareSundryExpenseNumberValue(sundryExpenseNumber, systemUnitPriceCalculateStackEntity);
			});

			iSundryExpenseNumber.RpSundryExpenseNumber4.Value = new SundryExpenseNumberPopupItemViewModel(4, systemUnitPriceCalculateStackEntity.SundryExpenseNumber.Value, !siblingStackEntities.Any(n => n.SundryExpenseNumber.Value == 4), (sundryExpenseNumber, isSelected) =>
			{
				if (!isSelected || systemUnitPriceCalculateStackEntity == null) return;
				SarareSundryExpenseNumberValue(sundryExpenseNumber, systemUnitPriceCalculateStackEntity);
			});

			iSundryExpenseNumber.RpSundryExpenseNumber5.Value = new SundryExpenseNumberPopupItemViewModel(5, systemUnitPriceCalculateStackEntity.SundryExpenseNumber.Value, !siblingStackEntities.Any(n => n.SundryExpenseNumber.Value == 5), (sundryExpenseNumber, isSelected) =>
			{
				if (!isSelected || systemUnitPriceCalculateStackEntity == null) return;
				SarareSundryExpenseNumberValue(sundryExpenseNumber, systemUnitPriceCalculateStackEntity);
			});

			iSundryExpenseNumber.RpSundryExpenseNumber6.Value = new SundryExpenseNumberPopupItemViewModel(6, systemUnitPriceCalculateStackEntity.SundryExpenseNumber.Value, !siblingStackEntities.Any(n => n.SundryExpenseNumber.Value == 6), (sundryExpenseNumber, isSelected) =>
			{
				if (!isSelected || systemUnitPriceCalculateStackEntity == null) return;
				SarareSundryExpenseNumberValue(sundryExpenseNumber, systemUnitPriceCalculateStackEntity);
			});
		}

		#endregion

		#region 2. 諸経費ターゲットのゲッター

		/// <summary>
		/// 諸経費ターゲットを取得する
		/// </summary>
		/// <param name="iSundryExpenseNumber"></param>
		/// <param name="number"></param>
		/// <returns></returns>
		public static IsTargetElement GetSundryExpenseTarget(this ISundryExpenseNumberVMObject iSundryExpenseNumber, int number)
			=> GetSundryExpenseTarget(iSundryExpenseNumber.TargetStack, number);

		private static IsTargetElement GetSundryExpenseTarget(BaseStackEntity baseStackEntity, int number)
		{
			// The entity must be a StackEntity; anything else, null included, throws.
			if (!(baseStackEntity is StackEntity sundryExpenseEntity)) throw new System.Exception();

			// Maps the number straight to its flag: 3 returns IsSundryExpenseTarget3, while 0 or 7
			// throws NotSupportedException.
			switch (number)
			{
				case 1: return sundryExpenseEntity.IsSundryExpenseTarget1;
				case 2: return sundryExpenseEntity.IsSundryExpenseTarget2;
				case 3: return sundryExpenseEntity.IsSundryExpenseTarget3;
				case 4: return sundryExpenseEntity.IsSundryExpenseTarget4;
				case 5: return sundryExpenseEntity.IsSundryExpenseTarget5;
				case 6: return sundryExpenseEntity.IsSundryExpenseTarget6;

				default: throw new System.NotSupportedException();
			}
		}

		#endregion

		#region 3. Undo

		/// <summary>
		/// 諸経費区分のセット
		/// 同じ表の兄弟の諸経費対象を、変更前の区分から変更後の区分へ移す。
		/// </summary>
		/// <param name="sundryExpenseNumber"></param>
		/// <param name="systemUnitPriceCalculateStackEntity"></param>
		private static void SarareSundryExpenseNumberValue(int sundryExpenseNumber, SystemUnitPriceCalculateStackEntity systemUnitPriceCalculateStackEntity)
		{
			//Undo. 再計算
			Core.UndoRedo.UndoRedo.AddUndo(
				new Core.UndoRedo.UndoRedoHistoryAction.RecordableAction
				(() =>
				{
					// 処理なし
				}),
				new Core.UndoRedo.UndoRedoHistoryAction.RecordableAction
				(() =>
				{
					// This first entry recalculates only on the undo side and the last entry only
					// on the redo side, so each direction's recalculation is recorded at the
					// opposite end of the flag changes.
					CoreContext.StackManager.CalculateUpper(systemUnitPriceCalculateStackEntity.StackId, false);
				})
			);

			// The old number is read before the entry that sets the new one. The siblings' flags
			// move away from this value, and undo restores it.
			var beforeSundryExpenseNumberValue = systemUnitPriceCalculateStackEntity.SundryExpenseNumber.Clone().Value;
			Core.UndoRedo.UndoRedo.AddUndo(
				new Core.UndoRedo.UndoRedoHistoryAction.RecordableAction
				(() =>
				{
					systemUnitPriceCalculateStackEntity.SundryExpenseNumber.Value = sundryExpenseNumber;
					// IsChangeSundryExpenseNumber is raised while the sibling flags move and
					// lowered by the entry after the loop; undo reverses both.
					systemUnitPriceCalculateStackEntity.IsChangeSundryExpenseNumber = true;
				}),
				new Core.UndoRedo.UndoRedoHistoryAction.RecordableAction
				(() =>
				{
					systemUnitPriceCalculateStackEntity.SundryExpenseNumber.Value = beforeSundryExpenseNumberValue;
					systemUnitPriceCalculateStackEntity.IsChangeSundryExpenseNumber = false;
				})
			);

			foreach (var stackEntity in CoreContext.Construction.StackNodes.GetSiblings(systemUnitPriceCalculateStackEntity.StackId))
			{
				// Only an old number from 1 to 6 has flags to move, so with 0 the loop records
				// nothing. Every sibling must be a StackEntity, because GetSundryExpenseTarget
				// throws otherwise.
				if (beforeSundryExpenseNumberValue >= 1 && beforeSundryExpenseNumberValue <= 6)
				{
					var siblingStackEntitiesSundryExpenseTarget = GetSundryExpenseTarget(stackEntity as StackEntity, beforeSundryExpenseNumberValue);
					// Only siblings targeted by the old number are touched. Moving from 2 to 5, a
					// sibling with target 2 set gets target 5 set and target 2 cleared, while one
					// with only target 4 set is skipped.
					if (siblingStackEntitiesSundryExpenseTarget.Value)
					{
						var flagElement = GetSundryExpenseTarget(stackEntity as StackEntity, sundryExpenseNumber);
						// Both previous flag values are captured now so undo restores them
						// exactly, even when the new flag was already set.
						var beforeFlagValue = flagElement.Value;
						var beforeSiblingStackEntitiesSundryExpenseTargetValue = siblingStackEntitiesSundryExpenseTarget.Value;

						Core.UndoRedo.UndoRedo.AddUndo(
							new Core.UndoRedo.UndoRedoHistoryAction.RecordableAction
							(() =>
							{
								flagElement.Value = true;
								siblingStackEntitiesSundryExpenseTarget.Value = false;
							}),
							new Core.UndoRedo.UndoRedoHistoryAction.RecordableAction
							(() =>
							{
								flagElement.Value = beforeFlagValue;
								siblingStackEntitiesSundryExpenseTarget.Value = beforeSiblingStackEntitiesSundryExpenseTargetValue;
							})
						);
					}
				}
			}

			Core.UndoRedo.UndoRedo.AddUndo(
				new Core.UndoRedo.UndoRedoHistoryAction.RecordableAction
				(() =>
				{
					systemUnitPriceCalculateStackEntity.IsChangeSundryExpenseNumber = false;
				}),
				new Core.UndoRedo.UndoRedoHistoryAction.RecordableAction
				(() =>
				{
					systemUnitPriceCalculateStackEntity.IsChangeSundryExpenseNumber = true;
				})
			);

			Core.UndoRedo.UndoRedo.AddUndo(
				new Core.UndoRedo.UndoRedoHistoryAction.RecordableAction
				(() =>
				{
					// 再計算
					CoreContext.StackManager.CalculateUpper(systemUnitPriceCalculateStackEntity.StackId, false);
				}),
				new Core.UndoRedo.UndoRedoHistoryAction.RecordableAction
				(() =>
				{
					// 処理なし
				})
			);
		}

		#endregion
	}
}
