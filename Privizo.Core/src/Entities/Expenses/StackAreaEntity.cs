/*
 * Describes one stack area as a node in a parent-child list: Node and ParentNode link the rows,
 * and the code, name and type describe the area. Each value lives in its own element object,
 * created once per instance, so the getters always return the same objects and only their Value
 * changes. The aggregate tree builder treats areas with ParentNode 0 as top level.
 */
using Privizo.Core.Elements;
using Privizo.Types;

namespace Privizo.Core.Entities.Expenses
{
    /// <summary>
    /// 積上げ面積Entity
    /// 個別に集計する場合は本クラスは使用しないので個々のnodeは加味していない
    /// </summary>
    public sealed class StackAreaEntity
    {
        /// <summary>
        /// node Property
        /// </summary>
        public StackAreaNodeElement Node { get; } = new StackAreaNodeElement();

        /// <summary>
        /// parent_node Property
        /// </summary>
        public StackAreaNodeElement ParentNode { get; } = new StackAreaNodeElement();

        /// <summary>
        /// stack_area_code Property
        /// </summary>
        public StackAreaCodeElement StackAreaCode { get; } = new StackAreaCodeElement();

        /// <summary>
        /// stack_area_name Property
        /// </summary>
        public StackAreaNameElement StackAreaName { get; } = new StackAreaNameElement();

        /// <summary>
        /// stack_area_type Property
        /// </summary>
        public StackAreaTypeElement StackAreaType { get; } = new StackAreaTypeElement(Types.StackAreaType.New);

        /// <summary>
        /// 空Entity
        /// </summary>
        public static readonly StackAreaEntity Empty = new StackAreaEntity();

        /// <summary>
        /// コンストラクタ(空Entity)
        /// </summary>
        public StackAreaEntity()
        {
            // Fills every element with a neutral value: both nodes 0, empty code and name, and
            // type New. A blank entity therefore counts as top level wherever ParentNode 0 marks
            // the root.
            Node.Value = 0;
            ParentNode.Value = 0;
            StackAreaCode.Value = "";
            StackAreaName.Value = "";
            StackAreaType.Value = Types.StackAreaType.New;
        }

        /// <summary>
        /// 通常コンストラクタ
        /// </summary>
        /// <param name="node">node</param>
        /// <param name="parentNode">parent_node</param>
        /// <param name="stackAreaCode">stack_area_code</param>
        /// <param name="stackAreaName">stack_area_name</param>
        /// <param name="stackAreaType">stack_area_type</param>
        public StackAreaEntity(long node, long parentNode, string stackAreaCode, string stackAreaName, StackAreaType stackAreaType)
        {
            // Values are stored as given; nothing checks that parentNode refers to an existing
            // node.
            Node.Value = node;
            ParentNode.Value = parentNode;
            StackAreaCode.Value = stackAreaCode;
            StackAreaName.Value = stackAreaName;
            StackAreaType.Value = stackAreaType;
        }

        /// <summary>
        /// インスタンスを複製する
        /// </summary>
        public void CopyFrom(StackAreaEntity other)
        {
            // Copies only the values into this instance's own elements, so the two entities never
            // share an element object and changing one leaves the other as it was.
            Node.Value = other.Node.Value;
            ParentNode.Value = other.ParentNode.Value;
            StackAreaCode.Value = other.StackAreaCode.Value;
            StackAreaName.Value = other.StackAreaName.Value;
            StackAreaType.Value = other.StackAreaType.Value;
        }

        /// <summary>
        /// 文字列取得
        /// </summary>
        public override string ToString()
            => StackAreaCode.Value + "-" + StackAreaName.Value;
    }
}
