/*
 * The file page of the import dialog: the PDF and XML files to read (RcFiles), added through an
 * open-file dialog and removed by selection. Back returns to the unit-price classification, next
 * starts reading the files.
 */
using System.Linq;
using System.Reactive.Linq;
using Microsoft.Win32;
using Prism.Mvvm;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;

namespace Privizo.Function.NewCreatePDFExcel.ViewModel
{
    public class AddFilesViewModel : BindableBase
    {
        public NewCreatePDFExcelDialogViewModel DialogViewModel { get; }

        /// <summary>
        /// Paths in the order they were added; AddFile never adds a path that is already listed.
        /// </summary>
        public ReactiveCollection<string> RcFiles { get; } = new ReactiveCollection<string>();

        public ReactivePropertySlim<string> RpSelectedFile { get; } = new ReactivePropertySlim<string>();

        public ReactiveCommand RcAddFileButton { get; }

        public ReactiveCommand RcRemoveFileButton { get; }

        public ReactiveCommand RcBackButton { get; }

        public ReactiveCommand RcNextButton { get; }

        public AddFilesViewModel(NewCreatePDFExcelDialogViewModel dialogViewModel)
        {
            DialogViewModel = dialogViewModel;
            RcAddFileButton = new ReactiveCommand().WithSubscribe(AddFile);
            // Enabled only while a file is selected, and removes the selected path from the list.
            RcRemoveFileButton = RpSelectedFile.Select(x => x != null).ToReactiveCommand().WithSubscribe(() => RcFiles.Remove(RpSelectedFile.Value));
            RcBackButton = new ReactiveCommand().WithSubscribe(() => DialogViewModel.RpDialogManager.Value.ShowTankakubun());
            // Starts disabled and is re-evaluated on every change to the list, so it is enabled
            // exactly while at least one file is listed.
            RcNextButton = RcFiles.CollectionChangedAsObservable().Select(_ => RcFiles.Any()).ToReactiveCommand(false)
                .WithSubscribe(() => DialogViewModel.RpDialogManager.Value.ShowToXMLProgressBarView());
        }

        private void AddFile()
        {
            var dialog = new OpenFileDialog
            {
                Title = "ファイル追加",
                Multiselect = true,
                Filter = "PDF・XMLファイル (*.pdf;*.xml)|*.pdf;*.xml|すべてのファイル (*.*)|*.*",
            };
            // ShowDialog returns a nullable bool; only true adds files, while cancel or null
            // leaves the list unchanged.
            if (dialog.ShowDialog() == true)
            {
                // Skips paths already in the list, so picking the same file twice keeps a single
                // entry.
                foreach (var file in dialog.FileNames.Where(x => !RcFiles.Contains(x)))
                {
                    RcFiles.Add(file);
                }
            }
        }
    }
}
