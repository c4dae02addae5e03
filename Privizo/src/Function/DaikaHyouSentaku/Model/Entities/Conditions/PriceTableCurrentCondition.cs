/*
 * Turns a flat set of condition nodes for a conditional price table into display output. The
 * constructor splits off the single root node, and GetSelections walks down from it, taking one
 * selected child per level. The two public methods format that chain either as one line of text or
 * as a list of layers, and both return nothing when the root is hidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Privizo.Common;
using Privizo.Types;

namespace Privizo.Function.DaikaHyouSentaku.Model.Entities.Conditions
{
	/// <summary>
	/// PriceTableCurrentConditionクラスは条件付単価表の選択状態を扱うデータを提供します。
	/// </summary>
	public class PriceTableCurrentCondition
	{
		/// <summary>
		/// Its title heads the text, and its visibility gates all output.
		/// </summary>
		public PriceTableConditionEntity RootItem { get; }

		public IEnumerable<PriceTableConditionEntity> Items { get; }

		/// <summary>
		/// インスタンスを指定すると同時に初期化します。
		/// </summary>
		public PriceTableCurrentCondition(IEnumerable<PriceTableConditionEntity> items)
		{
			// A null or empty set is rejected with ArgumentNullException.
			if (items == null || !items.Any())
			{
				throw new ArgumentNullException();
			}

			// ルート要素を特定し、その他と区別します。
			var parents = items.Where(x => x.ParentNode.Value == 0).ToArray();
			// Single throws if no node, or more than one node, has ParentNode 0, so exactly one
			// root is required.
			this.RootItem = parents.Single();
			this.Items = items.Except(parents).ToArray();
		}

		/// <summary>
		/// Joins the chain as the root title and a colon, then each title separated by spaces, with
		/// {0} replaced by the value; for root Soil with "Depth {0}m" (value 2) and "Wet", the
		/// result is "Soil:Depth 2m Wet".
		/// </summary>
		public string GetStandardString()
		{
			if (!this.RootItem.IsVisible.Value)
			{
				// 表示設定がオフならば何もしません。
				return string.Empty;
			}

			StringBuilder builder = new StringBuilder();
			foreach (var selectedItem in this.GetSelections())
			{
				// The root title is written only before the first selection, so an empty chain
				// gives an empty string.
				if (builder.Length == 0)
				{
					// 初回の場合はCC(1)の値を追加します。
					builder.Append(this.RootItem.ConditionTitle + ":");
				}
				else
				{
					// 初回以外はスペースを追加して追記します。
					builder.Append(" ");
				}
				var title = string.IsNullOrEmpty(selectedItem.ConditionTitleAlias) ? selectedItem.ConditionTitle : selectedItem.ConditionTitleAlias;
				var conditionTitle = title.Replace("{0}", selectedItem.ConditionItemValue.Value);
				builder.Append(conditionTitle);
			}

			// CC文字列を返却します。
			return builder.ToString();
		}

		/// <summary>
		/// 選択状態を取得します。
		/// </summary>
		/// <returns>条件が表示対象外の場合は空の値を返却します。</returns>
		public IEnumerable<PriceTableCurrentConditionLayer> GetSelectedConditionLayers()
		{
			if (!this.RootItem.IsVisible.Value)
			{
				// 表示設定がオフならば何もしません。
				return Enumerable.Empty<PriceTableCurrentConditionLayer>();
			}

			List<PriceTableCurrentConditionLayer> results = new List<PriceTableCurrentConditionLayer>();
			foreach (var selectedItem in this.GetSelections())
			{
				string conditionTitle;
				var title = string.IsNullOrEmpty(selectedItem.ConditionTitleAlias) ? selectedItem.ConditionTitle : selectedItem.ConditionTitleAlias;
				//CC表記するために、文言を修正
				switch (selectedItem.InputType)
				{
					case ConditionInputType.Selection:
						conditionTitle = title;
						break;
					case ConditionInputType.Input:
						// Input titles with a {0} slot get the value padded by spaces; otherwise
						// the value goes on its own line.
						if (title.Contains("{0}"))
						{
							conditionTitle = title.Replace("{0}", " " + selectedItem.ConditionItemValue.Value + " ");
						}
						else
						{
							conditionTitle = title + Environment.NewLine + selectedItem.ConditionItemValue.Value;
						}
						break;
					case ConditionInputType.Reference:
						// Reference nodes prefer the chosen material's text, then the stored
						// value, and otherwise show the bare title.
						if (selectedItem.SelectedMaterial != null)
						{
							conditionTitle = title + Environment.NewLine + selectedItem.SelectedMaterial.ToString();
						}
						else if (!string.IsNullOrEmpty(selectedItem.ConditionItemValue.Value))
						{
							conditionTitle = title + Environment.NewLine + selectedItem.ConditionItemValue.Value;
						}
						else
						{
							conditionTitle = title;
						}
						break;
					default:
						throw new NotSupportedException();
				}
				results.Add(new PriceTableCurrentConditionLayer(selectedItem.Recommend.Value, selectedItem.IsAppliedLearning.Value, conditionTitle, selectedItem.ConditionSelectionFactor.Value));
			}
			return results.ToArray();
		}

		/// <summary>
		/// Returns the selected path from the root downwards, one node per level, and stops at the
		/// first level without a selected child.
		/// </summary>
		private IEnumerable<PriceTableConditionEntity> GetSelections()
		{
			List<PriceTableConditionEntity> layers = new List<PriceTableConditionEntity>();
			AddSelectedChild(layers, this.RootItem.Node.Value);
			return layers.ToArray();

			void AddSelectedChild(List<PriceTableConditionEntity> list, long parentNode)
			{
				// If several siblings are selected, only the first in Items order is taken, so the
				// path never branches.
				var child = this.Items.FirstOrDefault(x => x.ParentNode.Value == parentNode && x.IsSelected.Value);
				if (child != null)
				{
					list.Add(child);
					AddSelectedChild(list, child.Node.Value);
				}
			}
		}
	}
}
