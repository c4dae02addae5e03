/*
 * Keeps the screen's view-state model and turns each change of its view kind into a call to one of
 * two view-switching callbacks supplied from outside. The constructor subscribes to the view
 * kind's change notification and Dispose removes that subscription, so the two calls must pair. A
 * retry request is rewritten as the progress view, and that second change then shows the progress
 * view. The licence managers, client factory and download target are only held here for other code
 * to read.
 */
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Function.OldDataDownload.Model;
using Privizo.Pages.Start.ViewModel;
using Privizo.WebClient;
using System;

namespace Privizo.Function.OldDataDownload.ViewModel
{
    public class OldDataDownloadViewModel : BindableBase, IDisposable
    {
        public LicenseManager LicenseManager { get; }
        public WebClientFactory WebClientFactory { get; }
        public TemporaryLicenseManager TemporaryLicenseManager { get; }
        #region DownloadTargetInformation
        public DownloadTargetInformation downloadTargetInformation { get; set; }
        #endregion

        //
        // 管理クラス
        // 
        public ReactiveProperty<OldDataDownloadManager> RpOldDataDownloadManager { get; } = new ReactiveProperty<OldDataDownloadManager>(new OldDataDownloadManager());


        public OldDataDownloadViewModel(LicenseManager licenseManager, TemporaryLicenseManager temporaryLicenseManager, WebClientFactory webClientFactory)
        {
            LicenseManager = licenseManager;
            TemporaryLicenseManager = temporaryLicenseManager;
            WebClientFactory = webClientFactory;

            // Subscribing after the model is built means its starting SELECTION value raises no
            // change, so ShowSelectionView is not called until the view kind changes.
            RpOldDataDownloadManager.Value.RpViewType.PropertyChanged += RpViewType_PropertyChanged;
        }

        private void RpViewType_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (RpOldDataDownloadManager.Value.RpViewType.Value)
            {
                case OldDataDownloadManager.TypeView.SELECTION:
                    ShowSelectionView();
                    break;
                case OldDataDownloadManager.TypeView.PROGRESS_BAR:
                    ShowProgressBarView();
                    break;
                case OldDataDownloadManager.TypeView.RETRY_DOWNLOAD:
                    // Setting the value here re-enters this handler with PROGRESS_BAR, which calls
                    // ShowProgressBarView, so RETRY_DOWNLOAD is immediately replaced.
                    RpOldDataDownloadManager.Value.RpViewType.Value = OldDataDownloadManager.TypeView.PROGRESS_BAR;
                    break;
                default:
                    throw new Exception();
            }
        }

        #region アクション
        /// <summary>
        /// Both callbacks are invoked without a null check, so they must be assigned before the
        /// view kind first changes.
        /// </summary>
        public Action ShowSelectionView { get; set; }
        public Action ShowProgressBarView { get; set; }

        #endregion アクション


        public void Dispose()
        {
            RpOldDataDownloadManager.Value.RpViewType.PropertyChanged -= RpViewType_PropertyChanged;
        }
    }
}
