/*
 * The estimate tree as a flat list of nodes in display order; the root node's parent id is
 * RootParentStackId. The lookups find rows, children, ancestors and descendants by id.
 */
using Privizo.Core.Elements;
using Privizo.Core.Interfaces.Stack;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Privizo.Core.Entities.Stack
{
    public class StackNodeCollection : ObservableCollection<StackNodeEntity>
    {
        public static readonly Guid RootParentStackId = Guid.Empty;

        public StackNodeEntity RootNode => this.FirstOrDefault(x => x.ParentStackId.Value == RootParentStackId);

        public StackIdElement RootStackId => RootNode?.Stack.StackId;

        public StackNodeEntity GetStackNode(StackIdElement stackId) => this.FirstOrDefault(x => x.Stack.StackId.Value == stackId?.Value);

        public BaseStackEntity GetStack(StackIdElement stackId) => GetStackNode(stackId)?.Stack as BaseStackEntity;

        public IEnumerable<StackNodeEntity> GetChildStackNodes(StackIdElement stackId) => this.Where(x => x.ParentStackId.Value == stackId?.Value).ToArray();

        public IEnumerable<BaseStackEntity> GetChildStacks(StackIdElement stackId) => GetChildStackNodes(stackId).Select(x => x.Stack).OfType<BaseStackEntity>().ToArray();

        public IEnumerable<BaseStackEntity> GetChildStacks(IBaseStack stack) => GetChildStacks(stack.StackId);

        public StackIdElement GetParentStackId(StackIdElement stackId) => GetStackNode(stackId)?.ParentStackId;

        public BaseStackEntity GetParentStack(StackIdElement stackId)
        {
            var parentId = GetParentStackId(stackId);
            return parentId == null ? null : GetStack(parentId);
        }

        public BaseStackEntity GetParentStack(IBaseStack stack) => GetParentStack(stack.StackId);

        /// <summary>
        /// The rows below the given one, depth first in display order.
        /// </summary>
        public IEnumerable<StackNodeEntity> GetDescendantStackNodes(StackIdElement stackId)
        {
            var result = new List<StackNodeEntity>();
            foreach (var child in GetChildStackNodes(stackId))
            {
                result.Add(child);
                result.AddRange(GetDescendantStackNodes(child.Stack.StackId));
            }
            return result;
        }

        public IEnumerable<BaseStackEntity> GetDescendants(StackIdElement stackId) => GetDescendantStackNodes(stackId).Select(x => x.Stack).OfType<BaseStackEntity>().ToArray();

        public IEnumerable<BaseStackEntity> GetDescendants(IBaseStack stack) => GetDescendants(stack.StackId);

        /// <summary>
        /// The rows above the given one, from its parent up to the root.
        /// </summary>
        public IEnumerable<StackNodeEntity> GetAncestorStackNodes(StackIdElement stackId)
        {
            var result = new List<StackNodeEntity>();
            var node = GetStackNode(stackId);
            while (node != null && node.ParentStackId.Value != RootParentStackId)
            {
                node = GetStackNode(node.ParentStackId);
                if (node == null)
                {
                    break;
                }
                result.Add(node);
            }
            return result;
        }

        public IEnumerable<BaseStackEntity> GetAncestors(StackIdElement stackId) => GetAncestorStackNodes(stackId).Select(x => x.Stack).OfType<BaseStackEntity>().ToArray();

        public IEnumerable<BaseStackEntity> GetAncestors(IBaseStack stack) => GetAncestors(stack.StackId);

        /// <summary>
        /// Puts a node at the first of the given flat indexes, taking it out first when it is in.
        /// </summary>
        public void Move(StackNodeEntity node, int[] index)
        {
            Remove(node);
            Insert(Math.Min(index[0], Count), node);
        }

        /// <summary>
        /// The rows under the same parent, the row itself among them (callers take its index there,
        /// or leave it out themselves).
        /// </summary>
        public IEnumerable<BaseStackEntity> GetSiblings(StackIdElement stackId)
            => GetChildStacks(GetParentStackId(stackId)).ToArray();
    }
}
