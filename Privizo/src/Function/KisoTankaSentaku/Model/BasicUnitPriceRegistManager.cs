/*
 * Inserts the chosen catalogue prices into the current estimate as stacks and records undo and
 * redo steps. Register reads the displayed and selected stacks from the shared construction
 * manager, then creates one stack per item. It either exchanges the new stack for a sibling row
 * (in overwrite mode, or for a machine, labor or material detail row inside a package) or adds it
 * under the displayed stack. Undo entries are registered before and after the edits, so
 * corrections, upper totals and errors are recalculated when the change is undone or redone. It
 * returns the added stacks with a reason code, or an empty collection and null when nothing was
 * changed.
 */
using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.UndoRedo;
using Privizo.Model.DocumentRegistration;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Function.KisoTankaSentaku.Model
{
	public static class BasicUnitPriceRegistManager
	{
		/// <summary>
		/// Like Construction below, this is resolved from App.RpConstructionManager on every
		/// access, so it follows whichever construction is currently loaded.
		/// </summary>
		private static Core.Managers.StackManager StackManager => App.RpConstructionManager.Value.StackManager;

		private static Core.Entities.Construction.ConstructionEntity Construction => App.RpConstructionManager.Value.Construction;

		/// <summary>
		/// 基礎単価登録を行う
		/// </summary>
		/// <param name="selectedItems">基礎単価情報のコレクション</param>
		public static (IEnumerable<IStack>, AddUndoStackReasonType?) Register(BasicUnitPriceDataModel[] selectedItems, Privizo.Common.StackEditMode stackEditMode)
		{
			// A null or empty selection returns an empty collection and a null reason, and
			// registers no undo entry.
			if (selectedItems is null || !selectedItems.Any())
			{
				return ([], null);
			}

			var displayStackId = StackManager.Construction.RpDisplayStackId.Value;
			var displayStack = Construction.StackNodes.GetStack(displayStackId);

			var selectedStackId = StackManager.Construction.RpSelectedStackId.Value;
			var selectedStack = Construction.StackNodes.GetStack(selectedStackId);

			var siblings = StackManager.Construction.StackNodes.GetSiblings(selectedStack.StackId).ToList();
			var siblingCount = siblings.Count();
			// The selected row's position among its siblings is the starting point for overwrite
			// mode.
			var siblingIndex = siblings.IndexOf(selectedStack);

			var upperPackageDetailStack = StackManager.GetUpperConstructionPackageDetail(selectedStack.StackId);

			// Registered before any per-item entry. Its undo, run after the additions are undone,
			// recalculates upward and lower totals and errors around the selected stack, and its
			// redo does nothing.
			UndoRedo.AddUndo(
				redo: () =>
				{
				},
				undo: () =>
				{
					StackManager.CalculateLowerAndUpper(selectedStack.StackId);

					StackManager.EvaluateUpperErrors(selectedStack.StackId);
				});

			List<IStack> addedStacks = [];

			for (var i = 0; i < selectedItems.Count(); i++)
			{
				var selectedItem = selectedItems[i];

				// CreateStack is called with the enclosing package detail, if there is one. A
				// missing information entity or a null result throws.
				var stack = selectedItem.BasicUnitPriceInformation?.CreateStack(StackManager, upperPackageDetailStack);

				if (stack is null)
				{
					throw new ArgumentNullException();
				}

				if (displayStack is IConstructionPackageStackCore)
				{
					// A package view accepts only a single price; a multiple selection throws
					// NotSupportedException.
					if (selectedItems.Count() > 1)
					{
						throw new NotSupportedException();
					}

					// A replacement happens only when all of these hold: the selected row is not
					// the displayed package itself, the item is none of the types that
					// IsSystemUnitPrice treats as system prices, and the selected row is a
					// machine, labor or material detail. The method then returns immediately with
					// ReplaceStack.
					if (selectedStackId.Value != displayStackId.Value)
					{
						if (selectedItem.BasicUnitPriceType != BasicUnitPriceType.SundryExpenseRate &&
							selectedItem.BasicUnitPriceType != BasicUnitPriceType.SundryExpenseRateRound &&
							selectedItem.BasicUnitPriceType != BasicUnitPriceType.SundryExpenseRound &&
							selectedItem.BasicUnitPriceType != BasicUnitPriceType.Memo &&
							selectedItem.BasicUnitPriceType != BasicUnitPriceType.BusinessLossPrevention &&
							selectedItem.BasicUnitPriceType != BasicUnitPriceType.TemporaryCost &&
							selectedItem.BasicUnitPriceType != BasicUnitPriceType.SundryExpenseRate)
						{
							var node = Construction.StackNodes.GetStackNode(selectedStackId);
							var detailStack = (node.Stack as IConstructionPackageDetailStack)
								?? throw new Exception();
							if (detailStack.ConstructionPackageDetailType.Value.IsMachineLaborMaterialItem())
							{
								var nodeExchanger = new NodeExchanger(node);
								nodeExchanger.Exchange(stack);

								addedStacks.Add(stack);
								return (addedStacks, AddUndoStackReasonType.ReplaceStack);
							}
						}
					}

					// Every other case inside a package returns an empty collection and a null
					// reason, so nothing is added.
					return ([], null);
				}

				// 行追加対象のスタックの継承
				var inheritance = displayStack.StackType.Value == StackType.Root
					? null
					: new Core.Inheritences.RegistrationInheritence(Core.Inheritences.RegistrationInheritationReason.Stack, (Core.Entities.Stack.StackEntity)displayStack, StackManager, false);
				// Unless the displayed stack is the root, the new stack inherits from it before it
				// is placed.
				inheritance?.Inherit(stack);

				StackManager.ResolveStackSiteClosingCorrection(stack, displayStack);

				if (stack is ISystemUnitPriceCalculateStack sundryStack)
				{
					// Stacks that take part in system unit price calculation get the next sundry
					// expense number that is free under the displayed stack.
					sundryStack.SundryExpenseNumber.Value = StackManager.GetUsableSundryExpenseNumber(displayStackId);
				}

				if (i == 0)
				{
					// Constructed only for the first item, and the instance is then discarded.
					_ = new SpecialNodeReplacer(displayStackId);
				}

				if (stack.StackType.Value != StackType.StandardMachineSet && stack.StackType.Value != StackType.OriginalMachineSet && stack.StackType.Value != StackType.OriginalUnitPriceGroup)
				{
					// Machine sets and unit price groups keep their own quantity; every other
					// stack takes the quantity from the StackDefaultBasicUnitPriceQuantitySetting
					// setting.
					stack.SourceQuantity.Value = App.SettingsData["StackDefaultBasicUnitPriceQuantitySetting"].ToString();
				}


				// Items go to consecutive positions from the selected row. For example, with the
				// selected row at index 2 of 4 siblings and 3 items in overwrite mode, indices 2
				// and 3 are exchanged and the third item (index 4) is added.
				var stackIndex = siblingIndex + i;
					
				var addedStackId = new StackIdElement();

				if (siblingCount > stackIndex && stackEditMode == Privizo.Common.StackEditMode.Overwrite)
				{
					var targetStackNode = Construction.StackNodes.GetStackNode(siblings[stackIndex].StackId);

					var nodeExchanger = new NodeExchanger(targetStackNode);
					// The id that Exchange returns, not the new stack's own id, is what becomes
					// selected below.
					addedStackId = nodeExchanger.Exchange(stack);

					// 雑材料に切り替える場合
					if (targetStackNode.Stack is Core.Entities.Stack.SundryExpenseStackEntity ss &&
						ss.SundryExpenseProcessType.Value != Privizo.Types.SundryExpenseProcessType.None)
					{
						// 別の雑材料でない場合
						if (stack is Core.Entities.Stack.SundryExpenseStackEntity sundry &&
							sundry.SundryExpenseProcessType.Value == Privizo.Types.SundryExpenseProcessType.None)
						{
							// Runs when the overwritten row was a processing sundry expense and
							// the new stack is a plain one. Each stack at that level gets an entry
							// for its target flag under the new sundry number: it sets the flag
							// false, and undo restores the value read here.
							foreach (var sameLevelStack in Construction.StackNodes.GetChildStacks(targetStackNode.ParentStackId).OfType<Core.Entities.Stack.StackEntity>())
							{
								var beforeIsSundryExpenseTargetsValue = sameLevelStack.IsSundryExpenseTargets[sundry.SundryExpenseNumber.Value].Value;
								UndoRedo.AddUndo(
									redo: () => sameLevelStack.IsSundryExpenseTargets[sundry.SundryExpenseNumber.Value].Value = false,
									undo: () => sameLevelStack.IsSundryExpenseTargets[sundry.SundryExpenseNumber.Value].Value = beforeIsSundryExpenseTargetsValue);
							}
						}
					}
				}
				else
				{
					// Used when not overwriting, or when the run of selected items goes past the
					// last sibling.
					StackManager.Add(displayStackId, stack);

					addedStackId = stack.StackId;
				}


				#region Undo/Redo処理を登録

				// Once the stack is added (and on redo) the correction is recalculated only for types
				// with direct correction values, upper totals for every type except Memo, and upper
				// errors always; undo does nothing.
				UndoRedo.AddUndo(
					redo: () => // Redo
					{
						if (HasDirectlyCorrectionValue(selectedItem))
						{
							StackManager.CalculateCorrection(stack.StackId);
						}

						if (HasLowerCurrent(selectedItem.BasicUnitPriceType))
						{
							StackManager.CalculateUpper(stack.StackId, false);
						}

						StackManager.EvaluateUpperErrors(stack.StackId);
					},
					undo: () => // Undo
					{
					});

				#endregion

				addedStacks.Add(stack);

				if (i == 0)
				{
					// フォーカスを追加したスタックIDにしておく
					Privizo.Common.FocusRequestIdStore.Set(stack.StackId);

					// Only the first added stack gets focus and selection.
					Construction.RpSelectedStackId.Value = addedStackId;
				}
			}

			// The reason code depends only on the edit mode, even if overwrite mode ended up
			// adding every item.
			return (addedStacks, stackEditMode == Privizo.Common.StackEditMode.Overwrite ? AddUndoStackReasonType.AddOrExchangeBasicUnitPriceGroup : AddUndoStackReasonType.AddOrExchangeBasicUnitPrice);
		}

		/// <summary>
		/// Registered and original prices always count; other prices count only for the basic types
		/// listed.
		/// </summary>
		internal static bool HasDirectlyCorrectionValue(BasicUnitPriceDataModel dataModel)
			=> dataModel switch
			{
				{ HierarchyCategoryType: BasicUnitPriceHierarchyCategoryType.RegistrationBasicUnitPrice } => true,
				{ HierarchyCategoryType: BasicUnitPriceHierarchyCategoryType.OriginalBasicUnitPrice } => true,
				{ BasicUnitPriceType: BasicUnitPriceType.BasicUnitPrice or
				BasicUnitPriceType.Loss or
				BasicUnitPriceType.LaborCost or
				BasicUnitPriceType.RentMachine or
				BasicUnitPriceType.RentMaterial or
				BasicUnitPriceType.MachineLoss or
				BasicUnitPriceType.Material } => true,
				_ => false
			};

		/// <summary>
		/// 元請経費算出のトリガーとなる、基礎単価区分かどうか
		/// </summary>
		/// <param name="type">基礎単価種別</param>
		/// <returns>元請経費算出のトリガーとなる、基礎単価区分かどうか</returns>
		internal static bool HasLowerCurrent(BasicUnitPriceType type)
		{
			// Memo is the only type that does not trigger the upper recalculation.
			switch (type)
			{
				case BasicUnitPriceType.Memo:
					return false;
				default:
					return true;
			}
		}
	}
}
