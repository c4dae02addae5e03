/*
 * Pairs a stack with the id of its parent so a tree of price-table details can be built and shown.
 * A missing parent becomes the empty-Guid id. ToString gives the name, parent id and own id, or a
 * fixed label and a dash for the root.
 */
using Privizo.Core.Elements;
using Privizo.Core.Interfaces.Stack;
using Privizo.Types;
using System;

namespace Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Nodes
{
    public class PriceTableDetailNodeEntity : IStackNode
    {
        public StackIdElement ParentStackId { get; }
        public IBaseStack Stack { get; }
        public PriceTableDetailNodeEntity(StackIdElement parentStackId, IBaseStack stack)
        {
            this.ParentStackId = parentStackId ?? new StackIdElement(Guid.Empty);
            this.Stack = stack;
        }
        public override string ToString()
        {
            if(this.Stack.StackType.Value == StackType.Root)
                return $"{"ルート"}, {"-" }, {this.Stack.StackId.Value}";

            var stack = this.Stack as IStack;

            return $"{stack?.Name.Value}, {this.ParentStackId.Value}, {this.Stack.StackId.Value}";
        }
    }
}
