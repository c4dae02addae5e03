/*
 * Wraps an estimate package header stack in the price-table node and exposes its year, month and
 * revision as element objects captured once at construction. The ConstructionPackage getter casts
 * the wrapped stack, so this node only works for stacks implementing IConstructionPackageStack and
 * throws otherwise. The unit price is always editable here because the read-only flag is an
 * observable that yields false. The icon tells an original package from an ordinary one.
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
using Privizo.Core.Entities.Stack;
using Privizo.Client.Hardware;
using Privizo.Pages.Stack.Common.ViewModels.ExpenseKindAggregates;
using Privizo.Core.Entities.Construction;
using Privizo.WebAPI.Entities;
using Privizo.Core.Interfaces.PDFSource;

namespace Privizo.Pages.Stack.Common.ViewModels
{
    /// <summary>
    /// 積算書ノードモデル
    /// </summary>
    public class ConstructionPackageStackNodeViewModel : PriceTableStackNodeViewModel, IConstructionPackageViewModel
    {

        /// <summary>
        /// 物件年度
        /// </summary>
        public ConstructionPackageYearElement ConstructionPackageYear { get; }

        /// <summary>
        /// 物件月
        /// </summary>
        public ConstructionPackageMonthElement ConstructionPackageMonth { get; }

        /// <summary>
        /// 物件改訂
        /// </summary>
        public ConstructionPackageRevisionElement ConstructionPackageRevision { get; }

        /// <summary>
        /// 見積のヘッダー情報を持つ
        /// </summary>
        public IConstructionPackageStack ConstructionPackage { get { return (IConstructionPackageStack)Stack; } }


        /// <summary>
        /// 単価変更可
        /// </summary>
        public override ReadOnlyReactivePropertySlim<bool> RpUnitPriceIsReadOnly { get; } = new ReadOnlyReactivePropertySlim<bool>(Observable.Return(false));

        /// <summary>
        /// isReport is handed to the base node, which decides whether the report context or the
        /// working context is read.
        /// </summary>
        public ConstructionPackageStackNodeViewModel(IStackNode stackNode, bool isReport = false)
            : base(stackNode, isReport)
        {
            // The elements are built from the stack's values at this moment. They are not bound to
            // the stack, so a later change to the year, month or revision on the stack does not
            // reach them.
            this.ConstructionPackageYear = new ConstructionPackageYearElement(this.ConstructionPackage.ConstructionPackageYear.Value);
            this.ConstructionPackageMonth = new ConstructionPackageMonthElement(this.ConstructionPackage.ConstructionPackageMonth.Value);
            // The icon is the original-package icon only when the stack type is
            // OriginalConstructionPackage; every other package type, special ones included, gets
            // the standard package icon.
            this.ConstructionPackageRevision = new ConstructionPackageRevisionElement(this.ConstructionPackage.ConstructionPackageRevision.Value);

            // アイコンタイプ計算
            this.RpStackIconType.Value = this.ConstructionPackage.StackType.Value == StackType.OriginalConstructionPackage ? StackIconType.OriginalConstructionPackage : StackIconType.ConstructionPackage;
        }
    }
}
