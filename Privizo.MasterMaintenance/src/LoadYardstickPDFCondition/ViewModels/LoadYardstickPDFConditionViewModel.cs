/*
 * Loads yardstick PDF condition settings from files, and copies existing conditions from one year,
 * revision and category selection to another. Each Set override fills a base-class list by handing
 * a YardstickModel fetch method and key selectors to an inherited helper. Execute builds a
 * LoadYardstickPDFConditionModel from the current selections and chosen file paths, then passes
 * its Execute to the inherited Execute helper. The paste command copies conditions from CopyData
 * to the current selection and then reloads the price tables.
 */
using System;
using System.Linq;
using Prism.Regions;
using Reactive.Bindings;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.DataStore.Models;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Bases;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;

namespace Privizo.MasterMaintenance.Pages.LoadYardstickPDFCondition.ViewModels
{
    internal class LoadYardstickPDFConditionViewModel : BaseLoadPDFConditionViewModel<YardstickPDFConditionExcelVersion>
    {
        public ReactiveCommand RcPasteCommand { get; private set; }

        public LoadYardstickPDFConditionViewModel(IRegionManager regionManager) : base(regionManager)
        {
            this.RcPasteCommand = new ReactiveCommand();
            // The command parameter is ignored, so every execution of the command runs Paste with
            // no arguments.
            this.RcPasteCommand.Subscribe((_)=>this.Paste());
        }

        /// <summary>
        /// Each year entry is built from the year, month and revision fields of the records that
        /// GetYardstickYears returns.
        /// </summary>
        protected override void SetYears() =>
            this.Years.Value = this.GetYears(
                new YardstickModel().GetYardstickYears,
                year => year.YardstickYear,
                month => month.YardstickMonth,
                rev => rev.YardstickRevision);

        protected override void SetOrdererCategories() => 
            this.OrdererCategories.Value = this.GetOrdererCategories(
                new YardstickModel().GetYardstickOrdererCategories,
                code => code.YardstickOrdererCategoryCode,
                name => name.YardstickOrdererCategoryName);

        protected override void SetStandardCategories() => 
            this.StandardCategories.Value = this.GetStandardCategories(
                new YardstickModel().GetYardstickStandardCategories,
                code => code.YardstickStandardCategoryCode,
                name => name.YardstickStandardCategoryName);

        /// <summary>
        /// One model instance supplies both the yardstick list and its PDF conditions, and
        /// GetPriceTables receives YardstickCode selectors for each; the literal label is passed
        /// through unchanged.
        /// </summary>
        protected override void SetPriceTables()
        {
            var model = new YardstickModel();

            this.PriceTables.Value = this.GetPriceTables(
                model.GetYardsticks,
                model.GetYardstickPDFConditions,
                code1 => code1.YardstickCode,
                name1 => name1.YardstickName,
                code2 => code2.YardstickCode,
                "歩掛");
        }

        protected override void Execute()
        {
            // Every current selection and file path is read directly, so all selections must be
            // made before this runs.
            var model = new LoadYardstickPDFConditionModel(
                 this.SelectedYears.Value.Year, 
                 this.SelectedYears.Value.Month, 
                 this.SelectedYears.Value.Revision, 
                 this.SelectedOrdererCategory.Value.Key, 
                 this.SelectedStandardCategory.Value.Key, 
                 this.PDFConditionFilePaths.Value.Select(x=>x.Path).ToList(), 
                 ExcelVersion.GetVersion(),
                 DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode);

            Execute(model.Execute);
        }

        private void Paste()
        {
            // Codes are compared by key only; a mismatch needs explicit confirmation, and any
            // dialog result other than Yes returns before anything is copied.
            if (this.SelectedStandardCategory.Value.Key != this.CopyData.StandardCategoryCode)
            {
                YesNoMessageBoxView messageBox = new YesNoMessageBoxView("Privizo", "コピー元と貼り付け先で基準分類コードが異なります。本当に実行しますか？\n\n" +
                    $"コピー元       {this.CopyData.StandardCategoryDisplayKeyValue}\n" +
                    $"貼り付け先  {this.SelectedStandardCategory.Value.DisplayKeyValue}");

                messageBox.ShowDialog();
                if (messageBox.MessageBoxResult != System.Windows.MessageBoxResult.Yes) return;
            }

            try
            {
                // This constructor overload takes the source keys from CopyData first, then the
                // destination keys from the current selection, then the user code; Duplicate
                // performs the copy.
                new LoadYardstickPDFConditionModel(
                    this.CopyData.Years.Year,
                    this.CopyData.Years.Month,
                    this.CopyData.Years.Revision,
                    this.CopyData.OrdererCategoryCode,
                    this.CopyData.StandardCategoryCode,
                    this.SelectedYears.Value.Year,
                    this.SelectedYears.Value.Month,
                    this.SelectedYears.Value.Revision,
                    this.SelectedOrdererCategory.Value.Key,
                    this.SelectedStandardCategory.Value.Key,
                    DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode).Duplicate();

                // Reloading after the copy lets the price table list show the duplicated
                // conditions; this step is skipped if Duplicate throws.
                this.SetPriceTables();

                MessageBoxView dialog = new MessageBoxView("Privizo", "正常に終了しました");
                dialog.ShowDialog();
            }
            catch (System.Exception ex)
            {
                // The exception's message is shown in a dialog and not rethrown, and the price
                // tables are left unrefreshed.
                MessageBoxView dialog = new MessageBoxView("Privizo", ex.Message);
                dialog.ShowDialog();
            }
        }
    }
}
