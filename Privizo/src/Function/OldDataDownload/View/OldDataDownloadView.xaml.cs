/*
 * Runs the old-data download window. It swaps either a selection view or a progress view into
 * MainGrid, and each child view model is built over the window view model taken from DataContext.
 * The window view model gets delegates that switch views, and the constructor shows the selection
 * view first. A close attempt during a running download is held back and the progress view model
 * is told to cancel. The window disposes and closes once the notifier reports that cancellation
 * has completed.
 */
namespace Privizo.Function.OldDataDownload.View
{
    public partial class OldDataDownloadView : System.Windows.Window, System.IDisposable
    {
        /// <summary>
        /// Read from DataContext on every access; the `as` cast yields null when DataContext is not
        /// an OldDataDownloadViewModel.
        /// </summary>
        Privizo.Function.OldDataDownload.ViewModel.OldDataDownloadViewModel VM => this.DataContext as Privizo.Function.OldDataDownload.ViewModel.OldDataDownloadViewModel ;
        private Privizo.Function.OldDataDownload.ViewModel.OldDataDownloadSelectionViewModel OldDataDownloadSelectionVM { get; }
        private Privizo.Function.OldDataDownload.ViewModel.OldDataDownloadProgressBarViewModel OldDataDownloadProgressBarVM { get; }
        public Privizo.Model.Notifiers.DataDownloadCancelCompletedNotifier DataDownloadCancelCompletedNotifier { get; } = new Privizo.Model.Notifiers.DataDownloadCancelCompletedNotifier();
        private System.Reactive.Disposables.CompositeDisposable Disposable { get; } = new System.Reactive.Disposables.CompositeDisposable();
        private bool isCancelRequested;
        public OldDataDownloadView()
        {
            InitializeComponent();
            // Assigned only when unset, so a delegate already on the view model is kept.
            if (this.VM.ShowSelectionView == null) this.VM.ShowSelectionView = this.ShowSelectionView;
            if (this.VM.ShowProgressBarView == null) this.VM.ShowProgressBarView = this.ShowProgressBarView;
            if (this.OldDataDownloadSelectionVM == null)
            {
                this.OldDataDownloadSelectionVM = new OldDataDownload.ViewModel.OldDataDownloadSelectionViewModel(this.VM);
                // The selection view model closes the window through this delegate, which disposes
                // the window before closing it.
                this.OldDataDownloadSelectionVM.Close = this.WindowClose;
            }
            if (this.OldDataDownloadProgressBarVM == null)
            {
                this.OldDataDownloadProgressBarVM = new OldDataDownload.ViewModel.OldDataDownloadProgressBarViewModel(this.VM);
            }
            // The window owns all three view models, so disposing it disposes them.
            Disposable.Add(this.VM);
            Disposable.Add(this.OldDataDownloadSelectionVM);
            Disposable.Add(this.OldDataDownloadProgressBarVM);
            this.ShowSelectionView();
        }

        public void ShowSelectionView()
        {
            if (this.MainGrid.Children.GetType() != typeof(NewCreatePDFExcel.View.TankakubunSettingView)) 
            {                
                // Clearing first keeps at most one child view in the grid.
                this.MainGrid.Children.Clear();
                var view = new OldDataDownload.View.OldDataDownloadSelectionView();
                view.DataContext = this.OldDataDownloadSelectionVM;
                this.MainGrid.Children.Add(view);
                // Starts acquisition as soon as the selection view is shown.
                this.OldDataDownloadSelectionVM.RcAcquisition.Execute();
            }

        }

        public async void ShowProgressBarView()
        {
            if (this.MainGrid.Children.GetType() != typeof(NewCreatePDFExcel.View.TankakubunSettingView)) 
            {
                this.MainGrid.Children.Clear();
                var view = new OldDataDownload.View.OldDataDownloadProgressBarView();
                view.DataContext = this.OldDataDownloadProgressBarVM;
                this.MainGrid.Children.Add(view);
                // The command runs on a thread-pool thread, and awaiting it keeps the UI thread
                // free during the download.
                await System.Threading.Tasks.Task.Run(() => this.OldDataDownloadProgressBarVM.RcExecuteDownload.Execute());
            }
        }

        void WindowClose()
        {
            this.Dispose();
            this.Close();
        }

        protected virtual void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Only a running download blocks closing; otherwise the window closes normally.
            if (this.OldDataDownloadProgressBarVM.RpIsTaskRunning.Value)
            {
                // Subscribes before cancelling, so a completion notice raised during Cancel is not
                // missed.
                e.Cancel = true;
                if (this.isCancelRequested) return;
                this.isCancelRequested = true;
                this.DataDownloadCancelCompletedNotifier.Received += this.DataDownloadCancelCompletedNotifier_Received;
                this.OldDataDownloadProgressBarVM.Cancel();
            }
        }


        private void DataDownloadCancelCompletedNotifier_Received(object sender, System.EventArgs e)
        {
            // Invoke runs Dispose and Close on the window's own thread, whatever thread raised the
            // notice.
            this.Dispatcher.Invoke(() =>
            {
                this.Dispose();
                // Close raises Window_Closing again, and it goes through only if RpIsTaskRunning
                // is false by then.
                this.Close();
            });

        }

        public void Dispose()
        {
            Disposable.Dispose();
            // Detaching stops the notifier from calling back into a disposed window.
            this.DataDownloadCancelCompletedNotifier.Received -= this.DataDownloadCancelCompletedNotifier_Received;
        }
    }
}
