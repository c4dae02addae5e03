/*
 * The dialog that builds a new estimate from PDF or XML estimate documents. It shows the page
 * that the dialog view model's DialogManager names: unit-price classification, files, reading,
 * overview, failed import, building; reading and building start when their page is shown. The
 * view model closes it with the result.
 */
using System;
using System.Windows;
using Privizo.Function.NewCreatePDFExcel.ViewModel;

namespace Privizo.Function.NewCreatePDFExcel.View
{
    public partial class NewCreatePDFExcelDialog : Window
    {
        /// <summary>
        /// Created together with the window; the constructor below wires its callbacks to the
        /// pages.
        /// </summary>
        private readonly NewCreatePDFExcelDialogViewModel viewModel = new NewCreatePDFExcelDialogViewModel();
        /// <summary>
        /// These three pages are built once and reused, so their entries survive moving back and
        /// forth between pages.
        /// </summary>
        private readonly TankakubunSettingViewModel tankakubunSetting;
        private readonly AddFilesViewModel addFiles;
        private readonly DataSettingOverViewModel dataSettingOver;

        public NewCreatePDFExcelDialog()
        {
            InitializeComponent();
            DataContext = viewModel;

            tankakubunSetting = new TankakubunSettingViewModel(true) { DialogViewModel = viewModel };
            // OK stores the classification choices in the dialog model before showing the file
            // page.
            tankakubunSetting.OkClick += (sender, e) =>
            {
                viewModel.NewCreatePDFExcelDialogM.TankakubunSettingViewBasicSetting(tankakubunSetting);
                viewModel.RpDialogManager.Value.ShowAddFiles();
            };
            // Cancelling on the classification page closes the whole dialog with false.
            tankakubunSetting.CancelClick += (sender, e) => viewModel.Close(false);
            addFiles = new AddFilesViewModel(viewModel);
            dataSettingOver = new DataSettingOverViewModel(viewModel);

            viewModel.ShowTankakubunSettingView = () => PageHost.Content = tankakubunSetting;
            viewModel.ShowAddFilesView = () => PageHost.Content = addFiles;
            // Each read gets a new progress page, which reads the files listed on the reused file
            // page.
            viewModel.ShowToXMLProgressBarView = () =>
            {
                var progress = new ProgressBarViewModel(viewModel);
                PageHost.Content = progress;
                progress.ToXMLDataAsync(addFiles);
            };
            viewModel.ShowOverView = () => PageHost.Content = dataSettingOver;
            // A new failed-import page is made each time it is shown.
            viewModel.ShowFailedImportView = () => PageHost.Content = new FailedImportViewModel(viewModel);
            // Building uses the options held by the reused overview page.
            viewModel.ShowToTsumiageProgressBarView = () =>
            {
                var progress = new ProgressBarViewModel(viewModel);
                PageHost.Content = progress;
                progress.ToTsumiageDataAsync(dataSettingOver);
            };
            viewModel.Close = result =>
            {
                DialogResult = result;
                Close();
            };

            // Called in the constructor, so the dialog opens on the classification page.
            viewModel.ShowTankakubunSettingView();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Runs after the window has closed by any path and disposes the dialog view model and
            // the classification page.
            viewModel.Dispose();
            tankakubunSetting.Dispose();
        }
    }
}
