/*
 * Loads machine-operation PDF condition settings through a shared base loader screen, supplying it
 * with machine-operation data sources. Each Set override passes the base a MachineOperationModel
 * query plus selectors that pick the year, month, revision, code and name fields, so the base can
 * fill its selection lists. Execute builds a load model from the current selections, the chosen
 * file paths, the Excel version and the management user code held by DataManagerModel, then hands
 * its Execute to the base. Paste copies conditions from the stored CopyData source to the current
 * selection and then reloads the price tables.
 */
using System;
using System.Linq;
using Prism.Regions;
using Reactive.Bindings;
using Privizo.MasterMaintenance.DataStore.Models;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Bases;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;

namespace Privizo.MasterMaintenance.Pages.LoadMachineOperationPDFCondition.ViewModels
{
    class LoadMachineOperationPDFConditionViewModel : BaseLoadPDFConditionViewModel<MachineOperationPDFConditionExcelVersion>
    {
        public ReactiveCommand RcPasteCommand { get; private set; }

        public LoadMachineOperationPDFConditionViewModel(IRegionManager regionManager)
            :
            base(regionManager)
        {
            // Created without a can-execute source, so the command stays enabled and each
            // invocation runs Paste.
            RcPasteCommand = new ReactiveCommand();
            RcPasteCommand.Subscribe(_ => Paste());
        }

        protected override void SetYears()
        {
            Years.Value = GetYears(new MachineOperationModel().GetMachineOperationYears,
                                   year => year.MachineOperationYear,
                                   month => month.MachineOperationMonth,
                                   rev => rev.MachineOperationRevision);
        }

        protected override void SetOrdererCategories()
        {
            OrdererCategories.Value = GetOrdererCategories(new MachineOperationModel().GetMachineOperationOrdererCategories,
                                                           code => code.MachineOperationOrdererCategoryCode,
                                                           name => name.MachineOperationOrdererCategoryName);
        }

        protected override void SetStandardCategories()
        {
            StandardCategories.Value = GetStandardCategories(new MachineOperationModel().GetMachineOperationStandardCategories,
                                                             code => code.MachineOperationStandardCategoryCode,
                                                             name => name.MachineOperationStandardCategoryName);
        }

        protected override void SetPriceTables()
        {
            var model = new MachineOperationModel();
            // Operations and existing PDF conditions both key on MachineOperationCode, which lets
            // the base match each operation to its condition; the literal is the label passed
            // along with the tables.
            PriceTables.Value = GetPriceTables(model.GetMachineOperations,
                                               model.GetMachineOperationPDFConditions,
                                               code1 => code1.MachineOperationCode,
                                               name1 => name1.MachineOperationName,
                                               code2 => code2.MachineOperationCode,
                                               "機械運転");
        }

        protected override void Execute()
        {
            // The Selected values are read without null checks, so a year, orderer category and
            // standard category must be chosen before Execute runs.
            var model = new LoadMachineOperationPDFConditionModel(SelectedYears.Value.Year
                                                                , SelectedYears.Value.Month
                                                                , SelectedYears.Value.Revision
                                                                , SelectedOrdererCategory.Value.Key
                                                                , SelectedStandardCategory.Value.Key
                                                                , PDFConditionFilePaths.Value.Select(x => x.Path).ToList()
                                                                , ExcelVersion.GetVersion()
                                                                , DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode);
            // The base overload receives the model's Execute as a delegate and runs it.
            Execute(model.Execute);
        }

        private void Paste()
        {
            // Only the standard category code is compared; a paste into a different year, revision
            // or orderer category proceeds without any prompt.
            if (SelectedStandardCategory.Value.Key != CopyData.StandardCategoryCode)
            {
                var messageBoxView = new YesNoMessageBoxView("Privizo", "コピー元と貼り付け先で基準分類コードが異なります。本当に実行しますか？" + "\n\n" + "コピー元       " + CopyData.StandardCategoryDisplayKeyValue + "\n" + "貼り付け先" + "  " + SelectedStandardCategory.Value.DisplayKeyValue);
                messageBoxView.ShowDialog();
                // Any result other than Yes, including closing the dialog, cancels the paste
                // before anything is written.
                if (messageBoxView.MessageBoxResult != System.Windows.MessageBoxResult.Yes)
                {
                    return;
                }
            }
            try
            {
                // This constructor takes the source keys from CopyData first, then the destination
                // keys from the current selection, then the user code.
                var model = new LoadMachineOperationPDFConditionModel(CopyData.Years.Year
                                                                    , CopyData.Years.Month
                                                                    , CopyData.Years.Revision
                                                                    , CopyData.OrdererCategoryCode
                                                                    , CopyData.StandardCategoryCode
                                                                    , SelectedYears.Value.Year
                                                                    , SelectedYears.Value.Month
                                                                    , SelectedYears.Value.Revision
                                                                    , SelectedOrdererCategory.Value.Key
                                                                    , SelectedStandardCategory.Value.Key
                                                                    , DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode);
                model.Duplicate();
                // Reloads the price tables so the list reflects the duplicated conditions; it is
                // skipped when Duplicate throws.
                SetPriceTables();
                var messageBoxView = new MessageBoxView("Privizo", "正常に終了しました");
                messageBoxView.ShowDialog();
            }
            catch (Exception e)
            {
                // Any exception from building the model, duplicating or reloading is reported by
                // its message only, and the tables are left as they were.
                var messageBoxView = new MessageBoxView("Privizo", e.Message);
                messageBoxView.ShowDialog();
            }
        }
    }
}
