/*
 * Abstract base for rows whose unit price can be updated while the program runs; it adds a PDF
 * source, an update date and its own rule for whether the code is read-only.
 */
using Privizo.Core.Elements;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.PDFSource;
using Privizo.Core.Interfaces.Stack;
using Privizo.Model.Notifiers;
using Privizo.Types;
using Reactive.Bindings;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Privizo.Pages.Stack.Common.ViewModels
{
    /// <summary>
    /// システム起動中に単価更新の影響を受けるスタック
    /// </summary>
    public abstract class SystemUnitPriceStackNodeViewModel
        : StackNodeViewModel
    {
        #region Properties

        /// <summary>
        /// Settable from outside, unlike the other properties here.
        /// </summary>
        public IPDFSource PDFSource
        { get; set; }

        public ReactivePropertySlim<DateTime>
            RpUpdateDate
        { get; }
        public override ReadOnlyReactivePropertySlim<bool>
            RpCodeIsReadOnly
        { get; }
        #endregion

        /// <summary>
        /// The PDF source and update date of the row's stack; the code of a system unit price is
        /// the master's and is not edited on the row.
        /// </summary>
        protected SystemUnitPriceStackNodeViewModel(IStackNode stackNode, bool isReport = false)
            : base(stackNode, isReport)
        {
            var stack = (ISystemUnitPriceStack)stackNode.Stack;
            PDFSource = (stack as SystemUnitPriceStackEntity)?.PDFSource;
            RpUpdateDate = new ReactivePropertySlim<DateTime>(stack.UpdateDate.Value);
            RpCodeIsReadOnly = new ReactivePropertySlim<bool>(true).ToReadOnlyReactivePropertySlim();
        }
    }
}
