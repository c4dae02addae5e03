/*
 * Ties the home view model to region navigation, and the instance is kept alive and reused.
 * Arriving refreshes the flags, rebuilds the home rows, selects the row for the current stack id
 * and attaches the handlers. It also builds a new unused-price observer. Leaving detaches the
 * handlers through OnLeavingView, and Dispose runs the same detaching before releasing the
 * observers.
 */
using System;
using System.Linq;
using Prism.Mvvm;
using Privizo.Core;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Reactive.Bindings.ObjectExtensions;
using Prism.Interactivity.InteractionRequest;
using Privizo.Types;
using System.Reactive.Disposables;
using Privizo.Function.Common.ViewModel;
using Privizo.Common;
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.Core.UndoRedo;
using Prism.Regions;
using Privizo.Model.Notifiers;
using Privizo.Model.Notifiers.Singletons;

namespace Privizo.Pages.Home.ViewModel {
	[RegionMemberLifetime(KeepAlive = true)]
    partial class HomeViewModel : BindableBase, INavigationAware, IDisposable {
        #region INavigationAware メンバー

        /// <summary>
        /// Always true, so the region reuses this single instance for every navigation to the view.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext) {
            return true;
        }


        public void OnNavigatedFrom(NavigationContext navigationContext) {
			this.OnLeavingView();
		}


        public void OnNavigatedTo(NavigationContext navigationContext) {
            this.RpIsVisibleSiteClosingCorrectionButton.Value = this.Construction.SiteClosingCorrectionState.HasSiteClosingCorrectionData.Value;
            this.RpIsNeedToUpdateUnitPriceKind.Value = this.Construction.IsNeedToUpdateUnitPriceKind.Value;
            this.RpIsTargetSiteClosingCorrection.Value = this.Construction.SiteClosingCorrectionState.IsTarget.Value;

            // Rows are refreshed before SelectRow, which looks ids up in RpRootStackNode. The
            // selection handler is attached after SelectRow, so the initial selection does not
            // write ids back into the construction.
            DocumentManager.RowHolder.Refresh(TargetViewType.Home);
            this.SelectRow();
            this.Construction.UnitPriceChanged += this.Construction_UnitPriceChanged;
            this.RpSelectedStackNode.PropertyChanged += RpSelectedStackNode_PropertyChanged;
            DocumentManager.RowHolder.StackEvent += RowHolder_StackEvent;

            this.Construction.SiteClosingCorrectionState.IsTarget.PropertyChanged += this.IsTargetSiteClosingCorrection_PropertyChanged;
            this.Construction.RpSelectedStackId.PropertyChanged += RpSelectedStackId_PropertyChanged;

            UndoRedoNotifierSingleton.Instance.RemoveReferenceRaised += UndoRedo_RemoveReferenceRaised;
            UndoRedoNotifierSingleton.Instance.RefreshRaised += UndoRedo_RefreshRaised;
             this.Disposable.Remove(this.RpExistUnusedRegistrationBasicUnitPriceObserver);
             this.RpExistUnusedRegistrationBasicUnitPriceObserver = this.Construction.RegistrationBasicUnitPrices.ObserveEveryValueChanged(_ => this.Construction.RegistrationBasicUnitPrices.Select(x => x.Item2).Any(x => !x.Any())).ToReactiveProperty().AddTo(Disposable);
             this.RpExistUnusedRegistrationBasicUnitPriceObserver.PropertyChanged += RpExistUnusedRegistrationBasicUnitPriceObserver_PropertyChanged;
             this.RpExistUnusedRegistrationBasicUnitPrice.Value = this.RpExistUnusedRegistrationBasicUnitPriceObserver.Value;
            this.RpIsExistUnusedRegistrationBasicUnitPriceEnabled.Value = this.Construction.ExistsUnitPriceKindDB.Value;
            // Raised last, once the row has been selected, so the view can scroll to it.
            this.ScrollToSelectedStackNodeRequest.Raise(null);
        }

        #endregion
             
        public void Dispose() {
            Dispose(true);
        }
        /// <summary>
        /// Only the disposing path does any work, and it detaches the handlers before disposing the
        /// objects they were attached to.
        /// </summary>
        private void Dispose(bool disposing) {
            if (disposing) {
				this.OnLeavingView();
                this.RpExistUnusedRegistrationBasicUnitPrice.Dispose();
                this.Disposable.Dispose();
                this.ScrollToSelectedStackNodeRequest = new InteractionRequest<Confirmation>();
            }
        }
    }
}
