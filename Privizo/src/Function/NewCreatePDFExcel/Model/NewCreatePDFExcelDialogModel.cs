/*
 * Holds the state and steps of an estimate import dialog. It takes parser settings and joined
 * construction names from the dialog's view models, turns source paths into parse targets and
 * parse objects, and passes the merged parse result to converters that fill a ConstructionManager.
 * The seven option flags are read together into a PDFImportingOption, which some converters and
 * the site-closing check use. TankakubunSettingViewBasicSetting must run before ToParseData,
 * because ToParseData reads the parser list it stores. Each flag has a handler that copies it into
 * application settings, and Dispose detaches those handlers.
 */
#pragma warning disable 1591

namespace Privizo.Function.NewCreatePDFExcel.Model
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive.Disposables;
    using System.Threading;

    using Reactive.Bindings;

    using Privizo.Core.Entities.PDFSource;
    using Privizo.Core.Managers;
    using Privizo.Function.NewCreatePDFExcel.ViewModel;
    using Privizo.Pages.Start.ViewModel;
    using Privizo.Properties;
    using Privizo.SQLite.DBEntities;

    public class NewCreatePDFExcelDialogModel
    {
        /// <summary>
        /// Makes the manager that the import fills, and starts each option flag at its saved
        /// value, saving it again whenever it changes.
        /// </summary>
        public NewCreatePDFExcelDialogModel()
        {
            this.ConstructionManagerData = new ConstructionManager();

            this.RpIsExpenseKindConditionMatching.Value = Settings.Default.IsExpenseKindConditionMatching;
            this.RpIsPriceTableSearch.Value = Settings.Default.IsPriceTableSearch;
            this.RpIsPriceTableConditionMatching.Value = Settings.Default.IsPriceTableConditionMatching;
            this.RpIsExpenseKindAggregateAndCorrection.Value = Settings.Default.IsExpenseKindAggregateAndCorrection;
            this.RpIsSameConditionSetConditionLink.Value = Settings.Default.IsSameConditionSetConditionLink;
            this.RpIsSiteClosingCorrectionStateMatching.Value = Settings.Default.IsSiteClosingCorrectionStateMatching;
            this.RpIsUnitEmptyToMemo.Value = Settings.Default.IsUnitEmptyToMemo;

            this.RpIsExpenseKindConditionMatching.PropertyChanged += this.RpIsExpenseKindConditionMatchingPropertyChanged;
            this.RpIsPriceTableSearch.PropertyChanged += this.RpIsPriceTableSearchPropertyChanged;
            this.RpIsPriceTableConditionMatching.PropertyChanged += this.RpIsPriceTableConditionMatchingPropertyChanged;
            this.RpIsExpenseKindAggregateAndCorrection.PropertyChanged += this.RpIsExpenseKindAggregateAndCorrectionPropertyChanged;
            this.RpIsSameConditionSetConditionLink.PropertyChanged += this.RpIsSameConditionSetConditionLinkPropertyChanged;
            this.RpIsSiteClosingCorrectionStateMatching.PropertyChanged += this.RpIsSiteClosingCorrectionStateMatchingPropertyChanged;
            this.RpIsUnitEmptyToMemo.PropertyChanged += this.RpIsUnitEmptyToMemoPropertyChanged;
        }

        /// <summary>
        /// Stores the view model and its parser list; ToParseData reads that list, so this call has
        /// to come first.
        /// </summary>
        public void TankakubunSettingViewBasicSetting(TankakubunSettingViewModel tankakubunSettingViewModel)
        {
            this.TankakubunSettingVM = tankakubunSettingViewModel;
            this.PDFParseKindsDatas = tankakubunSettingViewModel.PDFParseKindsDatas;
        }

        public void AddFilesViewBasicSetting(AddFilesViewModel addFilesViewModel)
        {
            // Joins the construction names of usable parses with " , ", in the order the dialog
            // lists them. A parse is used only if its import result is 成功, it has parse data and
            // its ParsePoint is above zero.
            var tmpKouzimei = "";
            foreach (var xmlExcelParse in
                addFilesViewModel.DialogViewModel.XMLParses.Where(
                    n => n.PDFExcelImportPath.Result == 0 && n.ParseData != null && n.ParseData.ParsePoint > 0))
            {
                // While the joined text is still empty, the next name is taken as it is, even when
                // empty, so an empty name never leaves a leading separator. Example: names "",
                // "A", "", "B" give "A" after the second item and "A , B" at the end.
                if (string.IsNullOrEmpty(tmpKouzimei))
                {
                    tmpKouzimei += xmlExcelParse.ParseData.OverViewData.ConstructionName.Value;
                }
                else if (!string.IsNullOrEmpty(xmlExcelParse.ParseData.OverViewData.ConstructionName.Value))
                {
                    tmpKouzimei = tmpKouzimei + " , " + xmlExcelParse.ParseData.OverViewData.ConstructionName.Value;
                }
            }

            // With no usable parse the result is the empty string.
            this.InnerKouzimei.Value = tmpKouzimei;
        }

        /// <summary>
        /// Wraps each source path in an OriginalToParseTargetFile and advances the progress value
        /// by one before each file. On cancellation it returns null rather than the files made so
        /// far, so callers must check for null.
        /// </summary>
        public IEnumerable<OriginalToParseTargetFile> ToXMLFile(
            IEnumerable<string> originalPDFFiles,
            CancellationToken cancellationToken,
            ProgressViewModel progressViewModel)
        {
            var tmpXMLFiles = new List<OriginalToParseTargetFile>();

            foreach (var originalPDFFile in originalPDFFiles)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return null;
                }

                progressViewModel.RpValue.Value++;
                tmpXMLFiles.Add(new OriginalToParseTargetFile(originalPDFFile));
            }

            return tmpXMLFiles;
        }

        /// <summary>
        /// Builds one XMLExcelParse per import path and gives each one every parser type from
        /// PDFParseKindsDatas, in stored order. Cancellation returns null in place of a partial
        /// list. If PDFParseKindsDatas is still null, Select throws ArgumentNullException.
        /// </summary>
        public IEnumerable<XMLExcelParse> ToParseData(
            IEnumerable<PDFExcelImportPath> pdfExcelImportPaths,
            CancellationToken cancellationToken,
            ProgressViewModel progressViewModel)
        {
            var tmpParseDatas = new List<XMLExcelParse>();

            foreach (var pdfExcelImportPath in pdfExcelImportPaths)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return null;
                }

                progressViewModel.RpValue.Value++;
                tmpParseDatas.Add(new XMLExcelParse(pdfExcelImportPath, this.PDFParseKindsDatas.Select(x => x.PDFParserType).ToArray()));
            }

            return tmpParseDatas;
        }

        public void KeihikubunConstruct(
            MergedXMLPurseData xmlParse,
            ConstructionManager constructionManager,
            ReactiveProperty<ProgressViewModel> rpProgressViewModel,
            CancellationToken token)
        {
            // The converter is created and then discarded, so this step's effect is only what its
            // constructor does to constructionManager and the progress property. It receives a
            // fresh option snapshot taken from the current flags.
            new XMLKeihiToKeihikubun(xmlParse, constructionManager, this.GetPDFImportingOption(), rpProgressViewModel, token);
        }

        public void TourokutankaConstruct(
            MergedXMLPurseData xmlParse,
            ConstructionManager constructionManager,
            ReactiveProperty<ProgressViewModel> rpProgressViewModel,
            ReactiveProperty<string> rpDetailMessage,
            CancellationToken token)
        {
            // Unlike the expense and price-table steps, this step takes no import options.
            new XMLTourokuToRegistrationBasicUnitPrice(xmlParse, constructionManager, rpProgressViewModel, rpDetailMessage, token);
        }

        public void UchiwakeNodeConstruct(
            MergedXMLPurseData xmlParse,
            ConstructionManager constructionManager,
            ReactiveProperty<ProgressViewModel> rpProgressViewModel,
            ReactiveProperty<string> rpDetailMessage,
            CancellationToken token)
        {
            new XMLUchiwakeToNode(xmlParse, constructionManager, rpProgressViewModel, rpDetailMessage, token);
        }

        public void DaikahyouNodeConstruct(
            MergedXMLPurseData xmlParse,
            ConstructionManager constructionManager,
            ReactiveProperty<ProgressViewModel> rpProgressViewModel,
            ReactiveProperty<string> rpDetailMessage,
            CancellationToken token)
        {
            // This step also gets a fresh option snapshot, so it sees any flag changed since an
            // earlier step.
            new XMLDaikahyouToNode(xmlParse, constructionManager, this.GetPDFImportingOption(), rpProgressViewModel, rpDetailMessage, token);
        }

        /// <summary>
        /// Marks site-closing correction on the stack only when all three conditions hold: some
        /// expense item has the two-days-a-week correction, the construction already has
        /// site-closing correction data, and the matching option is on. If any one fails, the
        /// construction is left unchanged.
        /// </summary>
        public void SiteClosingCorrectionStatenConstruct(MergedXMLPurseData xmlParse, ConstructionManager constructionManager)
        {
            if (!xmlParse.ExpenseValueDatas.Any(x => x.IsTwoDaysAWeekCorrection.Value))
            {
                return;
            }

            if (!constructionManager.Construction.SiteClosingCorrectionState.HasSiteClosingCorrectionData.Value)
            {
                return;
            }

            if (!this.GetPDFImportingOption().IsSiteClosingCorrectionStateMatching)
            {
                return;
            }

            constructionManager.StackManager.SetSiteClosingCorrection();
        }

        /// <summary>
        /// Builds a new object from the flags' current values on every call, so later flag changes
        /// do not alter an option already handed out. The arguments are positional and must stay in
        /// the constructor's order.
        /// </summary>
        public PDFImportingOption GetPDFImportingOption()
        {
            return new PDFImportingOption(
                this.RpIsExpenseKindConditionMatching.Value, 
                this.RpIsPriceTableSearch.Value, 
                this.RpIsPriceTableConditionMatching.Value, 
                this.RpIsExpenseKindAggregateAndCorrection.Value, 
                this.RpIsSameConditionSetConditionLink.Value, 
                this.RpIsSiteClosingCorrectionStateMatching.Value, 
                this.RpIsUnitEmptyToMemo.Value);
        }

        /// <summary>
        /// Copies the flag into the user setting of the same name and saves it at once, so the
        /// choice persists across runs. The six handlers below do the same for their own flags.
        /// </summary>
        private void RpIsExpenseKindConditionMatchingPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            Settings.Default.IsExpenseKindConditionMatching = this.RpIsExpenseKindConditionMatching.Value;
            Settings.Default.Save();
        }

        private void RpIsPriceTableSearchPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            Settings.Default.IsPriceTableSearch = this.RpIsPriceTableSearch.Value;
            Settings.Default.Save();
        }

        private void RpIsPriceTableConditionMatchingPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            Settings.Default.IsPriceTableConditionMatching = this.RpIsPriceTableConditionMatching.Value;
            Settings.Default.Save();
        }

        private void RpIsExpenseKindAggregateAndCorrectionPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            Settings.Default.IsExpenseKindAggregateAndCorrection = this.RpIsExpenseKindAggregateAndCorrection.Value;
            Settings.Default.Save();
        }

        private void RpIsSameConditionSetConditionLinkPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            Settings.Default.IsSameConditionSetConditionLink = this.RpIsSameConditionSetConditionLink.Value;
            Settings.Default.Save();
        }

        private void RpIsSiteClosingCorrectionStateMatchingPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            Settings.Default.IsSiteClosingCorrectionStateMatching = this.RpIsSiteClosingCorrectionStateMatching.Value;
            Settings.Default.Save();
        }

        private void RpIsUnitEmptyToMemoPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            Settings.Default.IsUnitEmptyToMemo = this.RpIsUnitEmptyToMemo.Value;
            Settings.Default.Save();
        }

        public IEnumerable<PDFParserDBEntity> PDFParseKindsDatas { get; private set; }

        public ConstructionManager ConstructionManagerData { get; private set; }

        /// <summary>
        /// Holds the joined construction names set by AddFilesViewBasicSetting; it is null until
        /// that call.
        /// </summary>
        public ReactiveProperty<string> InnerKouzimei { get; } = new ReactiveProperty<string>();

        /// <summary>
        /// Each flag starts false. GetPDFImportingOption reads all seven at the moment it is
        /// called.
        /// </summary>
        public ReactivePropertySlim<bool> RpIsExpenseKindConditionMatching { get; } = new ReactivePropertySlim<bool>();

        public ReactivePropertySlim<bool> RpIsPriceTableSearch { get; } = new ReactivePropertySlim<bool>();

        public ReactivePropertySlim<bool> RpIsPriceTableConditionMatching { get; } = new ReactivePropertySlim<bool>();

        public ReactivePropertySlim<bool> RpIsExpenseKindAggregateAndCorrection { get; } = new ReactivePropertySlim<bool>();

        public ReactivePropertySlim<bool> RpIsSameConditionSetConditionLink { get; } = new ReactivePropertySlim<bool>();

        public ReactivePropertySlim<bool> RpIsSiteClosingCorrectionStateMatching { get; } = new ReactivePropertySlim<bool>();

        public ReactivePropertySlim<bool> RpIsUnitEmptyToMemo { get; } = new ReactivePropertySlim<bool>();

        public TankakubunSettingViewModel TankakubunSettingVM { get; private set; }

        /// <summary>
        /// Collects disposables owned by this model; Dispose releases them after detaching the
        /// handlers.
        /// </summary>
        private CompositeDisposable Disposable { get; } = new CompositeDisposable();

        /// <summary>
        /// Removes each settings handler from its flag before disposing the collection, so later
        /// flag changes no longer write settings. Removing a handler that was never added has no
        /// effect.
        /// </summary>
        public void Dispose()
        {
            this.RpIsExpenseKindConditionMatching.PropertyChanged -= this.RpIsExpenseKindConditionMatchingPropertyChanged;
            this.RpIsPriceTableSearch.PropertyChanged -= this.RpIsPriceTableSearchPropertyChanged;
            this.RpIsPriceTableConditionMatching.PropertyChanged -= this.RpIsPriceTableConditionMatchingPropertyChanged;
            this.RpIsExpenseKindAggregateAndCorrection.PropertyChanged -= this.RpIsExpenseKindAggregateAndCorrectionPropertyChanged;
            this.RpIsSameConditionSetConditionLink.PropertyChanged -= this.RpIsSameConditionSetConditionLinkPropertyChanged;
            this.RpIsSiteClosingCorrectionStateMatching.PropertyChanged -=
                this.RpIsSiteClosingCorrectionStateMatchingPropertyChanged;
            this.RpIsUnitEmptyToMemo.PropertyChanged -= this.RpIsUnitEmptyToMemoPropertyChanged;
            this.Disposable.Dispose();
        }

        /// <summary>
        /// Runs Dispose when the object is finalized.
        /// </summary>
        ~NewCreatePDFExcelDialogModel()
        {
            this.Dispose();
        }
    }
}
