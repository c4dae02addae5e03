/*
 * Holds the entries of one hierarchy level's list box together with its selection. Items and
 * InitialSelectedItem are fixed at construction. RpSelectedItem starts empty, and neither
 * constructor copies InitialSelectedItem into it.
 */
using Reactive.Bindings;
using System.Collections.Generic;

namespace Privizo.Function.KisoTankaSentaku.Model
{
	/// <summary>
	/// 階層カテゴリのリストボックスクラス
	/// </summary>
	public sealed class HierarchyCategoryListBox
	{
		/// <summary>
		/// 選択された要素
		/// </summary>
		public ReactiveProperty<HierarchyCategoryItem> RpSelectedItem { get; } = new ReactiveProperty<HierarchyCategoryItem>();

		/// <summary>
		/// 要素一覧
		/// </summary>
		public IEnumerable<HierarchyCategoryItem> Items { get; }

		/// <summary>
		/// 初期選択項目
		/// </summary>
		public HierarchyCategoryItem InitialSelectedItem { get; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="items">表示する要素のコレクション</param>
		public HierarchyCategoryListBox(IEnumerable<HierarchyCategoryItem> items)
		{
			// The enumerable is stored as given, not copied, so a deferred query runs again each
			// time Items is enumerated.
			this.Items = items;
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="items">表示する要素のコレクション</param>
		/// <param name="initialSelectedItem">初期選択項目</param>
		public HierarchyCategoryListBox(IEnumerable<HierarchyCategoryItem> items, HierarchyCategoryItem initialSelectedItem)
		{
			this.Items = items;
			// There is no check that the initial item appears in items, or that it is non-null.
			this.InitialSelectedItem = initialSelectedItem;
		}

	}
}
