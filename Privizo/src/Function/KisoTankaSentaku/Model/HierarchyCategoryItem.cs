/*
 * Holds one immutable entry of a category list at a given level of the catalogue hierarchy. It
 * points to its parent by node number, and HasChild tells whether deeper entries exist below it.
 */
using Reactive.Bindings;

namespace Privizo.Function.KisoTankaSentaku.Model
{
	/// <summary>
	/// 階層カテゴリのアイテムクラス
	/// </summary>
	public class HierarchyCategoryItem
	{
		/// <summary>
		/// 階層レベル
		/// </summary>
		public int Level { get; }
		/// <summary>
		/// 親ノード
		/// </summary>
		public long ParentNode { get; }
		/// <summary>
		/// ノード
		/// </summary>
		public long Node { get; }
		/// <summary>
		/// 区分名
		/// </summary>
		public string CategoryName { get; }

		/// <summary>
		/// Supplied by the caller, because a single item can't tell whether anything lists it as a
		/// parent.
		/// </summary>
		public bool HasChild { get; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public HierarchyCategoryItem(int level, long parentNode, long node, string categoryName, bool hasChild)
		{
			this.Level = level;
			this.ParentNode = parentNode;
			this.Node = node;
			this.CategoryName = categoryName;
			this.HasChild = hasChild;
		}
	}
}
