/*
 * Routes screen changes for the dialog: it listens to the view type held by one DialogManager and,
 * whenever that changes, calls the matching Show action the view has assigned. It also holds the
 * shared model and the parse results that the failed-import screen reads, and Dispose detaches the
 * listener.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.SQLite.DBEntities;
using Privizo.Function.NewCreatePDFExcel.Model;

namespace Privizo.Function.NewCreatePDFExcel.ViewModel
{
    /// <summary>
    /// 画面遷移管理用
    /// </summary>
    public class NewCreatePDFExcelDialogViewModel : BindableBase, IDisposable
    {
        /// <summary>
        /// One DialogManager is created here and shared; child view models reach it through this
        /// property to request screen changes.
        /// </summary>
        public ReactiveProperty<DialogManager> RpDialogManager { get; } = new ReactiveProperty<DialogManager>(new DialogManager());
        public NewCreatePDFExcelDialogModel NewCreatePDFExcelDialogM { get; } = new NewCreatePDFExcelDialogModel();

        public NewCreatePDFExcelDialogViewModel()
        {
            // From here on a view type change invokes a Show action, so the view must assign those
            // actions before any change or a null delegate call throws.
            RpDialogManager.Value.RpViewType.PropertyChanged += RpViewType_PropertyChanged;
        }

        private void RpViewType_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The switch reads the current value rather than the event args, so each
            // PropertyChanged from RpViewType calls the Show action for whatever type is current;
            // setting DIALOG_FAILEDIMPORT, for example, calls ShowFailedImportView.
            switch (RpDialogManager.Value.RpViewType.Value)
            {
                case DialogManager.TypeView.DIALOG_TANKAKUBUN:
                    ShowTankakubunSettingView();
                    break;
                case DialogManager.TypeView.DIALOG_ADDFILES:
                    ShowAddFilesView();
                    break;
                case DialogManager.TypeView.DIALOG_TOXMLPROGRESSBAR:
                    ShowToXMLProgressBarView();
                    break;
                case DialogManager.TypeView.DIALOG_OVERVIEW:
                    ShowOverView();
                    break;
                case DialogManager.TypeView.DIALOG_FAILEDIMPORT:
                    ShowFailedImportView();
                    break;
                case DialogManager.TypeView.DIALOG_TOTSUMIAGEPROGRESSBAR:
                    ShowToTsumiageProgressBarView();
                    break;
                // A view type with no case here throws, so each new TypeView member needs a
                // matching case and Show action.
                default:
                    throw new Exception();
            }
        }

        public void Dispose()
        {
            // Removes the handler from the same RpViewType it was attached to, so later view type
            // changes no longer reach this view model.
            RpDialogManager.Value.RpViewType.PropertyChanged -= RpViewType_PropertyChanged;
        }

        public Action<bool> Close { get; set; }
        public Action ShowTankakubunSettingView { get; set; }
        public Action ShowAddFilesView { get; set; }
        public Action ShowToXMLProgressBarView { get; set; }
        public Action ShowOverView { get; set; }
        public Action ShowFailedImportView { get; set; }
        public Action ShowToTsumiageProgressBarView { get; set; }
        /// <summary>
        /// FailedImportViewModel enumerates this on every read of ErrorParseFileList, so it must
        /// not be null by then.
        /// </summary>
        public IEnumerable<XMLExcelParse> XMLParses { get; set; }
    }
}
