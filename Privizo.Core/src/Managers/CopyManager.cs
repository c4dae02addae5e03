/*
 * Keeps a clipboard of cost-estimate tree nodes and rebuilds them under a paste target. Cut and
 * Copy record the mode, then collect the selected nodes and every descendant into two flat lists
 * and raise the IsCopied flag. Paste creates a new stack for each selected node under the target
 * and walks the descendant list to recreate the sub-tree. It hands the lazily produced new IDs to
 * the stack manager's move routine. A cut also removes each source and clears the clipboard.
 * CanPaste allows a paste only when the flag is set and the manager's type rules accept it.
 */
using Privizo.Core.Elements;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.Managers;
using Privizo.Types;
using static Privizo.Types.CopyType;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Core.Managers
{
	/// <summary>
	/// 枠組みの工種をコピーする時に、保持する情報を格納します。
	/// </summary>
	public sealed class CopyManager : BaseManager
	{
		private StackManager StackManager { get; set; }
		/// <summary>
		/// Read through StackManager on every access, so it always reflects the manager's current
		/// construction.
		/// </summary>
		private Entities.Construction.ConstructionEntity Construction { get { return StackManager.Construction; } }

		public EnumCopyType CopyType { get; private set; }
		/// <summary>
		/// 切り取り・コピーの枠組み明細一覧を取得する
		/// </summary>
		public IEnumerable<StackNodeEntity> StackNodes { get; private set; }
		/// <summary>
		/// Every descendant of the selected nodes, flattened depth-first; each keeps its
		/// ParentStackId, which Paste uses to rebuild the hierarchy.
		/// </summary>
		public IEnumerable<StackNodeEntity> ChildStackNodes { get; private set; }
		/// <summary>
		/// 切り取り・コピーされているか。
		/// </summary>
		public IsCopiedElement IsCopied { get; private set; } = new IsCopiedElement(false);
		/// <summary>
		/// CopyManagerクラスの新しいインスタンスを初期化します
		/// </summary>
		public CopyManager(StackManager stackManager)
		{
			StackManager = stackManager;
		}

		/// <summary>
		/// CutActionプロパティを取得・設定します。
		/// </summary>
		public Action CutAction { get; set; }

		/// <summary>
		/// 切り取りし1つ以上の枠組みを格納します
		/// </summary>
		public void Cut(IEnumerable<StackIdElement> stackIdElements)
		{
			CopyType = EnumCopyType.Cut;

			SetStackNodes(stackIdElements);
		}

		/// <summary>
		/// CopyActionプロパティを取得・設定します。
		/// </summary>
		public Action CopyAction { get; set; }

		/// <summary>
		/// コピーし1つ以上の枠組みを格納します
		/// </summary>
		public void Copy(IEnumerable<StackIdElement> stackIdElements)
		{
			CopyType = EnumCopyType.Copy;

			SetStackNodes(stackIdElements);
		}

		private void SetStackNodes(IEnumerable<StackIdElement> stackIdElements)
		{
			// 何も選択していない場合
			if (null == stackIdElements || 1 > stackIdElements.Count()) { return; }

			// A null or empty selection returns before this point, so the earlier nodes and flag
			// stay as they were.
			var stackNodes = new List<StackNodeEntity>();
			foreach (var selectedStackId in stackIdElements)
			{
				stackNodes.Add(Construction.StackNodes.GetStackNode(selectedStackId));
			}
			this.StackNodes = stackNodes;

			var childs = new List<StackNodeEntity>();
			foreach (var stack in stackNodes)
			{
				foreach (var child in Construction.StackNodes.GetChildStackNodes(stack.Stack.StackId))
				{
					childs.Add(child);
					// The recursion adds grandchildren right after their parent: for A with child
					// B with child C, the list becomes [B, C].
					SetStackNodes(childs, child);
				}
			}
			this.ChildStackNodes = childs;

			this.IsCopied.Value = true;
		}

		private void SetStackNodes(List<StackNodeEntity> stackNodes, StackNodeEntity stackNode)
		{
			foreach (var child in Construction.StackNodes.GetChildStackNodes(stackNode.Stack.StackId))
			{
				stackNodes.Add(child);
				SetStackNodes(stackNodes, child);
			}
		}
		/// <summary>
		/// 切り取りまたはコピーした枠組みをクリアする。
		/// </summary>
		public void ClearStackNodes()
		{
			// Empty sequences rather than null, so the queries on these lists in Paste meet no
			// null.
			StackNodes = Enumerable.Empty<StackNodeEntity>();
			ChildStackNodes = Enumerable.Empty<StackNodeEntity>();
			IsCopied.Value = false;
		}

		/// <summary>
		/// PasteActionプロパティを取得・設定します。
		/// </summary>
		public Action PasteAction { get; set; }

		/// <summary>
		/// ConditionLinkPasteActionプロパティを取得・設定します。
		/// </summary>
		public Action ConditionLinkPasteAction { get; set; }

		/// <summary>
		/// 切り取りまたはコピーした枠組みを指定枠組みに張り付ける
		/// </summary>
		/// <param name="pasteTargetId">Display枠組みのstackId</param>
		public IEnumerable<StackNodeEntity> Paste(StackIdElement pasteTargetId, Entities.ClassificationSummary.ClassificationSummaryConditionsEntity conditions = null)
		{
			// For a cut, pasting onto a selected node or one of its descendants returns nothing,
			// since the tree would be moved into itself; for example, cutting A with child B and
			// pasting on B is refused.
			if (null == pasteTargetId || null == StackNodes || 1 > StackNodes.Count() ||
				(CopyType == EnumCopyType.Cut &&
				(StackNodes.Any(x => x.Stack.StackId.Value == pasteTargetId.Value) || ChildStackNodes.Any(x => x.Stack.StackId.Value == pasteTargetId.Value))))
			{
				return Enumerable.Empty<StackNodeEntity>();
			}

			var displayStack = Construction.StackNodes.GetStack(pasteTargetId);
			var isCut = CopyType == EnumCopyType.Cut;
			// Built once from the target stack and applied to every new stack, nested ones
			// included, so pasted nodes take their settings from the target.
			var inheritItem = new Inheritences.RegistrationInheritence(Inheritences.RegistrationInheritationReason.Stack, displayStack, StackManager, false);

			// CreateStackIdCore is an iterator, so stacks are created, inherited, added and, on
			// cut, removed only as CommonProcessMove enumerates it.
			var result = StackManager.CommonProcessMove(StackNodes, pasteTargetId, () => CreateStackIdCore(), isCut);
			if (isCut)
			{
				ClearStackNodes();
			}
			return result;

			IEnumerable<StackIdElement> CreateStackIdCore()
			{
				foreach (var sourceStack in StackNodes.Select(node => node.Stack))
				{
					var targetStack = CreateStack(sourceStack);
					inheritItem.Inherit(targetStack);
					StackManager.Add(displayStack.StackId, targetStack, conditions);

					Process(sourceStack, targetStack);

					if (isCut)
					{
						// Runs after Process has copied the sub-tree, so the descendants are
						// recreated before their source is removed.
						StackManager.Remove(sourceStack.StackId);
					}

					yield return targetStack.StackId;
				}
			}

			void Process(IBaseStack sourceParent, IBaseStack targetParent)
			{
				// Children are matched by parent ID value: Process(A, A') creates B' under A',
				// then Process(B, B') creates C' under B'.
				var nodes = ChildStackNodes.Where(x => x.ParentStackId.Value == sourceParent.StackId.Value);
				if (!nodes.Any())
				{
					return;
				}

				foreach (var item in nodes)
				{
					var target = CreateStack(item.Stack);
					inheritItem.Inherit(target);
					StackManager.Add(targetParent.StackId, target, conditions);

					Process(item.Stack, target);
				}
			}

		}

		/// <summary>
		/// ペーストを行えるStackか判定します
		/// </summary>
		public bool CanPaste(StackIdElement displayStackId)
		{
			if (IsCopied.Value)
			{
				// Only the types of the selected top-level nodes are checked against the target;
				// descendants go under their copied parents.
				return StackManager.IsAddable(displayStackId, StackNodes.Select(x => x.Stack.StackType.Value).ToArray());
			}
			return false;
		}

		public Action SelectAllAction { get; set; }

		private IBaseStack CreateStack(IBaseStack sourceStack)
		{
			// Each concrete type is matched so that its own Clone runs; an adjustment price
			// becomes a new blank entity instead of a clone, and any other type throws
			// NotSupportedException.
			switch (sourceStack)
			{
				case ClassificationStackEntity typed: return typed.Clone();
				case YardstickStackEntity typed: return typed.Clone();
				case SpecialYardstickStackEntity typed: return typed.Clone();
				case MachineOperationStackEntity typed: return typed.Clone();
				case SpecialMachineOperationStackEntity typed: return typed.Clone();
				case ConstructionPackageStackEntity typed: return typed.Clone();
				case SpecialConstructionPackageStackEntity typed: return typed.Clone();
				case ConstructionPackageDetailStandardUnitPriceStackEntity typed: return typed.Clone();
				case ConstructionPackageDetailRateStackEntity typed: return typed.Clone();
				case ConstructionPackageDetailEstimateAreaUnitPriceStackEntity typed: return typed.Clone();
				case SpecialConstructionPackageDetailEstimateAreaUnitPriceStackEntity typed: return typed.Clone();
				case BasicUnitPriceStackEntity typed: return typed.Clone();
				case SpecialBasicUnitPriceStackEntity typed: return typed.Clone();
				case SundryExpenseStackEntity typed: return typed.Clone();
				case RateDetailStackEntity typed: return typed.Clone();
				case MemoStackEntity typed: return typed.Clone();
				case UnknownStackEntity typed: return typed.Clone();
				case AdjustmentPriceStackEntity _: return new AdjustmentPriceStackEntity();
				default: throw new NotSupportedException(sourceStack.GetType().Name + "はコピーできません。");
			}
		}
	}
}
