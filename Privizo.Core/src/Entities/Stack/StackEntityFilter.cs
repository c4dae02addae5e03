/*
 * The search panel's filter: each stack of the tree, in display order, is a hit when the term
 * stands in one of the chosen fields; the hit names the first field (in FilterItems order) that
 * holds it. An empty term matches every stack on the first chosen field. Only stacks with the
 * text fields (IStack) are searched.
 */
using Privizo.Core.Elements;
using Privizo.Core.Interfaces.Stack;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;

namespace Privizo.Core.Entities.Stack
{
    public enum StackEntityFilterItem
    {
        [Display(Name = "コード")]
        DisplayCode,
        [Display(Name = "名称")]
        Name,
        [Display(Name = "規格")]
        StandardName,
        [Display(Name = "摘要")]
        Summary,
        [Display(Name = "備考")]
        Remarks,
        [Display(Name = "メモ")]
        Memo,
    }

    public class StackEntityFilterResult
    {
        public StackEntityFilterResult(IBaseStack stack, StackEntityFilterItem filterItem)
        {
            Stack = stack;
            FilterItem = filterItem;
        }

        public IBaseStack Stack { get; }

        public StackEntityFilterItem FilterItem { get; }
    }

    public class StackEntityFilter
    {
        public List<StackEntityFilterItem> FilterItems { get; set; } = new List<StackEntityFilterItem>();

        public Task<IEnumerable<StackEntityFilterResult>> Execute(StackNodeCollection stackNodes, string searchWord)
        {
            var nodes = stackNodes.ToArray();
            var items = FilterItems.ToArray();
            var word = searchWord ?? string.Empty;
            return Task.Run(() => (IEnumerable<StackEntityFilterResult>)nodes
                .Select(x => x.Stack).OfType<IStack>()
                .SelectMany(stack => items
                    .Where(item => (GetText(stack, item) ?? string.Empty).Contains(word))
                    .Take(1)
                    .Select(item => new StackEntityFilterResult(stack, item)))
                .ToList());
        }

        private static string GetText(IStack stack, StackEntityFilterItem item)
        {
            StringValueBaseElement element;
            switch (item)
            {
                case StackEntityFilterItem.DisplayCode: element = stack.DisplayCode; break;
                case StackEntityFilterItem.Name: element = stack.Name; break;
                case StackEntityFilterItem.StandardName: element = stack.StandardName; break;
                case StackEntityFilterItem.Summary: element = stack.Summary; break;
                case StackEntityFilterItem.Remarks: element = stack.Remarks; break;
                default: element = stack.Memo; break;
            }
            return element?.Value;
        }
    }
}
