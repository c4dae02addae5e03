/*
 * Holds the category items for a list box, a reactive selected item and a separately stored
 * initial selection. The one-argument constructor passes to the two-argument one with no initial
 * selection.
 */
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Core;
using Privizo.Core.Entities;
using Privizo.Core.Entities.Location;
using Privizo.Function.DaikaHyouSentaku.Model.Entities;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.ScreenSources;
using Privizo.Function.DaikaHyouSentaku.Model.Managers;
using Privizo.Model.Location.Utilities;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Privizo.Function.DaikaHyouSentaku.ViewModel
{
	/// <summary>
	/// 代価表選択のコンボボックスのビューモデルクラス
	/// </summary>
	public sealed class PriceTableHierarchyCategoryListBoxViewModel : BindableBase
	{
		/// <summary>
		/// リストアイテムの要素コレクションを取得
		/// </summary>
		public IEnumerable<PriceTableHierarchyCategoryListItemViewModel> Items { get; }

		/// <summary>
		/// 選択暫定に設定するデフォルト値
		/// </summary>
		public ReactiveProperty<PriceTableHierarchyCategoryListItemViewModel> RpSelectedItem { get; }
		
		/// <summary>
		/// 初期選択値を取得
		/// </summary>
		public PriceTableHierarchyCategoryListItemViewModel InitialSelectedItem { get; }

		/// <summary>
		/// Leaves InitialSelectedItem null, so code reading it must handle the case with no initial
		/// selection.
		/// </summary>
		public PriceTableHierarchyCategoryListBoxViewModel(IEnumerable<PriceTableHierarchyCategoryListItemViewModel> items)
			: this(items, null)
		{
		}

		public PriceTableHierarchyCategoryListBoxViewModel(IEnumerable<PriceTableHierarchyCategoryListItemViewModel> items, PriceTableHierarchyCategoryListItemViewModel initialSelectedItem)
		{
			// Items is stored as passed with no null check, so a null sequence is accepted here.
			Items = items;
			// The selected item starts at its default null value and is not seeded from
			// initialSelectedItem, which InitialSelectedItem keeps separately.
			RpSelectedItem = new ReactiveProperty<PriceTableHierarchyCategoryListItemViewModel>();
			InitialSelectedItem = initialSelectedItem;
		}
	}
}
