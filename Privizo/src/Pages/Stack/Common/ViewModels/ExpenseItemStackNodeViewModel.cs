/*
 * Shows an expense item of the estimate as a fixed, non-editable node in the stack tree-grid. It
 * adds no state or behaviour to StackNodeViewModel beyond choosing the expense item icon and
 * marking the node read-only when it is constructed.
 */
using System.Collections.Generic;
using System.Windows;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using System.Reactive.Concurrency;
using Prism.Events;
using Reactive.Bindings;
using Privizo.Model;
using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Types;
using Privizo.Common;
using Privizo.Core.Interfaces.Stack;

namespace Privizo.Pages.Stack.Common.ViewModels
{
    /// <summary>
    /// 費目ノードモデル
    /// </summary>
    public class ExpenseItemStackNodeViewModel : StackNodeViewModel
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ExpenseItemStackNodeViewModel(IStackNode stackNode) :
            base(stackNode)
        {
            // Unlike package nodes, the icon is fixed and does not depend on the stack type.
            this.RpStackIconType.Value = StackIconType.ExpenseItem;
            // Set once here and never cleared in this class, so the grid treats every expense item
            // node as not editable.
            this.RpIsReadOnly.Value = true;
        }
    }
}
