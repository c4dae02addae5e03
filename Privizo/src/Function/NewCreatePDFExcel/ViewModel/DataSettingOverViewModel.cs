/*
 * The overview page of the import dialog: the construction name joined from the read files and
 * the import options, both held by the dialog's model (Model). Back returns to the files, next
 * builds the estimate.
 */
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Function.NewCreatePDFExcel.Model;

namespace Privizo.Function.NewCreatePDFExcel.ViewModel
{
    public class DataSettingOverViewModel : BindableBase
    {
        public NewCreatePDFExcelDialogViewModel DialogViewModel { get; }

        public NewCreatePDFExcelDialogModel Model => DialogViewModel.NewCreatePDFExcelDialogM;

        public ReactiveCommand RcBackButton { get; }

        public ReactiveCommand RcNextButton { get; }

        public DataSettingOverViewModel(NewCreatePDFExcelDialogViewModel dialogViewModel)
        {
            DialogViewModel = dialogViewModel;
            RcBackButton = new ReactiveCommand().WithSubscribe(() => DialogViewModel.RpDialogManager.Value.ShowAddFiles());
            RcNextButton = new ReactiveCommand().WithSubscribe(() => DialogViewModel.RpDialogManager.Value.ShowToTsumiageProgressBarView());
        }
    }
}
