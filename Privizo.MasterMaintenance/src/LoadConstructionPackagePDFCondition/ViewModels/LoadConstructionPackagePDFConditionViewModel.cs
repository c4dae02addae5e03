/*
 * Supplies construction-package data to a shared base view model that loads PDF condition
 * settings. Each Set override creates a ConstructionPackageModel and passes one of its query
 * methods to a generic base helper, along with selectors naming the entity fields that hold year,
 * month, revision, codes and names. Execute gathers the current selections, the listed file paths,
 * the Excel version and the management user code into a load model, then hands that model's
 * Execute to the base Execute overload. A paste command copies conditions from CopyData into the
 * current selection and then reloads the price tables.
 */
using Prism.Regions;
using Reactive.Bindings;
using Privizo.MasterMaintenance.DataStore.Models;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;
using System;
using System.Linq;

namespace Privizo.MasterMaintenance.Pages.LoadConstructionPackagePDFCondition.ViewModels
{
    /// <summary>
    /// ViewModel - 施工パッケージ（PDF条件設定）を読み込みDBに反映するためのViewModel
    /// </summary>
    class LoadConstructionPackagePDFConditionViewModel :
        Common.ViewModels.Bases.BaseLoadPDFConditionViewModel<ConstructionPackagePDFConditionExcelVersion>
    {
        /// <summary>
        /// 貼り付け Command
        /// </summary>
        public ReactiveCommand RcPasteCommand { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="regionManager">RegionManager</param>
        public LoadConstructionPackagePDFConditionViewModel(IRegionManager regionManager) : base(regionManager)
        {
            // The command is created without an enabling condition, so each execution goes
            // straight to Paste.
            RcPasteCommand = new ReactiveCommand();
            RcPasteCommand.Subscribe(_ => Paste());
        }

        /// <summary>
        /// 年、月、改定Noをセットする
        /// </summary>
        protected override void SetYears()
        {
            var model = new ConstructionPackageModel();
            // The helper receives the query method itself rather than its result, and the three
            // lambdas tell it which properties of ConstructionPackageYearsDBEntity hold year,
            // month and revision.
            this.Years.Value = this.GetYears<ConstructionPackageYearsDBEntity>(
                     model.GetConstructionPackageYears,
                     year => year.ConstructionPackageYear,
                     month => month.ConstructionPackageMonth,
                     rev => rev.ConstructionPackageRevision);
        }

        /// <summary>
        /// 工事発注者分類をセットする
        /// </summary>
        protected override void SetOrdererCategories()
        {
            var model = new ConstructionPackageModel();
            this.OrdererCategories.Value =
                this.GetOrdererCategories<ConstructionPackageOrdererCategoryDBEntity>(
                    model.GetConstructionPackageOrdererCategories,
                    code => code.ConstructionPackageOrdererCategoryCode,
                    name => name.ConstructionPackageOrdererCategoryName);
        }

        /// <summary>
        /// 基準分類をセットする
        /// </summary>
        protected override void SetStandardCategories()
        {
            var model = new ConstructionPackageModel();
            this.StandardCategories.Value =
                this.GetStandardCategories<ConstructionPackageStandardCategoryDBEntity>(
                    model.GetConstructionPackageStandardCategories,
                    code => code.ConstructionPackageStandardCategoryCode,
                    name => name.ConstructionPackageStandardCategoryName);
        }

        /// <summary>
        /// 工事価格テーブルをセットする
        /// </summary>
        protected override void SetPriceTables()
        {
            var model = new ConstructionPackageModel();
            // Two sources are passed here: the package list and the PDF-condition list, each with
            // its own ConstructionPackageCode selector so the helper can match rows by code. The
            // closing string is a label handed to the helper.
            this.PriceTables.Value =
                GetPriceTables<ConstructionPackageDBEntity, ConstructionPackagePDFConditionDBEntity>(
                    model.GetConstructionPackages,
                    model.GetConstructionPackagePDFConditions,
                    code1 => code1.ConstructionPackageCode, name1 => name1.ConstructionPackageName,
                    code2 => code2.ConstructionPackageCode, "施工パッケージ");
        }

        /// <summary>
        /// 実行
        /// </summary>
        protected override void Execute()
        {
            // File paths are projected to strings and copied with ToList, so the model gets its
            // own list rather than the bound collection.
            var model = new LoadConstructionPackagePDFConditionModel(
                year: this.SelectedYears.Value.Year,
                month: this.SelectedYears.Value.Month,
                revision: this.SelectedYears.Value.Revision,
                ordererCategoryCode: this.SelectedOrdererCategory.Value.Key,
                standardCategoryCode: this.SelectedStandardCategory.Value.Key,
                filePaths: this.PDFConditionFilePaths.Value.Select(x => x.Path).ToList(),
                excelVersion: this.ExcelVersion.GetVersion(),
                userCode: DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode
            );
            // The model's Execute is passed as a delegate, so the base overload decides when it
            // runs.
            this.Execute(action: model.Execute);
        }

        /// <summary>
        /// 貼り付け
        /// </summary>
        private void Paste()
        {
            // Only a differing standard category code asks for confirmation. A different year,
            // month, revision or orderer category goes straight to the copy.
            if (this.SelectedStandardCategory.Value.Key != CopyData.StandardCategoryCode)
            {
                var confirmMessageBox = new YesNoMessageBoxView("Privizo", "コピー元と貼り付け先で基準分類コードが異なります。本当に実行しますか？" +
                    "\n\nコピー元       " + CopyData.StandardCategoryDisplayKeyValue +
                    "\n貼り付け先  " + SelectedStandardCategory.Value.DisplayKeyValue);
                confirmMessageBox.ShowDialog();

                // Any dialog result other than Yes cancels the paste.
                if (confirmMessageBox.MessageBoxResult != System.Windows.MessageBoxResult.Yes)
                    return;
            }

            try
            {
                // Source values come from CopyData and destination values from the current
                // selections, using a different constructor of the same model type than Execute
                // uses.
                var model = new LoadConstructionPackagePDFConditionModel(
                    sourceYear: CopyData.Years.Year,
                    sourceMonth: CopyData.Years.Month,
                    sourceRevision: CopyData.Years.Revision,
                    sourceOrdererCategoryCode: CopyData.OrdererCategoryCode,
                    sourceStandardCategoryCode: CopyData.StandardCategoryCode,
                    destYear: SelectedYears.Value.Year,
                    destMonth: SelectedYears.Value.Month,
                    destRevision: SelectedYears.Value.Revision,
                    destOrdererCategoryCode: SelectedOrdererCategory.Value.Key,
                    destStandardCategoryCode: SelectedStandardCategory.Value.Key,
                    userCode: DataManagerModel.GetInstance().ManagemenetUser.ManagementUserCode
                );

                model.Duplicate();

                // The price tables are read again after Duplicate so the list is rebuilt from the
                // database after the copy.
                SetPriceTables();

                var messageBox = new MessageBoxView("Privizo", "正常に終了しました");
                messageBox.ShowDialog();
            }
            catch (Exception ex)
            {
                // An exception from building the model, duplicating or reloading shows only its
                // message and is not rethrown.
                var messageBox = new MessageBoxView("Privizo", ex.Message);
                messageBox.ShowDialog();
            }
        }
    }
}
