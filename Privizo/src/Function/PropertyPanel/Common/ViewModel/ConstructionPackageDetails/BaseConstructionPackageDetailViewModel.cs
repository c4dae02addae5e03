/*
 * Base view model for construction package detail panels that owns a stack-node view model for the
 * stack hierarchy selection control. The node view model is built in the constructor from the
 * selected base stack node and is released when the view model is disposed.
 */
using Privizo.Core.Entities.PDFSource;
using System.Collections.Generic;

namespace Privizo.Function.PropertyPanel.Common.ViewModel.ConstructionPackageDetails
{
    /// <summary>
    /// 構成部材一式明細用基底ViewModel
    /// </summary>
    internal abstract class BaseConstructionPackageDetailViewModel : BaseCommonViewModel
    {
        #region トレースノード

        /// <summary>
        /// スタック階層選択コントロール用
        /// </summary>
        public Privizo.Pages.Stack.Common.ViewModels.ConstructionPackageDetailStackNodeViewModel StackNodeVM { get; protected set; }

        #endregion

        public BaseConstructionPackageDetailViewModel() : base()
        {
            // The base constructor has already run at this point, so SelectedBaseStackNode is
            // available.
            StackNodeVM = new Pages.Stack.Common.ViewModels.ConstructionPackageDetailStackNodeViewModel(SelectedBaseStackNode, false);
        }

        #region ========== Dispose処理 ==========

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // StackNodeVM has a protected setter and may be replaced or already cleared, hence
                // the null check; nulling it keeps a disposed instance from being used again.
                StackNodeVM?.Dispose();
                StackNodeVM = null;
            }

            // Own resources are released before the base class releases its own.
            base.Dispose(disposing);
        }

        #endregion
    }
}
