/*
 * Wraps a storage-area entity as one row of the popup's hierarchy, reading node, parent node,
 * code, name and type from the entity on every access. Child presence is fixed at construction,
 * while selection can change afterwards. It also resolves the load selected in the current
 * construction for the popup base class.
 */
using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Core.Entities.Expenses;
using Privizo.Core.Entities.Stack;
using Privizo.Function.Popup.Bases.ViewModel;

namespace Privizo.Function.Popup.StackArea.ViewModel
{

    class StackAreaHierarchyItem :
        PopupViewModelBase
    {

        public long Node { get { return Entity.Node.Value; } }

        public long ParentNode { get { return Entity.ParentNode.Value; } }

        public string StackAreaCode { get { return Entity.StackAreaCode.Value; } }

        public string StackAreaName { get { return Entity.StackAreaName.Value; } }

        public Types.StackAreaType StackAreaType { get { return Entity.StackAreaType.Value; } }

        public bool HasChild { get; }

        /// <summary>
        /// Unlike HasChild, this stays writable after construction.
        /// </summary>
        public bool IsSelected { get; set; }

        public StackAreaEntity Entity { get; }


        public StackAreaHierarchyItem(StackAreaEntity stackArea, bool hasChild, bool isSelected = false)
        {
            Entity = stackArea;
            HasChild = hasChild;
            IsSelected = isSelected;
        }


        /// <summary>
        /// 選択されている積荷IDの積荷エンティティを取得する。
        /// </summary>
        public override BaseStackEntity GetTargetStack()
        {
            var stackId = CoreContext.Construction.RpSelectedStackId.Value;
            // With no selected load ID, this returns null without querying StackNodes.
            return stackId is null
                 ? null
                 : CoreContext.Construction.StackNodes.GetStack(stackId);
        }

    }

}
