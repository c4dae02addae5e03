/*
 * A tree node for the rounding-settings tree: it holds a display name, the view type to show when
 * selected, optional child nodes and a price table type. Every constructor funnels into the
 * four-argument one; the shorter ones pass null children and PriceTableType.Default. The last
 * constructor takes its display name from daikaType.GetDisplayName(), so nodes made for a price
 * table type are labelled by that type. Leaf nodes built without a list have Children set to null,
 * not to an empty list, so code walking the tree must check for null before iterating.
 */
using System.Collections.Generic;
using Privizo.Types;

namespace Privizo.Function.HasuuSettei.Model
{
    /// <summary>
    /// [端数設定] ツリー要素クラス
    /// </summary>
    public class HasuuBunruiNode
    {
        /// <summary>  
        /// 要素名称
        /// </summary>
        public string BunruiName { get; }

        /// <summary>
        /// 要素に紐づくView種別
        /// </summary>
        public HasuuSetteiViewType SetteiViewType { get; }

        /// <summary>
        /// 子要素
        /// </summary>
        public List<HasuuBunruiNode> Children { get; }

        /// <summary>
        /// 代価種別
        /// </summary>
        public PriceTableType DaikaType { get; }

        /// <summary>
        /// 通常の要素用のコンストラクタ
        /// </summary>
        /// <param name="bunruiName">要素名</param>
        /// <param name="setteiType">要素に紐づくView種別</param>
        /// <param name="children">子要素</param>
        /// <param name="daikaType">代価種別</param>
        public HasuuBunruiNode(string bunruiName, HasuuSetteiViewType setteiType, List<HasuuBunruiNode> children, PriceTableType daikaType)
        {
            BunruiName = bunruiName;
            SetteiViewType = setteiType;
            // The caller's list is stored by reference, not copied, so later additions or removals
            // made through it show up in this node.
            Children = children;
            DaikaType = daikaType;
        }

        /// <summary>
        /// 通常の要素用のコンストラクタ
        /// </summary>
        /// <param name="bunruiName">要素名</param>
        /// <param name="setteiType">要素に紐づくView種別</param>
        public HasuuBunruiNode(string bunruiName, HasuuSetteiViewType setteiType) : this(bunruiName, setteiType, null, PriceTableType.Default)
        {
        }

        /// <summary>
        /// 通常の要素用のコンストラクタ
        /// </summary>
        /// <param name="bunruiName">要素名</param>
        /// <param name="setteiType">要素に紐づくView種別</param>
        /// <param name="children">子要素一覧</param>
        public HasuuBunruiNode(string bunruiName, HasuuSetteiViewType setteiType, List<HasuuBunruiNode> children) : this(bunruiName, setteiType, children, PriceTableType.Default)
        {
        }

        /// <summary>
        /// 新規要素用のコンストラクタ
        /// </summary>
        /// <param name="setteiType">要素に紐づくView種別</param>
        /// <param name="daikaType">代価種別</param>
        public HasuuBunruiNode(HasuuSetteiViewType setteiType, PriceTableType daikaType) : this(daikaType.GetDisplayName(), setteiType, null, daikaType)
        {
        }
    }
}
