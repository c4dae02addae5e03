/*
 * Applies unit prices the user enters for a group key to every matching line of the estimate, and
 * keeps each change undoable. Input items live in the entity's ObInputItems, keyed by
 * ItemGroupKey.KeyString. Adding or removing one records the dictionary change, then searches both
 * the main stack and the PDF-floated stack for lines whose key matches and sets or restores their
 * prices. Every line change is recorded as its own apply/revert pair, and both halves recalculate
 * the totals and errors above that line through StackManager. The entity and StackManager are
 * swapped together when the price kind changes, so later calls work on the new estimate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Privizo.Core.Elements;
using Privizo.Core.Entities.BasicUnitPriceAggregates;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.UndoRedo;
using static Privizo.Core.UndoRedo.UndoRedoHistoryAction;
using Privizo.Core.Util;
using Privizo.Types;
using static Privizo.Core.UndoRedo.UndoRedoHistoryAction.RecordableAction;

namespace Privizo.Core.Managers
{
	public sealed class BasicUnitPriceAggregateManager
	{
		/// <summary>
		/// A null for either argument throws ArgumentException, so a built manager always holds
		/// both an entity and a stack manager.
		/// </summary>
		public BasicUnitPriceAggregateManager(BasicUnitPriceAggregateEntity entity, StackManager stackManager)
		{ 
			this.BasicUnitPriceAggregateEntity = entity ?? throw new ArgumentException();
			this.StackManager = stackManager ?? throw new ArgumentException();
		}

		public StackManager StackManager { get; private set; }
		public BasicUnitPriceAggregateEntity BasicUnitPriceAggregateEntity { get; private set; }

		/// <summary>
		/// 単価表引用。区分表が変わったときに実行される。
		/// </summary>
		/// <param name="entity"></param>
		public void ChangeUnitPriceKind(BasicUnitPriceAggregateEntity entity, StackManager stackManager)
		{
			// The same manager instance is kept and pointed at the new entity and stack manager as
			// a pair, so later updates search the stacks that belong to the new entity.
			this.BasicUnitPriceAggregateEntity = entity ?? throw new ArgumentException();
			this.StackManager = stackManager ?? throw new ArgumentException();
		}

		/// <summary>
		/// 単価表引用時の実行関数１。単価器が追加されたときに実行される。
		/// </summary>
		/// <param name="value"></param>
		public void AddInputUnitPrice(InputItem value)
		{
			// Snapshot of every key/value pair before the change. The revert action clears the
			// dictionary and re-adds these pairs, which also brings back an earlier entry that the
			// new item replaced.
			var beforeObInputItemsValue = this.BasicUnitPriceAggregateEntity.ObInputItems.ToArray();

			UndoRedo.UndoRedo.AddUndo(
				new RecordableAction(() =>
				{
					// Removing first lets the new item replace an existing entry for the same key
					// instead of being added a second time.
					this.BasicUnitPriceAggregateEntity.ObInputItems.Remove(value.Key.KeyString);
					this.BasicUnitPriceAggregateEntity.ObInputItems.Add(value.Key.KeyString, value);
				}),
				new RecordableAction(() =>
				{
					this.BasicUnitPriceAggregateEntity.ObInputItems.Clear();
					foreach (var d in beforeObInputItemsValue)
					{
						this.BasicUnitPriceAggregateEntity.ObInputItems.Add(d.Key, d.Value);
					}
				})
			);

			// The dictionary change is recorded first, and each matching line then records its own
			// undo entry after it.
			UpdateUnitPriceNode(value, TypeUpdate.ADD);
		}

		/// <summary>
		/// 単価表引用時の実行関数２。単価器が削除されたときに実行される。
		/// </summary>
		/// <param name="key"></param>
		public void RemoveInputUnitPrice(ItemGroupKey key)
		{
			// The indexer needs the key to be present. The removed item is kept so the revert
			// action can put it back under the copied key string.
			var beforeObInputItemValue = this.BasicUnitPriceAggregateEntity.ObInputItems[key.KeyString];
			var beforeKeyString = string.Copy(key.KeyString);

			UndoRedo.UndoRedo.AddUndo(
				new RecordableAction(() =>
				{
					this.BasicUnitPriceAggregateEntity.ObInputItems.Remove(key.KeyString);
				}),
				new RecordableAction(() =>
				{
					this.BasicUnitPriceAggregateEntity.ObInputItems.Add(beforeKeyString, beforeObInputItemValue);
				})
			);

			// The price 0 only carries the key, because the REMOVE path restores base prices and
			// never reads the input price.
			UpdateUnitPriceNode(new InputItem(key, 0), TypeUpdate.REMOVE);
		}

		/// <summary>
		/// 単価表引用時の実行関数３。単価の計上が完了したとき、引用された行に数値を反映させる。
		/// </summary>
		/// <param name="basicUnitPrice"></param>
		public void SyncUnitPrice(IBasicUnitPriceCore basicUnitPrice)
		{
			// A null line is ignored and no undo entry is recorded.
			if(basicUnitPrice == null)
			{
				return;
			}

			var itemGroupKey = new ItemGroupKey(basicUnitPrice);

			// With an entry for the line's group key, its price is applied; without one, the line
			// returns to its base prices. Either way the line is treated as a main-stack line
			// (isFloatStack false).
			if (this.BasicUnitPriceAggregateEntity.ObInputItems.TryGetValue(itemGroupKey.KeyString, out InputItem currentInputItem))
			{
				SetUnitPrice(basicUnitPrice, currentInputItem.InputTanka.ToString(), false);
			}
			else
			{
				RestoreUnitPrice(basicUnitPrice, false);
			}
		}

		/// <summary>
		/// Selects whether UpdateUnitPriceNode writes an input price into matching lines or
		/// restores their base prices.
		/// </summary>
		public enum TypeUpdate
		{
			ADD,
			REMOVE
		}

		private void UpdateUnitPriceNode(InputItem value, TypeUpdate opType)
		{
			// Lines are gathered from the main stack and the PDF-floated stack separately, because
			// each set passes its own isFloatStack flag to the recalculation of the totals above
			// it.
			var targets = StackManager.Construction.StackNodes
				.ToBasicUnitPriceAggregateTargets(StackManager.Construction.StackNodes)
				.Where(x => value.Key.IsEqualKey(x))
				.ToList();

			var PDFfloatTargets = StackManager.Construction.PDFFloatedStackNodes
				.ToBasicUnitPriceAggregateTargets(StackManager.Construction.PDFFloatedStackNodes)
				.Where(x => value.Key.IsEqualKey(x))
				.ToList();

			switch (opType)
			{
				case TypeUpdate.ADD:
					{
						// The price is converted to text once, because the line price fields hold
						// strings.
						var input = value.InputTanka.ToString();

						// One undo entry is recorded per matching line, so undoing a single step
						// reverts a single line.
						foreach (var x in targets)
						{
							SetUnitPrice(x, input, false);
						}

						foreach (var x in PDFfloatTargets)
						{
							SetUnitPrice(x, input, true);
						}

						break;
					}

				case TypeUpdate.REMOVE:
					{
						foreach (var x in targets)
						{
							RestoreUnitPrice(x, false);
						}

						foreach (var x in PDFfloatTargets)
						{
							RestoreUnitPrice(x, true);
						}

						break;
					}

				// Reached only by a value cast into TypeUpdate outside ADD and REMOVE.
				default:
					throw new Exception();
			}
		}

		/// <summary>
		/// Snapshots the user-input flag and the three price strings. It then records an apply
		/// action that writes inputValue into the input, source and unit price and clears the flag,
		/// and a revert action that writes the snapshot back. Both halves recalculate the totals
		/// and errors above the line, so the parent sums follow the line's price in either
		/// direction.
		/// </summary>
		private void SetUnitPrice(IBasicUnitPriceCore target, string inputValue, bool isFloatStack)
		{
			var beforetargetIsUserInputUnitPriceValue = target.IsUserInputUnitPrice.Value;
			var beforeInputUnitPriceValue = target.InputUnitPrice.Value == null ? null : string.Copy(target.InputUnitPrice.Value);
			var beforeSourceUnitPriceValue = target.SourceUnitPrice.Value == null ? null : string.Copy(target.SourceUnitPrice.Value);
			var beforeUnitPriceValue = target.UnitPrice.Value == null ? null : string.Copy(target.UnitPrice.Value);

			UndoRedo.UndoRedo.AddUndo(
				new RecordableAction(() =>
				{
					target.IsUserInputUnitPrice.Value = false;
					target.InputUnitPrice.Value = inputValue;
					target.SourceUnitPrice.Value = inputValue;
					target.UnitPrice.Value = inputValue;
					StackManager.CalculateUpper(target.StackId, isFloatStack);
					StackManager.EvaluateUpperErrors(target.StackId, false, isFloatStack);
				}),
				new RecordableAction(() =>
				{
					target.IsUserInputUnitPrice.Value = beforetargetIsUserInputUnitPriceValue;
					target.InputUnitPrice.Value = beforeInputUnitPriceValue;
					target.SourceUnitPrice.Value = beforeSourceUnitPriceValue;
					target.UnitPrice.Value = beforeUnitPriceValue;
					StackManager.CalculateUpper(target.StackId, isFloatStack);
					StackManager.EvaluateUpperErrors(target.StackId, false, isFloatStack);
				})
			);
		}

		/// <summary>
		/// The apply action clears the input price and resets the source and unit price from their
		/// base values. The revert action restores all four snapshotted values and then
		/// recalculates, just as SetUnitPrice does.
		/// </summary>
		private void RestoreUnitPrice(IBasicUnitPriceCore target, bool isFloatStack)
		{
			var beforetargetIsUserInputUnitPriceValue = target.IsUserInputUnitPrice.Value;
			var beforeInputUnitPriceValue = target.InputUnitPrice.Value == null ? null : string.Copy(target.InputUnitPrice.Value);
			var beforeSourceUnitPriceValue = target.SourceUnitPrice.Value == null ? null : string.Copy(target.SourceUnitPrice.Value);
			var beforeUnitPriceValue = target.UnitPrice.Value == null ? null : string.Copy(target.UnitPrice.Value);

			UndoRedo.UndoRedo.AddUndo(
				new RecordableAction(() =>
				{
					target.InputUnitPrice.Value = null;
					target.SourceUnitPrice.Value = target.SourceBaseUnitPrice.Value;
					target.UnitPrice.Value = target.BaseUnitPrice.Value;

					// The condition groups as (A && B) || (C && D). A special line is flagged as
					// user input when it has no source and a nonzero base price (for example
					// 1200). It is also flagged when its source is a unit-price line whose source
					// base price differs from the line's own (for example 500 against 450).
					if (target is SpecialBasicUnitPriceStackEntity s)
					{
						if (s.Source == null && s.BaseUnitPrice.ToDecimal() != 0 || s.Source is IBasicUnitPriceStack source && s.SourceBaseUnitPrice.ToDecimal() != source.SourceBaseUnitPrice.ToDecimal())
						{
							s.IsUserInputUnitPrice.Value = true;
						}
					}
					else if (target is IBasicUnitPriceStack b)
					{
						// Other unit-price lines of SPECIAL type with a nonzero base price are
						// flagged as well. In every other case the flag keeps its earlier value
						// and is not reset to false.
						if (b.UnitPriceType.Value == UnitPriceType.SPECIAL && b.BaseUnitPrice.ToDecimal() != 0)
						{
							b.IsUserInputUnitPrice.Value = true;
						}
					}

					StackManager.CalculateUpper(target.StackId, isFloatStack);
					StackManager.EvaluateUpperErrors(target.StackId, false, isFloatStack);
				}),
				new RecordableAction(() =>
				{
					target.InputUnitPrice.Value = beforeInputUnitPriceValue;
					target.SourceUnitPrice.Value = beforeSourceUnitPriceValue;
					target.UnitPrice.Value = beforeUnitPriceValue;
					target.IsUserInputUnitPrice.Value = beforetargetIsUserInputUnitPriceValue;
					StackManager.CalculateUpper(target.StackId, isFloatStack);
					StackManager.EvaluateUpperErrors(target.StackId, false, isFloatStack);
				})
			);
		}

		/// <summary>
		/// For each stored input item, restores every matching line, each as its own undo entry. It
		/// then records the clearing of the dictionary as the last entry, with a full snapshot so
		/// that reverting it re-adds every item.
		/// </summary>
		public void ClearInputTanka()
		{
			foreach (var value in this.BasicUnitPriceAggregateEntity.ObInputItems.Values)
			{
				UpdateUnitPriceNode(value, TypeUpdate.REMOVE);
			}

			var beforeObInputItemsValue = this.BasicUnitPriceAggregateEntity.ObInputItems.ToArray();

			UndoRedo.UndoRedo.AddUndo(
				new RecordableAction(() =>
				{
					this.BasicUnitPriceAggregateEntity.ObInputItems.Clear();
				}),
				new RecordableAction(() =>
				{
					this.BasicUnitPriceAggregateEntity.ObInputItems.Clear();
					foreach (var d in beforeObInputItemsValue)
					{
						this.BasicUnitPriceAggregateEntity.ObInputItems.Add(d.Key, d.Value);
					}
				})
			);
		}
	}
}
