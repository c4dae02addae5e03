/*
 * Edits the construction's list of special basic unit-price aggregate categories. Stored
 * categories become editable rows on initialize, each new row gets a generated code, and a row
 * used by a stack cannot be removed. Save writes the whole list back to the construction inside
 * one undo transaction. Validate and IsUpdateTarget compare rows against the construction's
 * current list, so InitializeInternal must run first.
 */
using Prism.Interactivity.InteractionRequest;
using Reactive.Bindings;
using Privizo.Common;
using Privizo.Core.Entities.Master.BasicUnitPriceAggregates;
using Privizo.Core.UndoRedo;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Privizo.Common.Utility;

namespace Privizo.Function.StackSetting.ViewModel
{
	public class SpecialBasicUnitPriceAggregateCategorySettingViewModel : AbstractSettingViewModel
	{
		public override string Title => "特別基礎単価分類";
		public InteractionRequest<MessageBoxConfirmation> ShowMessageRequest { get; } = new InteractionRequest<MessageBoxConfirmation>();
		public ReactiveCommand RcAddCategory { get; } = new ReactiveCommand();
		public ReactiveCommand RcDeleteCategory { get; } = new ReactiveCommand();
		private Core.Entities.Construction.ConstructionEntity Construction => App.RpConstructionManager.Value.Construction;

		public static IList<BasicUnitPriceType> BasicUnitPriceTypes { get; } = new List<BasicUnitPriceType>()
		{
			BasicUnitPriceType.BasicUnitPrice,
			BasicUnitPriceType.Material,
			BasicUnitPriceType.LaborCost,
			BasicUnitPriceType.RentMachine,
			BasicUnitPriceType.RentMaterial,
			BasicUnitPriceType.MachineLoss,
			BasicUnitPriceType.Loss,
		};

		public ObservableCollection<CategoryViewModel> Categories { get; } = new ObservableCollection<CategoryViewModel>();
		public ReactivePropertySlim<CategoryViewModel> RpSelectedCategory { get; } = new ReactivePropertySlim<CategoryViewModel>();
		public CategoryViewModel NewCategory { get; }
		public ReactiveProperty<string> RpErrorMessage { get; } = new ReactiveProperty<string>(mode: ReactivePropertyMode.DistinctUntilChanged);

		public SpecialBasicUnitPriceAggregateCategorySettingViewModel()
		{
			NewCategory = new CategoryViewModel();
			NewCategory.RpBasicUnitPriceType.Value = BasicUnitPriceTypes.First();
			RcAddCategory.Subscribe(AddCategory);
			RcDeleteCategory.Subscribe(() =>
			{
				if (RpSelectedCategory.Value != null)
				{
					DeleteCategory();
				}
			});
		}

		protected override void InitializeInternal()
		{
			Categories.Clear();
			var items = Construction.SpecialBasicUnitPriceAggregateCategories.Select(x => new CategoryViewModel(x));
			Categories.AddRange(items);
		}

		public override bool Validate()
		{
			// A name still typed in the input row means the user may have forgotten to press add,
			// so they are asked before the rows are checked.
			if (!string.IsNullOrEmpty(NewCategory.RpName.Value))
			{
				var message = new MessageBoxConfirmation()
				{
					Title = "確認",
					Content = $"入力中の{NewCategory.RpName.Value}はまだ追加されていません。\n追加しますか？",
					Button = MessageBoxButton.YesNo,
				};
				ShowMessageRequest.Raise(message, x =>
				{
					if (x.Confirmed)
						AddCategory();
				});
			}
			// The first row reporting a non-empty message stops validation, and that message is
			// shown.
			foreach (var category in Categories)
			{
				var result = category.Validate();
				if (!string.IsNullOrEmpty(result))
				{
					RpErrorMessage.Value = result;
					return false;
				}
			}
			RpErrorMessage.Value = null;
			return true;
		}

		public override bool IsUpdateTarget()
		{
			// Any change in count is a change; otherwise every row must match a stored entry on
			// code, name and type, wherever that entry sits in the list.
			if (Construction.SpecialBasicUnitPriceAggregateCategories.Count() != Categories.Count())
				return true;
			foreach (var category in Categories)
			{
				var other = Construction.SpecialBasicUnitPriceAggregateCategories.Any(x =>
					x.BasicUnitPriceAggregateCategoryCode == category.AggregateCategoryCode &&
					x.BasicUnitPriceAggregateCategoryName == category.RpName.Value &&
					x.BasicUnitPriceType == category.RpBasicUnitPriceType.Value);
				if (!other) return true;
			}
			return false;
		}

		public override void Save()
		{
			var id = UndoRedo.StartTransactionMode();
			var order = 0;
			var beforeSpecialBasicUnitPriceAggregateCategoriesValue = Construction.SpecialBasicUnitPriceAggregateCategories.ToArray();
			UndoRedo.AddUndo(
				() =>
				{
					// Rows are rebuilt as entities in display order, with positions 1, 2, 3 and so
					// on taken from the incremented counter.
					order = 0;
					Construction.SpecialBasicUnitPriceAggregateCategories = Categories.Select(x => new BasicUnitPriceAggregateItemEntity(
						x.AggregateCategoryCode ?? throw new Exception(),//ここはありえない想定。万が一、nullのまま保存されると、積上の単価分類が参照できなくなって大変なことになります。
						x.RpName.Value,
						x.RpBasicUnitPriceType.Value,
						++order)).ToList();
				},
				() =>
				{
					Construction.SpecialBasicUnitPriceAggregateCategories = beforeSpecialBasicUnitPriceAggregateCategoriesValue;
				},
				AddUndoStackReasonType.None,
				null);
			// The single AddUndo above is grouped into one transaction so the whole list change
			// undoes as one step.
			UndoRedo.ExitTransactionMode(
				id,
				AddUndoStackReasonType.SpecialBasicUnitPriceAggregateCategories,
				view: new UndoRedoStackView(Construction.DocumentViewType.DocumentViewType.Value, Construction.DocumentViewType.DocumentViewType.Value, null, null, null, null));
		}

		/// <summary>
		/// ユーザの基礎単価分類を追加する。
		/// 名前を入力する欄も初期化する。
		/// </summary>
		private void AddCategory()
		{
			var category = NewCategory.Clone();
			Categories.Add(category);
			RpSelectedCategory.Value = category;
			// OfType drops null codes, so a row without a code yet does not count. With codes
			// SPECIAL000000003 and SPECIAL000000007 the maximum is 7 and the new row gets
			// SPECIAL000000008, while an empty list starts at 1.
			var values = Categories.Select(x => x.AggregateCategoryCode).OfType<string>();
			var number = values.Any() ? values.Max(x => ResolveSequenceNumber(x)) + 1 : 1;
			var code = CreateAggregateCode(number);
			category.AggregateCategoryCode = code;
			RpErrorMessage.Value = string.Empty;
			NewCategory.RpName.Value = string.Empty;
			NewCategory.RpBasicUnitPriceType.Value = BasicUnitPriceTypes.First();
			NewCategory.AggregateCategoryCode = null;
		}
		/// <summary>
		/// ユーザの基礎単価分類を削除する。
		/// 基礎単価積算に使用されている分類を削除した場合は警告する。
		/// </summary>
		private void DeleteCategory()
		{
			var category = RpSelectedCategory.Value;
			// Only stacks of the entity type that implement the basic unit-price interface carry a
			// category code to compare.
			foreach (var releted in Construction.StackNodes.Select(x => x.Stack).OfType<Core.Entities.Stack.StackEntity>())
			{
				if (releted is Core.Interfaces.Stack.IBasicUnitPriceCore core)
				{
					// One matching stack blocks the deletion, because removing the code would
					// leave that stack referring to a category that is no longer in the list.
					if (core.AggregateCategoryCode.Value == category.AggregateCategoryCode)
					{
						RpErrorMessage.Value = $"この分類は積上に使用されているため削除できません。";
						return;
					}
				}
			}
			RpErrorMessage.Value = string.Empty;
			Categories.Remove(category);
		}

		/// <summary>
		/// 分類コードを生成する。
		/// フォーマットは、接頭字(SPECIAL) + 連番9桁
		/// </summary>
		/// <param name="sequence">連番</param>
		/// <returns>分類コード</returns>
		private static string CreateAggregateCode(int sequence)
		{
			return $"SPECIAL{sequence:D9}";
		}

		/// <summary>
		/// 分類コードから連番を解決する。
		/// </summary>
		/// <param name="code">分類コード</param>
		/// <returns>連番</returns>
		private static int ResolveSequenceNumber(string code)
		{
			// int.Parse throws FormatException if the text after the prefix is not a number, so
			// every code here must follow the format made by CreateAggregateCode.
			return int.Parse(code.Substring("SPECIAL".Length));
		}
	}
}
