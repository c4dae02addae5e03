/*
 * Holds one entry of the hierarchy category list as fixed values: its depth level, its own node
 * and its parent's node, a category name and whether it has children. Every value comes in through
 * the constructor and is stored as given.
 */
using Prism.Mvvm;

namespace Privizo.Function.DaikaHyouSentaku.ViewModel
{
	/// <summary>
	/// 代価表選択のコンボボックスの要素のビューモデルクラス
	/// </summary>
	public class PriceTableHierarchyCategoryListItemViewModel : BindableBase
	{
		/// <summary>
		/// リストアイテムのレベルを取得する
		/// </summary>
		public int Level { get; }

		/// <summary>
		/// リストアイテムの親ノードを取得する
		/// </summary>
		public long ParentNode { get; }

		/// <summary>
		/// リストアイテムのノードを取得する
		/// </summary>
		public long Node { get; }

		/// <summary>
		/// リストアイテムの区分名を取得する
		/// </summary>
		public string CategoryName { get; }

		/// <summary>
		/// リストアイテムに子要素があるかを取得する
		/// </summary>
		public bool HasChild { get; private set; }

		/// <summary>
		/// リストアイテムのビューモデルオブジェクトを初期化します
		/// </summary>
		/// <param name="level">リストアイテムのレベル</param>
		/// <param name="parentNode">リストアイテムの親ノード</param>
		/// <param name="node">リストアイテムのノード</param>
		/// <param name="categoryName">リストアイテムの区分名</param>
		/// <param name="hasChild">リストアイテムに子要素が存在するか</param>
		public PriceTableHierarchyCategoryListItemViewModel(int level, long parentNode, long node, string categoryName, bool hasChild)
		{
			// No value is checked, so a null category name or any level number is kept exactly as
			// passed.
			Level = level;
			ParentNode = parentNode;
			Node = node;
			CategoryName = categoryName;
			HasChild = hasChild;
		}
	}
}
