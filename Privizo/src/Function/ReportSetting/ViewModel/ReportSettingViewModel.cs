/*
 * Backs the report-settings dialog. The constructor copies two groups of settings into bindable
 * reactive properties: the shared report settings, and then either the construction-structure
 * options or the basic unit-price summary options, depending on the mode passed in. It also
 * decides which settings panel is visible. The view edits only these copies. Save compares each
 * copy with the live settings object reached through App.ReportManager, writes each differing
 * value to both Properties.Settings.Default and that object, and persists the settings file once
 * if anything differed. It then calls CloseAction(true), while Close calls CloseAction(false) and
 * writes nothing.
 */
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Core.Entities.Report.Setting;
using Privizo.Types;
using System;
using System.Windows;

namespace Privizo.Function.ReportSetting.ViewModel
{
    /// <summary>
    /// 報告書の出力設定のViewModel
    /// </summary>
    public class ReportSettingViewModel : BindableBase
    {
        /// <summary>
        /// Viewの状態
        /// </summary>
        private ReportSettingViewType ReportSettingViewState { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="type">Viewの状態</param>
        public ReportSettingViewModel(ReportSettingViewType type)
        {
            // Both commands are created without a can-execute source, so the buttons are always
            // enabled. Both handlers end by calling CloseAction, which stays a do-nothing lambda
            // until something assigns it, so calling it early cannot throw.
            this.RcClose.Subscribe(Close);
            this.RcSave.Subscribe(Save);

            // The setter is private and nothing else in the class assigns it, so the mode stored
            // here is fixed for the instance. It decides which group the constructor loads, which
            // group Save writes, and what FirstPageNumVisibility returns.
            ReportSettingViewState = type;

            // 共通
            RpIsPrintCompanyName.Value = CommonReportSetting.IsPrintCompanyName;
			// Shared fields are copied by value, not bound, so dialog edits touch only these
			// copies until Save runs. Every shared field is loaded in both modes, so the
			// initializer defaults on their declarations never survive construction.
			RpCompanyName.Value = CommonReportSetting.CompanyName;
			RpIsPrintSectionName.Value = CommonReportSetting.IsPrintSectionName;
			RpSectionName.Value = CommonReportSetting.SectionName;
			RpIsPrintContactName.Value = CommonReportSetting.IsPrintContactName;
			RpContactName.Value = CommonReportSetting.ContactName;
			RpIsPrintStaffsName.Value = CommonReportSetting.IsPrintStaffsName;
			RpStaffsName.Value = CommonReportSetting.StaffsName;
			RpIsPrintPage.Value = CommonReportSetting.IsPrintPage;
			// The start page number is loaded in every mode, even when FirstPageNumVisibility
			// hides its field. Save still compares it, but an unedited hidden field still equals
			// the loaded value, so no write happens.
			RpFirstPageNum.Value = CommonReportSetting.FirstPageNum;
			RpIsPrintDate.Value = CommonReportSetting.IsPrintDate;

            // 状態別(施工体系)
            switch (ReportSettingViewState)
            {
                // In construction mode only the eighteen construction flags and the expense type
                // are loaded. The five summary properties keep their declaration defaults (title
                // printing false, unit price suppressed true), and Save never writes them in this
                // mode.
                case ReportSettingViewType.Construction:

                    RpIsNotOutputSpecialOrOriginal.Value = ConstructionReportSetting.IsNotOutputSpecialOrOriginal;
					RpIsNotOutputYardstick.Value = ConstructionReportSetting.IsNotOutputYardstick;
					RpIsNotOutputMachineOperation.Value = ConstructionReportSetting.IsNotOutputMachineOperation;
					RpIsNotOutputConstructionPackage.Value = ConstructionReportSetting.IsNotOutputConstructionPackage;
					RpIsOutputUniqueMark.Value = ConstructionReportSetting.IsOutputUniqueMark;
					RpIsOutputPDFSourcePriceTableCondition.Value = ConstructionReportSetting.IsOutputPDFSourcePriceTableCondition;
					RpIsOutputPriceTableCondition.Value = ConstructionReportSetting.IsOutputPriceTableCondition;
					RpIsNotOutputPriceZeroStack.Value = ConstructionReportSetting.IsNotOutputPriceZeroStack;
					RpIsNotOutputAdjustmentPriceStackEntity.Value = ConstructionReportSetting.IsNotOutputAdjustmentPriceStackEntity;
					RpIsNotOutputFreeLoanMachineStackEntity.Value = ConstructionReportSetting.IsNotOutputFreeLoanMachineStackEntity;
					RpIsNotOutputSuppliedGoodsStackEntity.Value = ConstructionReportSetting.IsNotOutputSuppliedGoodsStackEntity;
					RpIsNotOutputParentAllChildrenNotOutput.Value = ConstructionReportSetting.IsNotOutputParentAllChildrenNotOutput;
					RpIsNotProcessNotOutputSpecialChildren.Value = ConstructionReportSetting.IsNotProcessNotOutputSpecialChildren;
					RpIsNotOutputTotalLine.Value = ConstructionReportSetting.IsNotOutputTotalLine;
					RpIsNotOutputSurveyQuantityLine.Value = ConstructionReportSetting.IsNotOutputSurveyQuantityLine;
					RpIsSundryExpensesRatePercentView.Value = ConstructionReportSetting.IsSundryExpensesRatePercentView;
					RpIsNotOutputPriceZeroExpenseStack.Value = ConstructionReportSetting.IsNotOutputPriceZeroExpenseStack;
					RpIsNotOutputExpenseLowerLevelOfOverhead.Value = ConstructionReportSetting.IsNotOutputExpenseLowerLevelOfOverhead;
                    // The enum is copied as-is; its TotalOverhead declaration default is only seen
                    // when this branch is not taken.
                    RpExpenseOutputType.Value = ConstructionReportSetting.ExpenseOutputType;

                    // Both visibility properties are get-only, so this constructor is the only
                    // place they can be set, and the panel shown never changes afterward.
                    // Collapsed removes the other panel from layout entirely rather than leaving
                    // an empty gap.
                    ReportConstructionVisibility = Visibility.Visible;
                    ReportBasicUnitPriceAggregateVisibility = Visibility.Collapsed;
                    break;
                // Summary mode mirrors the construction branch: only these five values are loaded.
                // The eighteen construction flags and the expense type keep their declaration
                // defaults, which Save ignores in this mode.
                case ReportSettingViewType.BasicUnitPriceAggregate:
                    RpIsBasicUnitPriceAggregateReportPrintTiTle.Value = BasicUnitPriceAggregateSetting.IsBasicUnitPriceAggregateReportPrintTiTle;
					RpBasicUnitPriceAggregateReportTiTle.Value = BasicUnitPriceAggregateSetting.BasicUnitPriceAggregateReportTitle;
					RpIsPrintConstructionName.Value = BasicUnitPriceAggregateSetting.IsPrintConstructionName;
					RpIsNotPrintUnitPrice.Value = BasicUnitPriceAggregateSetting.IsNotPrintUnitPrice;
					RpIsPrintClassificationSummary.Value = BasicUnitPriceAggregateSetting.IsPrintClassificationSummary;

                    ReportConstructionVisibility = Visibility.Collapsed;
                    ReportBasicUnitPriceAggregateVisibility = Visibility.Visible;
                    break;
                // Any other value, including an integer cast to ReportSettingViewType outside its
                // defined members, stops construction here. No instance can therefore hold an
                // unsupported mode.
                default:
                    throw new NotSupportedException();
            }
        }

		/// <summary>
		/// 会社名
		/// </summary>
		public ReactivePropertySlim<bool> RpIsPrintCompanyName { get; set; }
			= new ReactivePropertySlim<bool>(false);
		/// <summary>
		/// 社名
		/// </summary>
		public ReactivePropertySlim<string> RpCompanyName { get; set; }
			= new ReactivePropertySlim<string>(string.Empty);

		/// <summary>
		/// 部署
		/// </summary>
		public ReactivePropertySlim<bool> RpIsPrintSectionName { get; set; }
			= new ReactivePropertySlim<bool>(false);
		/// <summary>
		/// 部署名
		/// </summary>
		public ReactivePropertySlim<string> RpSectionName { get; set; }
			= new ReactivePropertySlim<string>(string.Empty);

		/// <summary>
		/// 連絡先
		/// </summary>
		public ReactivePropertySlim<bool> RpIsPrintContactName { get; set; }
			= new ReactivePropertySlim<bool>(false);
		/// <summary>
		/// 連絡先
		/// </summary>
		public ReactivePropertySlim<string> RpContactName { get; set; }
			= new ReactivePropertySlim<string>(string.Empty);

		/// <summary>
		/// 担当者
		/// </summary>
		public ReactivePropertySlim<bool> RpIsPrintStaffsName { get; set; }
			= new ReactivePropertySlim<bool>(false);
		/// <summary>
		/// 担当者名
		/// </summary>
		public ReactivePropertySlim<string> RpStaffsName { get; set; }
			= new ReactivePropertySlim<string>(string.Empty);

		/// <summary>
		/// 頁番号を出力するか
		/// </summary>
		public ReactivePropertySlim<bool> RpIsPrintPage { get; set; }
			= new ReactivePropertySlim<bool>(true);
		/// <summary>
		/// 頁番号出力開始位置
		/// </summary>
		public ReactivePropertySlim<int> RpFirstPageNum { get; set; }
			= new ReactivePropertySlim<int>(1);
		/// <summary>
		/// 日付を出力するか
		/// </summary>
		public ReactivePropertySlim<bool> RpIsPrintDate { get; set; }
			= new ReactivePropertySlim<bool>(false);


		/// <summary>
		/// 「単価名称(工種・規格)」ではなく「単価名称(2名称)」を出力する
		/// </summary>
		public ReactivePropertySlim<bool> RpIsNotOutputSpecialOrOriginal { get; set; }
			= new ReactivePropertySlim<bool>(false);

		/// <summary>
		/// 歩掛を出力しない
		/// </summary>
		public ReactivePropertySlim<bool> RpIsNotOutputYardstick { get; set; }
			= new ReactivePropertySlim<bool>(false);
		/// <summary>
		/// 機械運転を出力しない
		/// </summary>
		public ReactivePropertySlim<bool> RpIsNotOutputMachineOperation { get; set; }
			= new ReactivePropertySlim<bool>(false);
		/// <summary>
		/// 積算パッケージを出力しない
		/// </summary>
		public ReactivePropertySlim<bool> RpIsNotOutputConstructionPackage { get; set; }
			= new ReactivePropertySlim<bool>(false);


		/// <summary>
		/// 固有記号で出力する
		/// </summary>
		public ReactivePropertySlim<bool> RpIsOutputUniqueMark { get; set; }
			= new ReactivePropertySlim<bool>(false);

		/// <summary>
		/// 調書(PDF)は施工体系の調書条件に従って出力する
		/// </summary>
		public ReactivePropertySlim<bool> RpIsOutputPDFSourcePriceTableCondition { get; set; }
			= new ReactivePropertySlim<bool>(true);

		/// <summary>
		/// 数量集計表や代価証拠書類は印刷調書条件に従う
		/// </summary>
		public ReactivePropertySlim<bool> RpIsOutputPriceTableCondition { get; set; }
			= new ReactivePropertySlim<bool>(false);

		/// <summary>
		/// 0積は出力しない
		/// </summary>
		public ReactivePropertySlim<bool> RpIsNotOutputPriceZeroStack { get; set; }
			= new ReactivePropertySlim<bool>(false);

		/// <summary>
		/// 調整額の積は出力しない
		/// </summary>
		public ReactivePropertySlim<bool> RpIsNotOutputAdjustmentPriceStackEntity { get; set; }
			= new ReactivePropertySlim<bool>(false);

		/// <summary>
		/// 無償貸付機械の積は出力しない
		/// </summary>
		public ReactivePropertySlim<bool> RpIsNotOutputFreeLoanMachineStackEntity { get; set; }
			= new ReactivePropertySlim<bool>(false);

		/// <summary>
		/// 支給品の積は出力しない
		/// </summary>
		public ReactivePropertySlim<bool> RpIsNotOutputSuppliedGoodsStackEntity { get; set; }
			= new ReactivePropertySlim<bool>(false);
		/// <summary>
		/// 子が全て出力されない親は出力しない
		/// </summary>
		public ReactivePropertySlim<bool> RpIsNotOutputParentAllChildrenNotOutput { get; set; }
			= new ReactivePropertySlim<bool>(false);
		/// <summary>
		/// 特殊な子の非出力処理を行わない
		/// </summary>
		public ReactivePropertySlim<bool> RpIsNotProcessNotOutputSpecialChildren { get; set; }
			= new ReactivePropertySlim<bool>(false);


		/// <summary>
		/// 合計行を出力しない
		/// </summary>
		public ReactivePropertySlim<bool> RpIsNotOutputTotalLine { get; set; }
			= new ReactivePropertySlim<bool>(false);
		/// <summary>
		/// 調査数量行を出力しない
		/// </summary>
		public ReactivePropertySlim<bool> RpIsNotOutputSurveyQuantityLine { get; set; }
			= new ReactivePropertySlim<bool>(false);

		/// <summary>
		/// 諸経費率を%表記にして出力する
		/// </summary>
		public ReactivePropertySlim<bool> RpIsSundryExpensesRatePercentView { get; set; }
			= new ReactivePropertySlim<bool>(true);

		/// <summary>
		/// 諸経費の0積は出力しない
		/// </summary>
		public ReactivePropertySlim<bool> RpIsNotOutputPriceZeroExpenseStack { get; set; }
			= new ReactivePropertySlim<bool>(false);
		/// <summary>
		/// 諸経費項目の下位項目の経費を省く
		/// </summary>
		public ReactivePropertySlim<bool> RpIsNotOutputExpenseLowerLevelOfOverhead { get; set; }
			= new ReactivePropertySlim<bool>(false);

		/// <summary>
		/// 経費の出力種別
		/// </summary>
		public ReactivePropertySlim<ReportExpenseOutputType> RpExpenseOutputType { get; set; }
			= new ReactivePropertySlim<ReportExpenseOutputType>(ReportExpenseOutputType.TotalOverhead);

			


		/// <summary>
		/// OKボタンコマンド
		/// </summary>
		public ReactiveCommand RcSave { get; } = new ReactiveCommand();

		/// <summary>
		/// クローズボタンコマンド
		/// </summary>
		public ReactiveCommand RcClose { get; } = new ReactiveCommand();

        /// <summary>
        /// ダイアログを閉じるアクション
        /// </summary>
        public Action<bool> CloseAction { get; set; } = (_) => { };

        /// <summary>
        /// 共通の報告書の出力設定
        /// </summary>
        private CommonReportSettingEntity CommonReportSetting => App.ReportManager.CommonReportSetting;

        /// <summary>
        /// 施工体系の報告書の出力設定
        /// </summary>
        private ReportSettingConstructionEntity ConstructionReportSetting => App.ReportManager.ReportDataManager.ConstructionReportSetting;
        /// <summary>
        /// 基本単価明細表の報告書の出力設定
        /// </summary>
        private ReportSettingBasicUnitPriceAggregateEntity BasicUnitPriceAggregateSetting => App.ReportManager.ReportBasicUnitPriceAggregateDataManager.ReportSettingBasicUnitPriceAggregateEntity;


		/// <summary>タイトルを出力する</summary>
		public ReactivePropertySlim<bool> RpIsBasicUnitPriceAggregateReportPrintTiTle { get; set; }
			= new ReactivePropertySlim<bool>(false);

		/// <summary>タイトル名称</summary>
		public ReactivePropertySlim<string> RpBasicUnitPriceAggregateReportTiTle { get; set; }
			= new ReactivePropertySlim<string>(string.Empty);

		/// <summary>工事名を出力する</summary>
		public ReactivePropertySlim<bool> RpIsPrintConstructionName { get; set; }
			= new ReactivePropertySlim<bool>(true);

		/// <summary>単価を出力しない</summary>
		public ReactivePropertySlim<bool> RpIsNotPrintUnitPrice { get; set; }
			= new ReactivePropertySlim<bool>(true);

		/// <summary>分類集計を出力する</summary>
		public ReactivePropertySlim<bool> RpIsPrintClassificationSummary { get; set; }
			= new ReactivePropertySlim<bool>(true);

		/// <summary>
		/// 施工体系の設定の表示状態
		/// </summary>
		public Visibility ReportConstructionVisibility { get; }
        /// <summary>
        /// 基本単価明細表の設定の表示状態
        /// </summary>
        public Visibility ReportBasicUnitPriceAggregateVisibility { get; }

        /// <summary>
        /// Unlike the two panel visibilities, this is computed from the stored mode on every read,
        /// but it returns the same value each time because the mode is fixed. Hidden, unlike
        /// Collapsed, keeps the page-number field's layout space in summary mode, so neighbouring
        /// controls do not move.
        /// </summary>
        public Visibility FirstPageNumVisibility
        {
            get
            {
                if (this.ReportSettingViewState == ReportSettingViewType.Construction)
                {
                    return Visibility.Visible;
                }
                return Visibility.Hidden;
            }
        }

        /// <summary>
        /// 共通の報告書への印刷を変更したか
        /// </summary>
        public bool IsChangeCommonProperty { get; private set; }

        /// <summary>
        /// ダイアログを閉じる
        /// </summary>
        private void Close()
        {
            // Nothing is compared or written, so the live settings objects and
            // Properties.Settings.Default keep the values they had when the dialog opened. Passing
            // false is the only difference from the end of Save.
            CloseAction(false);
        }
        /// <summary>
        /// 保存
        /// </summary>
        private void Save()
        {
            // Reset at the start so the flag reflects only the current call and not an earlier
            // Save on the same instance.
            this.IsChangeCommonProperty = false;
            // One local collects every difference, shared or mode-specific, and at the end decides
            // whether the settings file is written.
            bool isChange = false;


            // Every block follows the same order: compare the live object with the dialog copy,
            // and on a difference set the user setting, then the live object, then mark the
            // change. The user setting stays in memory until the single Save call at the end. For
            // example, with IsPrintCompanyName false and the box checked, both targets become true
            // and isChange becomes true.
            if (CommonReportSetting.IsPrintCompanyName != RpIsPrintCompanyName.Value)
			{
				Privizo.Properties.Settings.Default.ReportSetting_IsPrintCompanyName = RpIsPrintCompanyName.Value;

				CommonReportSetting.IsPrintCompanyName = RpIsPrintCompanyName.Value;
				isChange = true;
			}
			// C# string inequality is ordinal and case-sensitive, so changing only letter case
			// counts as a change, and null and an empty string count as different values.
			if (CommonReportSetting.CompanyName != RpCompanyName.Value)
			{
				// The four name strings are stored under setting keys with a User prefix
				// (ReportSetting_UserCompanyName and so on), while the live object uses the plain
				// property name. Keep both in step when renaming.
				Privizo.Properties.Settings.Default.ReportSetting_UserCompanyName = RpCompanyName.Value;

				CommonReportSetting.CompanyName = RpCompanyName.Value;
				isChange = true;
			}

			if (CommonReportSetting.IsPrintSectionName != RpIsPrintSectionName.Value)
			{
				Privizo.Properties.Settings.Default.ReportSetting_IsPrintSectionName = RpIsPrintSectionName.Value;

				CommonReportSetting.IsPrintSectionName = RpIsPrintSectionName.Value;
				isChange = true;
			}
			if (CommonReportSetting.SectionName != RpSectionName.Value)
			{
				Privizo.Properties.Settings.Default.ReportSetting_UserSectionName = RpSectionName.Value;

				CommonReportSetting.SectionName = RpSectionName.Value;
				isChange = true;
			}

			if (CommonReportSetting.IsPrintContactName != RpIsPrintContactName.Value)
			{
				Privizo.Properties.Settings.Default.ReportSetting_IsPrintContactName = RpIsPrintContactName.Value;

				CommonReportSetting.IsPrintContactName = RpIsPrintContactName.Value;
				isChange = true;
			}
			if (CommonReportSetting.ContactName != RpContactName.Value)
			{
				Privizo.Properties.Settings.Default.ReportSetting_UserContactName = RpContactName.Value;

				CommonReportSetting.ContactName = RpContactName.Value;
				isChange = true;
			}

			if (CommonReportSetting.IsPrintStaffsName != RpIsPrintStaffsName.Value)
			{
				Privizo.Properties.Settings.Default.ReportSetting_IsPrintStaffsName = RpIsPrintStaffsName.Value;

				CommonReportSetting.IsPrintStaffsName = RpIsPrintStaffsName.Value;
				isChange = true;
			}
			if (CommonReportSetting.StaffsName != RpStaffsName.Value)
			{
				Privizo.Properties.Settings.Default.ReportSetting_UserStaffsName = RpStaffsName.Value;

				CommonReportSetting.StaffsName = RpStaffsName.Value;
				isChange = true;
			}

			// Turning page numbers off does not touch FirstPageNum; the two are compared and saved
			// independently of each other.
			if (CommonReportSetting.IsPrintPage != RpIsPrintPage.Value)
			{
				Privizo.Properties.Settings.Default.ReportSetting_IsPrintPage = RpIsPrintPage.Value;

				CommonReportSetting.IsPrintPage = RpIsPrintPage.Value;
				isChange = true;
			}
			// No range check is made, so whatever integer the binding produced, including zero or
			// a negative number, is stored as-is.
			if (CommonReportSetting.FirstPageNum != RpFirstPageNum.Value)
			{
				Privizo.Properties.Settings.Default.ReportSetting_FirstPageNum = RpFirstPageNum.Value;

				CommonReportSetting.FirstPageNum = RpFirstPageNum.Value;
				isChange = true;
			}

			// Only the on/off choice exists for the date; there is no companion text value to
			// compare.
			if (CommonReportSetting.IsPrintDate != RpIsPrintDate.Value)
			{
				Privizo.Properties.Settings.Default.ReportSetting_IsPrintDate = RpIsPrintDate.Value;

				CommonReportSetting.IsPrintDate = RpIsPrintDate.Value;
				isChange = true;
			}
			// This must stay before the switch, because the mode-specific blocks below reuse
			// isChange, after which it can no longer tell shared changes apart. For example,
			// changing only a construction flag leaves IsChangeCommonProperty false but still
			// saves the file.
			if (isChange)
			{
				this.IsChangeCommonProperty = true;
			}

			// Only the group for the current mode is compared and written. The other group's
			// properties were never loaded, so their declaration defaults never reach the
			// settings.
			switch (ReportSettingViewState)
            {
                case ReportSettingViewType.Construction:
                    // The eighteen construction flags and the expense type all follow the shared
                    // pattern. ConstructionReportSetting re-reads App.ReportManager on every
                    // access, so each compare and each write goes to whatever object the manager
                    // holds at that moment.
                    if (ConstructionReportSetting.IsNotOutputSpecialOrOriginal != RpIsNotOutputSpecialOrOriginal.Value)
					{
						Privizo.Properties.Settings.Default.ReportSetting_IsNotOutputSpecialOrOriginal = RpIsNotOutputSpecialOrOriginal.Value;

						ConstructionReportSetting.IsNotOutputSpecialOrOriginal = RpIsNotOutputSpecialOrOriginal.Value;
						isChange = true;
					}

					if (ConstructionReportSetting.IsNotOutputYardstick != RpIsNotOutputYardstick.Value)
					{
						Privizo.Properties.Settings.Default.ReportSetting_IsNotOutputYardstick = RpIsNotOutputYardstick.Value;

						ConstructionReportSetting.IsNotOutputYardstick = RpIsNotOutputYardstick.Value;
						isChange = true;
					}

					if (ConstructionReportSetting.IsNotOutputMachineOperation != RpIsNotOutputMachineOperation.Value)
					{
						Privizo.Properties.Settings.Default.ReportSetting_IsNotOutputMachineOperation = RpIsNotOutputMachineOperation.Value;

						ConstructionReportSetting.IsNotOutputMachineOperation = RpIsNotOutputMachineOperation.Value;
						isChange = true;
					}

					if (ConstructionReportSetting.IsNotOutputConstructionPackage != RpIsNotOutputConstructionPackage.Value)
					{
						Privizo.Properties.Settings.Default.ReportSetting_IsNotOutputConstructionPackage = RpIsNotOutputConstructionPackage.Value;

						ConstructionReportSetting.IsNotOutputConstructionPackage = RpIsNotOutputConstructionPackage.Value;
						isChange = true;
					}

					if (ConstructionReportSetting.IsOutputUniqueMark != RpIsOutputUniqueMark.Value)
					{
						Privizo.Properties.Settings.Default.ReportSetting_IsOutputUniqueMark = RpIsOutputUniqueMark.Value;

						ConstructionReportSetting.IsOutputUniqueMark = RpIsOutputUniqueMark.Value;
						isChange = true;
					}

					if (ConstructionReportSetting.IsOutputPDFSourcePriceTableCondition != RpIsOutputPDFSourcePriceTableCondition.Value)
					{
						Privizo.Properties.Settings.Default.ReportSetting_IsOutputPDFSourcePriceTableCondition = RpIsOutputPDFSourcePriceTableCondition.Value;

						ConstructionReportSetting.IsOutputPDFSourcePriceTableCondition = RpIsOutputPDFSourcePriceTableCondition.Value;
						isChange = true;
					}

					if (ConstructionReportSetting.IsOutputPriceTableCondition != RpIsOutputPriceTableCondition.Value)
					{
						Privizo.Properties.Settings.Default.ReportSetting_IsOutputPriceTableCondition = RpIsOutputPriceTableCondition.Value;

						ConstructionReportSetting.IsOutputPriceTableCondition = RpIsOutputPriceTableCondition.Value;
						isChange = true;
					}

					if (ConstructionReportSetting.IsNotOutputPriceZeroStack != RpIsNotOutputPriceZeroStack.Value)
					{
						Privizo.Properties.Settings.Default.ReportSetting_IsNotOutputPriceZeroStack = RpIsNotOutputPriceZeroStack.Value;

						ConstructionReportSetting.IsNotOutputPriceZeroStack = RpIsNotOutputPriceZeroStack.Value;
						isChange = true;
					}

					if (ConstructionReportSetting.IsNotOutputAdjustmentPriceStackEntity != RpIsNotOutputAdjustmentPriceStackEntity.Value)
					{
						Privizo.Properties.Settings.Default.ReportSetting_IsNotOutputAdjustmentPriceStackEntity = RpIsNotOutputAdjustmentPriceStackEntity.Value;

						ConstructionReportSetting.IsNotOutputAdjustmentPriceStackEntity = RpIsNotOutputAdjustmentPriceStackEntity.Value;
						isChange = true;
					}

					if (ConstructionReportSetting.IsNotOutputFreeLoanMachineStackEntity != RpIsNotOutputFreeLoanMachineStackEntity.Value)
					{
						Privizo.Properties.Settings.Default.ReportSetting_IsNotOutputFreeLoanMachineStackEntity = RpIsNotOutputFreeLoanMachineStackEntity.Value;

						ConstructionReportSetting.IsNotOutputFreeLoanMachineStackEntity = RpIsNotOutputFreeLoanMachineStackEntity.Value;
						isChange = true;
					}

					if (ConstructionReportSetting.IsNotOutputSuppliedGoodsStackEntity != RpIsNotOutputSuppliedGoodsStackEntity.Value)
					{
						Privizo.Properties.Settings.Default.ReportSetting_IsNotOutputSuppliedGoodsStackEntity = RpIsNotOutputSuppliedGoodsStackEntity.Value;

						ConstructionReportSetting.IsNotOutputSuppliedGoodsStackEntity = RpIsNotOutputSuppliedGoodsStackEntity.Value;
						isChange = true;
					}

					if (ConstructionReportSetting.IsNotOutputParentAllChildrenNotOutput != RpIsNotOutputParentAllChildrenNotOutput.Value)
					{
						Privizo.Properties.Settings.Default.ReportSetting_IsNotOutputParentAllChildrenNotOutput = RpIsNotOutputParentAllChildrenNotOutput.Value;

						ConstructionReportSetting.IsNotOutputParentAllChildrenNotOutput = RpIsNotOutputParentAllChildrenNotOutput.Value;
						isChange = true;
					}

					if (ConstructionReportSetting.IsNotProcessNotOutputSpecialChildren != RpIsNotProcessNotOutputSpecialChildren.Value)
					{
						Privizo.Properties.Settings.Default.ReportSetting_IsNotProcessNotOutputSpecialChildren = RpIsNotProcessNotOutputSpecialChildren.Value;

						ConstructionReportSetting.IsNotProcessNotOutputSpecialChildren = RpIsNotProcessNotOutputSpecialChildren.Value;
						isChange = true;
					}

					if (ConstructionReportSetting.IsNotOutputTotalLine != RpIsNotOutputTotalLine.Value)
					{
						Privizo.Properties.Settings.Default.ReportSetting_IsNotOutputTotalLine = RpIsNotOutputTotalLine.Value;

						ConstructionReportSetting.IsNotOutputTotalLine = RpIsNotOutputTotalLine.Value;
						isChange = true;
					}

					if (ConstructionReportSetting.IsNotOutputSurveyQuantityLine != RpIsNotOutputSurveyQuantityLine.Value)
					{
						Privizo.Properties.Settings.Default.ReportSetting_IsNotOutputSurveyQuantityLine = RpIsNotOutputSurveyQuantityLine.Value;

						ConstructionReportSetting.IsNotOutputSurveyQuantityLine = RpIsNotOutputSurveyQuantityLine.Value;
						isChange = true;
					}

					if (ConstructionReportSetting.IsSundryExpensesRatePercentView != RpIsSundryExpensesRatePercentView.Value)
					{
						Privizo.Properties.Settings.Default.ReportSetting_IsSundryExpensesRatePercentView = RpIsSundryExpensesRatePercentView.Value;

						ConstructionReportSetting.IsSundryExpensesRatePercentView = RpIsSundryExpensesRatePercentView.Value;
						isChange = true;
					}

					if (ConstructionReportSetting.IsNotOutputPriceZeroExpenseStack != RpIsNotOutputPriceZeroExpenseStack.Value)
					{
						Privizo.Properties.Settings.Default.ReportSetting_IsNotOutputPriceZeroExpenseStack = RpIsNotOutputPriceZeroExpenseStack.Value;

						ConstructionReportSetting.IsNotOutputPriceZeroExpenseStack = RpIsNotOutputPriceZeroExpenseStack.Value;
						isChange = true;
					}

					if (ConstructionReportSetting.IsNotOutputExpenseLowerLevelOfOverhead != RpIsNotOutputExpenseLowerLevelOfOverhead.Value)
					{
						Privizo.Properties.Settings.Default.ReportSetting_IsNotOutputExpenseLowerLevelOfOverhead = RpIsNotOutputExpenseLowerLevelOfOverhead.Value;

						ConstructionReportSetting.IsNotOutputExpenseLowerLevelOfOverhead = RpIsNotOutputExpenseLowerLevelOfOverhead.Value;
						isChange = true;
					}

					// The enum is compared by value. Its setting key is
					// ReportSetting_ReportExpenseOutputType, while the live property is
					// ExpenseOutputType, so the names differ here.
					if (ConstructionReportSetting.ExpenseOutputType != RpExpenseOutputType.Value)
					{
						Privizo.Properties.Settings.Default.ReportSetting_ReportExpenseOutputType = RpExpenseOutputType.Value;

						ConstructionReportSetting.ExpenseOutputType = RpExpenseOutputType.Value;
						isChange = true;
					}

					break;

					// The same pattern applies to the five summary options, written to the object
					// reached through ReportBasicUnitPriceAggregateDataManager.
					case ReportSettingViewType.BasicUnitPriceAggregate:
				
					if (BasicUnitPriceAggregateSetting.IsBasicUnitPriceAggregateReportPrintTiTle != RpIsBasicUnitPriceAggregateReportPrintTiTle.Value)
					{
						Privizo.Properties.Settings.Default.ReportSetting_IsBasicUnitPriceAggregateReportPrintTiTle = RpIsBasicUnitPriceAggregateReportPrintTiTle.Value;

						BasicUnitPriceAggregateSetting.IsBasicUnitPriceAggregateReportPrintTiTle = RpIsBasicUnitPriceAggregateReportPrintTiTle.Value;
						isChange = true;
					}

					// The title text is a string, so the same ordinal, case-sensitive comparison
					// applies as for the shared names. Note the casing TiTle in the dialog
					// property against Title in the entity and setting key.
					if (BasicUnitPriceAggregateSetting.BasicUnitPriceAggregateReportTitle != RpBasicUnitPriceAggregateReportTiTle.Value)
					{
						Privizo.Properties.Settings.Default.ReportSetting_BasicUnitPriceAggregateReportTitle = RpBasicUnitPriceAggregateReportTiTle.Value;

						BasicUnitPriceAggregateSetting.BasicUnitPriceAggregateReportTitle = RpBasicUnitPriceAggregateReportTiTle.Value;
						isChange = true;
					}

					if (BasicUnitPriceAggregateSetting.IsPrintConstructionName != RpIsPrintConstructionName.Value)
					{
						Privizo.Properties.Settings.Default.ReportSetting_IsPrintConstructionName = RpIsPrintConstructionName.Value;

						BasicUnitPriceAggregateSetting.IsPrintConstructionName = RpIsPrintConstructionName.Value;
						isChange = true;
					}

					if (BasicUnitPriceAggregateSetting.IsNotPrintUnitPrice != RpIsNotPrintUnitPrice.Value)
					{
						Privizo.Properties.Settings.Default.ReportSetting_IsNotPrintUnitPrice = RpIsNotPrintUnitPrice.Value;

						BasicUnitPriceAggregateSetting.IsNotPrintUnitPrice = RpIsNotPrintUnitPrice.Value;
						isChange = true;
					}

					if (BasicUnitPriceAggregateSetting.IsPrintClassificationSummary != RpIsPrintClassificationSummary.Value)
					{
						Privizo.Properties.Settings.Default.ReportSetting_IsPrintClassificationSummary = RpIsPrintClassificationSummary.Value;

						BasicUnitPriceAggregateSetting.IsPrintClassificationSummary = RpIsPrintClassificationSummary.Value;
						isChange = true;
					}

					break;

                // This cannot be reached: the constructor already threw for any other mode, and
                // the mode cannot change afterward. If it were reached, the shared changes above
                // would already be applied in memory, while the file save and CloseAction would be
                // skipped.
                default:
                    throw new NotSupportedException();
            }

			// The settings file is written at most once per Save, and only when at least one field
			// differed. With no edits, nothing is persisted, yet the dialog still closes with
			// true.
			if (isChange)
			{
				Privizo.Properties.Settings.Default.Save();
			}
			// This runs even when nothing changed, so a true result means OK was pressed, not that
			// a value differed. IsChangeCommonProperty is already final when the handler runs, so
			// the handler can read it.
			CloseAction(true);
        }

        /// <summary>
        /// The body is empty, so calling it leaves the command subscriptions and reactive
        /// properties exactly as they were.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
