/*
 * Backs the failed-import screen: it wraps each parse result held by the dialog view model in an
 * ErrorParseFile for display, exposes the parser kinds from the shared dialog model, and on OK
 * sends the dialog back to file adding through the shared DialogManager.
 */
using System.Collections.Generic;
using Prism.Mvvm;
using Privizo.SQLite.DBEntities;
using Privizo.Function.NewCreatePDFExcel.Model;
using Reactive.Bindings;

namespace Privizo.Function.NewCreatePDFExcel.ViewModel
{
    /// <summary>
    /// 取り込み失敗一覧画面のViewModel
    /// </summary>
    public class FailedImportViewModel : BindableBase
    {
        public NewCreatePDFExcelDialogViewModel DialogViewModel { get; set; }
        /// <summary>
        /// A new list is built on every read, with one ErrorParseFile for each entry of
        /// DialogViewModel.XMLParses, so XMLParses must be set before the view binds here.
        /// </summary>
        public IEnumerable<ErrorParseFile> ErrorParseFileList
        {
            get
            {
                var list = new List<ErrorParseFile>();
                foreach (var xmlParse in DialogViewModel.XMLParses)
                {
                    list.Add(new ErrorParseFile(xmlParse));
                }

                return list;
            }
        }
        public IEnumerable<PDFParserDBEntity> PDFParseKindsDatas
        {
            get { return DialogViewModel.NewCreatePDFExcelDialogM.PDFParseKindsDatas; }
        }

        public ReactiveCommand RcFailedImportOKButton { get; }

        public FailedImportViewModel(NewCreatePDFExcelDialogViewModel dialogViewModel)
        {
            RcFailedImportOKButton = new ReactiveCommand();

            DialogViewModel = dialogViewModel;

            // Each execution of the command runs FailedImportOKButton.
            RcFailedImportOKButton.Subscribe(FailedImportOKButton);
        }

        public void FailedImportOKButton()
        {
            // Navigation goes through the DialogManager held by the dialog view model, which is
            // the same instance whose view type that view model watches.
            DialogViewModel.RpDialogManager.Value.ShowAddFiles();
            return;
        }
    }
}
