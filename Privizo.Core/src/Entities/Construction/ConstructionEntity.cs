/*
 * Holds the state of one cost estimate and is the object that its accessors, its expense entity
 * and a UnitPriceKindManager are built around, each of them receiving this instance. A new
 * estimate comes from the public constructor, which sets the pricing basis and view defaults and
 * then creates the expense. A deserialized one comes through the private parameterless
 * constructor, which only builds the accessors. PDFSourceReflect folds a batch of imported
 * overviews and expense groups into the text and flag fields, sets the view type and fix level,
 * and adds the source paths. ChangeUnitPriceKind swaps the pricing basis, rebuilds master data and
 * expense, runs the manager, and only then raises UnitPriceChanged.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;
using XMLParserLibrary.Entities;
using Privizo.Types;
using Privizo.Core.Elements;
using Privizo.Core.Entities.PDFSource;
using Privizo.Core.Entities.Expenses;
using Privizo.Core.Entities.RoundSetting;
using Privizo.Core.Entities.SiteClosingCorrections;
using Privizo.Core.Entities.Master;
using Privizo.Core.Entities.Master.BasicUnitPriceAggregates;
using Privizo.Core.Entities.UnitPriceKind;
using Privizo.Core.Entities.View;
using Privizo.Core.Entities.BasicUnitPriceAggregates;
using Privizo.Core.Entities.Stack;
using Privizo.Core.StackData;
using Privizo.Core.Managers;

namespace Privizo.Core.Entities.Construction {

	/// <summary>
	/// There are two ways in: the public constructor for a fresh estimate and the JSON constructor
	/// for a loaded one. Both run the parameterless body, so the three accessors always exist, but
	/// only the public path creates Expense.
	/// </summary>
	public class ConstructionEntity {
		#region Event

		/// <summary>
		/// Because C# events can only be raised by their declaring class, this one fires only at
		/// the end of ChangeUnitPriceKind, after every basis field, the master data and the expense
		/// have already been replaced.
		/// </summary>
		public event EventHandler UnitPriceChanged;

		/// <summary>
		/// Raised synchronously with EventArgs.Empty by the
		/// SpecialBasicUnitPriceAggregateCategories setter and by
		/// UserBasicUnitPriceAggregatesChangedInvoke; handlers run on the thread that did the
		/// assignment or call.
		/// </summary>
		public event EventHandler UserBasicUnitPriceAggregatesChanged;
		#endregion

		#region Entity Properties

		/// <summary>
		/// 工事名称
		/// </summary>
		public ConstructionNameElement ConstructionName { get; private set; }

		/// <summary>
		/// PDFのソース
		/// </summary>
		public ConstructionPDFSourceEntity PDFSource { get; set; }

		/// <summary>
		/// 工事種別
		/// </summary>
		public ConstructionTypeElement ConstructionType { get; private set; }

		/// <summary>
		/// 業種
		/// </summary>
		public BusinessClassificationTypeElement BusinessClassificationType { get; private set; }

		/// <summary>
		/// 許可都道府県
		/// </summary>
		public LicenseDistrictCodeElement LicenseDistrictCode { get; private set; }

		/// <summary>
		/// 発注者
		/// </summary>
		public OrdererCodeElement OrdererCode { get; private set; }

		/// <summary>
		/// 物価都道府県
		/// </summary>
		public UnitPriceDistrictCodeElement UnitPriceDistrictCode { get; private set; }

		/// <summary>
		/// 物価年
		/// </summary>
		public UnitPriceYearEntity UnitPriceYear { get; private set; }
		#endregion

		#region JsonIgnore Properties
		/// <summary>
		/// サイトの締め条件の補正アクセサ
		/// </summary>
		[JsonIgnore]
		public SiteClosingCorrectionCommonAccesser SiteClosingCorrectionAccesser { get; private set; }

		/// <summary>
		/// 単価本体アクセサ
		/// </summary>
		[JsonIgnore]
		public BasicUnitPriceAccessor BasicUnitPriceAccessor { get; }

		/// <summary>
		/// 積算明細書アクセサ
		/// </summary>
		[JsonIgnore]
		public PriceTableAccessor PriceTableAccessor { get; }

		/// <summary>
		/// 諸経費
		/// </summary>
		public ExpenseEntity Expense { get; private set; }

		/// <summary>
		/// ユーザが使った単価種別の単位のリスト
		/// </summary>
		/// <value>The basic unit price units.</value>
		public IEnumerable<string> BasicUnitPriceUnits { get; internal set; }

		/// <summary>
		/// ユーザが設定した単価合成グループ
		/// </summary>
		/// <value>The special basic unit price aggregate categories.</value>
		public IEnumerable<BasicUnitPriceAggregateItemEntity> SpecialBasicUnitPriceAggregateCategories {
			// Returns the stored sequence itself, so a caller enumerating it sees whatever the
			// last assignment handed in.
			get { return this.userBasicUnitPriceAggregates; }
			// Every assignment raises the event, even when the same sequence is assigned again.
			// Changes made inside a sequence that is already stored do not pass through here, so
			// they raise nothing.
			set {
				this.userBasicUnitPriceAggregates = value;
				UserBasicUnitPriceAggregatesChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Starts as an empty sequence, so the getter only returns null if null is assigned.
		/// </summary>
		IEnumerable<BasicUnitPriceAggregateItemEntity> userBasicUnitPriceAggregates = Enumerable.Empty<BasicUnitPriceAggregateItemEntity>();
		#endregion

		#region 予定価格・工事コード
		/// <summary>
		/// 予定価格
		/// </summary>
		public Element<decimal?> PlannedConstructionPrice { get; } = new Element<decimal?>();

		/// <summary>
		/// 工事コード
		/// </summary>
		public Element<string> ConstructionCode { get; private set; } = new Element<string>(string.Empty);
		#endregion

		#region she
		/// <summary>
		/// 工事場所
		/// </summary>
		public Element<string> ConstructionPlace { get; } = new Element<string>(string.Empty);

		/// <summary>
		/// 工事場所内訳
		/// </summary>
		public Element<string> ConstructionPlaceDetail { get; } = new Element<string>(string.Empty);

		/// <summary>
		/// 工事内容
		/// </summary>
		public Element<string> ConstructionDescription { get; } = new Element<string>(string.Empty);

		/// <summary>
		/// 工事細目
		/// </summary>
		public Element<string> ConstructionReason { get; } = new Element<string>(string.Empty);

		/// <summary>
		/// 公表年月
		/// </summary>
		public Element<string> PublicationYear { get; } = new Element<string>(string.Empty);

		/// <summary>
		/// 起案年月（提出日）
		/// </summary>
		public Element<string> FilingDate { get; } = new Element<string>(string.Empty);

		/// <summary>
		/// 発注者番号1
		/// </summary>
		public Element<string> Hattyumoto1 { get; private set; } = new Element<string>(string.Empty);

		/// <summary>
		/// 発注者番号2
		/// </summary>
		public Element<string> Hattyumoto2 { get; private set; } = new Element<string>(string.Empty);

		/// <summary>
		/// 担当所課
		/// </summary>
		public Element<string> SectionName { get; } = new Element<string>(string.Empty);

		/// <summary>
		/// 発注担当者名
		/// </summary>
		public Element<string> ContactName { get; } = new Element<string>(string.Empty);

		/// <summary>
		/// 発注係員
		/// </summary>
		public Element<string> Staffs { get; } = new Element<string>(string.Empty);

		/// <summary>
		/// 電話番号
		/// </summary>
		public Element<string> TelephoneNumber { get; } = new Element<string>(string.Empty);

		/// <summary>
		/// 工期かどうか
		/// </summary>
		public Element<bool> IsPerformancePeriod { get; } = new Element<bool>(true);

		/// <summary>
		/// 工期の内容
		/// </summary>
		public Element<string> PerformancePeriodOrDeadlineContents { get; } = new Element<string>(string.Empty);

		/// <summary>
		/// 工期開始
		/// </summary>
		public Element<DateTime> ConstructionPeriodStart { get; private set; } = new Element<DateTime>(DateTime.MinValue);

		/// <summary>
		/// 工期終了
		/// </summary>
		public Element<DateTime> ConstructionPeriodEnd { get; private set; } = new Element<DateTime>(DateTime.MinValue);

		/// <summary>
		/// 確定契約かどうか
		/// </summary>
		public Element<bool> IsFixedContract { get; } = new Element<bool>(true);

		/// <summary>
		/// その他特約事項
		/// </summary>
		public Element<string> OtherSpecialProvisions { get; } = new Element<string>(string.Empty);

		/// <summary>
		/// 現場説明の有無
		/// </summary>
		public Element<bool> IsSiteExplanation { get; } = new Element<bool>(false);

		/// <summary>
		/// 現場説明の有無を記述した契約書の条項
		/// </summary>
		public Element<string> SiteExplanationContract { get; } = new Element<string>(string.Empty);

		/// <summary>
		/// 前払金かどうか
		/// </summary>
		public Element<bool> IsPrepaid { get; } = new Element<bool>(false);

		/// <summary>
		/// 部分払いの有無
		/// </summary>
		public Element<bool> IsPartialPayment { get; } = new Element<bool>(false);

		/// <summary>
		/// 部分払いの内容
		/// </summary>
		public Element<string> PartialPaymentDetails { get; } = new Element<string>(string.Empty);

		/// <summary>
		/// 部分払いの完了条件
		/// </summary>
		public Element<string> PartialPaymentCriteria { get; } = new Element<string>(string.Empty);

		/// <summary>
		/// 業務内容
		/// </summary>
		public Element<string> BusinessContent { get; } = new Element<string>(string.Empty);
		#endregion

		#region さ行
		/// <summary>
		/// 単価種別エンティティ
		/// </summary>
		public UnitPriceKindEntity UnitPriceKind { get; private set; } = new UnitPriceKindEntity();

		/// <summary>
		/// 積算条件（締め日）データベースに該当する単価種別が存在しうるかどうか
		/// </summary>
		public Element<bool> ExistsUnitPriceKindDB { get; } = new Element<bool>(true);

		/// <summary>
		/// 単価種別DBのメンテナンスを必要とするかどうか
		/// </summary>
		public Element<bool> IsNeedToUpdateUnitPriceKind { get; } = new Element<bool>(false);

		/// <summary>
		/// 端数率設定エンティティ
		/// </summary>
		public RoundSettingEntity RoundSetting { get; internal set; } = new RoundSettingEntity();

		/// <summary>
		/// サイトのしめ条件補正の状態
		/// </summary>
		public SiteClosingCorrectionStateEntity SiteClosingCorrectionState { get; private set; } = new SiteClosingCorrectionStateEntity();

		/// <summary>
		/// PDF元の概要ソース　
		/// </summary>
		public List<OverViewEntity> PDFOverViewSources { get; internal set; } = new List<OverViewEntity>();

		/// <summary>
		/// 取り込まれたソースＰＤＦのファイルパス
		/// </summary>
		public HashSet<string> PDFSourceFilePaths { get; } = new HashSet<string>();

		/// <summary>
		/// 最後にＰＤＦのインポート用の設定　
		/// </summary>
		public PDFImportingOption ImportingOption { get; internal set; } = new PDFImportingOption();

		/// <summary>
		/// 内訳の表示のレベル
		/// </summary>
		public StackFixLevelElement StackFixLevel { get; } = new StackFixLevelElement(4);

		/// <summary>
		/// スタック明細
		/// </summary>
		public StackNodeCollection StackNodes { get; } = new StackNodeCollection();

		/// <summary>
		/// 表示中のスタック名（「職種を廃した単価表」の「職種の一覧表のスタック名」）
		/// </summary>
		public Element<StackIdElement> RpDisplayStackId { get; internal set; } = new Element<StackIdElement>();

		/// <summary>
		/// 基本単価一覧表印刷時のスタック名（スタック単位でスキップすることがある）
		/// </summary>
		public Element<StackIdElement> RpSelectedStackId { get; internal set; } = new Element<StackIdElement>();

		/// <summary>
		/// （材料を集計する際の）スタック照合のための基礎単価と内部のスタックの配列のタプルのリスト
		/// </summary>
		public IList<(BasicUnitPriceStackEntity UsedRegistrationBasicUnitPrice, List<StackIdElement> Users)> RegistrationBasicUnitPrices { get; internal set; } = new List<(BasicUnitPriceStackEntity UsedRegistrationBasicUnitPrice, List<StackIdElement> Users)>();

		public StackNodeCollection PDFFloatedStackNodes { get; internal set; } = new StackNodeCollection();

		/// <summary>
		/// 単価エンティティとか発注者専用情報とか、元積算ソフトとか、精績名称とか、スタック名称とかのテーブルに存在する「動的マスターデータ」
		/// </summary>
		public DynamicMasterDataEntity DynamicMasterData { get; private set; } = new DynamicMasterDataEntity();

		/// <summary>
		/// この見積書で視覚化を選択したドキュメントの型
		/// 属性というか表示形式
		/// 見積書と内訳書の表示形式の変更
		/// </summary>
		public DocumentViewTypeEntity DocumentViewType { get; } = new DocumentViewTypeEntity();

		/// <summary>
		///　報告書類でのドキュメントビュータイプ
		/// </summary>
		public ReportDocumentViewTypeEntity ReportDocumentViewType { get; } = new ReportDocumentViewTypeEntity();

		/// <summary>
		/// 基礎単価集計エンティティ
		/// </summary>
		public BasicUnitPriceAggregateEntity BasicUnitPriceAggregateEntity { get; internal set; } = new BasicUnitPriceAggregateEntity();

		/// <summary>
		/// 逆算係数計算モデル
		/// </summary>
		public InverseCalculationEntity InverseCalculationEntity { get; } = new InverseCalculationEntity();


		#endregion

		/// <summary>
		/// ときどきセレクトモデルの機能を使おう用のエンティティ
		/// </summary>
		public ExpenseEntity SimulationExpense { get; set; }

		/// <summary>
		/// Used by Newtonsoft.Json when loading; it is private so code can only create a fully
		/// populated estimate through the public constructor. The accessors are marked JsonIgnore
		/// and are rebuilt here rather than read from the file.
		/// </summary>
		[JsonConstructor]
		ConstructionEntity() {
			// Each accessor is given this instance at construction; the accessors in the next two
			// lines are get-only, so they stay bound to this object for its whole lifetime.
			this.SiteClosingCorrectionAccesser = new SiteClosingCorrectionCommonAccesser(this);
			this.BasicUnitPriceAccessor = new BasicUnitPriceAccessor(this);
			this.PriceTableAccessor = new PriceTableAccessor(this);
		}

		/// <param name="constructionName">工事名称.</param>
		/// <param name="constructionType">工事種別.</param>
		/// <param name="businessClassificationType">業種.</param>
		/// <param name="licenseDistrictCode">許可都道府県.</param>
		/// <param name="ordererCode">発注者.</param>
		/// <param name="unitPriceDistrictCode">物価都道府県.</param>
		/// <param name="unitPriceYear">物価年.</param>
		/// <param name="defaultStackViewType">デフォルトのスタックビュータイプ.</param>
		/// <param name="defaultStackFixLevel">デフォルトのスタック固定レベル.</param>
		public ConstructionEntity(
			ConstructionNameElement constructionName,
			ConstructionTypeElement constructionType,
			BusinessClassificationTypeElement businessClassificationType,
			LicenseDistrictCodeElement licenseDistrictCode,
			OrdererCodeElement ordererCode,
			UnitPriceDistrictCodeElement unitPriceDistrictCode,
			UnitPriceYearEntity unitPriceYear,
			StackViewType defaultStackViewType,
			int defaultStackFixLevel) : this() {
			this.ConstructionName = constructionName;
			this.ConstructionType = constructionType;
			this.BusinessClassificationType = businessClassificationType;
			this.LicenseDistrictCode = licenseDistrictCode;
			this.OrdererCode = ordererCode;
			this.UnitPriceDistrictCode = unitPriceDistrictCode;
			this.UnitPriceYear = unitPriceYear;

			// Sets the value inside the existing DocumentViewType rather than replacing the
			// object, so holders of DocumentViewType keep seeing the current setting.
			this.DocumentViewType.StackViewType.Value = defaultStackViewType;

			this.StackFixLevel.Value = defaultStackFixLevel;

			// Created last, after the basis fields are assigned, so anything the expense reads
			// from this entity while it is being constructed is already set.
			this.Expense = new ExpenseEntity(this);
		}

		/// <summary>
		/// PDFから読み込んだ内容を反映する
		/// </summary>
		/// <param name="overViewPDFSources">概要情報</param>
		/// <param name="expenses">諸経費</param>
		/// <param name="isHierarchicalType">再帰的（積み上げ）形式の明細何だったら</param>
		/// <param name="uchiwakeMaxLevel">計算式のレベル</param>
		/// <param name="importingOption"> PDFインポートのオプション群</param>
		/// <param name="sourceFiles">ソースになったファイル（ＰＤＦ）パス群</param>
		public void PDFSourceReflect(IEnumerable<OverViewEntity> overViewPDFSources, IEnumerable<IEnumerable<ExpenseValueEntity>> expenses, bool isHierarchicalType, int? uchiwakeMaxLevel, PDFImportingOption importingOption, IEnumerable<string> sourceFiles) {
			// A single null overview skips the whole overview merge and leaves the earlier values
			// in place. An empty sequence passes this check: every text field then becomes an
			// empty string, IsPerformancePeriod becomes false and IsFixedContract becomes true.
			if (!overViewPDFSources.Any(x => x == null)) {
				// Each text field gets the same merge: empty values are dropped, repeats are
				// removed with ordinal, case-sensitive equality, and the rest are joined with " ,
				// " in first-seen order. For example, places "A", "", "A", "B" give "A , B".
				this.ConstructionPlace.Value = string.Join(" , ", overViewPDFSources.Where(x => !string.IsNullOrEmpty(x.ConstructionPlace.Value)).Select(x => x.ConstructionPlace.Value).Distinct());
				this.ConstructionDescription.Value = string.Join(" , ", overViewPDFSources.Where(x => !string.IsNullOrEmpty(x.ConstructionDescription.Value)).Select(x => x.ConstructionDescription.Value).Distinct());
				this.ConstructionReason.Value = string.Join(" , ", overViewPDFSources.Where(x => !string.IsNullOrEmpty(x.ConstructionReason.Value)).Select(x => x.ConstructionReason.Value).Distinct());
				this.ConstructionCode.Value = string.Join(" , ", overViewPDFSources.Where(x => !string.IsNullOrEmpty(x.ConstructionCode.Value)).Select(x => x.ConstructionCode.Value).Distinct());
				this.ConstructionPlaceDetail.Value = string.Join(" , ", overViewPDFSources.Where(x => !string.IsNullOrEmpty(x.ConstructionPlaceDetail.Value)).Select(x => x.ConstructionPlaceDetail.Value).Distinct());
				// A source counts only if it has both the era text and a year number, and the two
				// are joined without a separator. Era "X" with year 5 becomes "X5", and a source
				// with a year but no era is dropped.
				this.PublicationYear.Value = string.Join(" , ", overViewPDFSources.Where(x => !string.IsNullOrEmpty(x.YearJapaneseCalendar.Value) && x.Year.Value.HasValue).Select(x => x.YearJapaneseCalendar.Value + x.Year.Value.ToString()).Distinct());
				this.FilingDate.Value = string.Join(" , ", overViewPDFSources.Where(x => !string.IsNullOrEmpty(x.FilingDate.Value)).Select(x => x.FilingDate.Value).Distinct());
				this.SectionName.Value = string.Join(" , ", overViewPDFSources.Where(x => !string.IsNullOrEmpty(x.SectionName.Value)).Select(x => x.SectionName.Value).Distinct());
				this.ContactName.Value = string.Join(" , ", overViewPDFSources.Where(x => !string.IsNullOrEmpty(x.ContactName.Value)).Select(x => x.ContactName.Value).Distinct());
				this.Staffs.Value = string.Join(" , ", overViewPDFSources.Where(x => !string.IsNullOrEmpty(x.Staffs.Value)).Select(x => x.Staffs.Value).Distinct());
				this.TelephoneNumber.Value = string.Join(" , ", overViewPDFSources.Where(x => !string.IsNullOrEmpty(x.TelephoneNumber.Value)).Select(x => x.TelephoneNumber.Value).Distinct());
				// GetValueOrDefault(true) counts a source with no stated value as true. So sources
				// [false, null] give true, while only [false, false] gives false.
				this.IsPerformancePeriod.Value = overViewPDFSources.Any(x => x.IsPerformancePeriod.GetValueOrDefault(true));
				this.PerformancePeriodOrDeadlineContents.Value = string.Join(" , ", overViewPDFSources.Where(x => !string.IsNullOrEmpty(x.PerformancePeriodOrDeadlineContents.Value)).Select(x => x.PerformancePeriodOrDeadlineContents.Value).Distinct());
				// A source with no stated value counts as not approximate. The contract is fixed
				// only when no source reports an approximate contract, so a single true among ten
				// sources makes it false.
				this.IsFixedContract.Value = !overViewPDFSources.Any(x => x.IsApproximateContract.GetValueOrDefault());
				this.OtherSpecialProvisions.Value = string.Join(" , ", overViewPDFSources.Where(x => !string.IsNullOrEmpty(x.OtherSpecialProvisions.Value)).Select(x => x.OtherSpecialProvisions.Value).Distinct());
				// These any-of flags (this line and the prepaid and partial-payment lines below)
				// treat a missing value as false, so the flag becomes true as soon as one source
				// says true.
				this.IsSiteExplanation.Value = overViewPDFSources.Any(x => x.IsSiteExplanation.GetValueOrDefault());
				this.SiteExplanationContract.Value = string.Join(" , ", overViewPDFSources.Where(x => !string.IsNullOrEmpty(x.SiteExplanationContract.Value)).Select(x => x.SiteExplanationContract.Value).Distinct());
				this.IsPrepaid.Value = overViewPDFSources.Any(x => x.IsPrepaid.GetValueOrDefault());
				this.IsPartialPayment.Value = overViewPDFSources.Any(x => x.IsPartialPayment.GetValueOrDefault());
				this.PartialPaymentDetails.Value = string.Join(" , ", overViewPDFSources.Where(x => !string.IsNullOrEmpty(x.PartialPaymentDetails.Value)).Select(x => x.PartialPaymentDetails.Value).Distinct());
				this.PartialPaymentCriteria.Value = string.Join(" , ", overViewPDFSources.Where(x => !string.IsNullOrEmpty(x.PartialPaymentCriteria.Value)).Select(x => x.PartialPaymentCriteria.Value).Distinct());
				this.BusinessContent.Value = string.Join(" , ", overViewPDFSources.Where(x => !string.IsNullOrEmpty(x.BusinessContent.Value)).Select(x => x.BusinessContent.Value).Distinct());
				// Keeps a list copy of the sources that were merged, so a lazily evaluated input
				// is not run again when PDFOverViewSources is read later.
				this.PDFOverViewSources = overViewPDFSources.ToList();
			}

			// Skips both orderer-number merges if any group, or any entry inside a group, is null.
			// The numbers then keep their previous values.
			if (!expenses.Any(x => x == null || x.Any(y => y == null))) {
				// This is a two-level merge. Within each group the distinct non-empty numbers are
				// joined with " , ". Groups with no number are skipped, and identical group
				// strings are then joined again. Groups ["1","1","2"], ["2"], ["1","2"] give "1 ,
				// 2", "2", "1 , 2", and the result is "1 , 2 , 2".
				this.Hattyumoto1.Value = string.Join(" , ", expenses.Where(x => x.Any(y => !string.IsNullOrEmpty(y.Hattyumoto1.Value))).Select(x => string.Join(" , ", x.Where(y => !string.IsNullOrEmpty(y.Hattyumoto1.Value)).Select(z => z.Hattyumoto1.Value).Distinct())).Distinct());
				this.Hattyumoto2.Value = string.Join(" , ", expenses.Where(x => x.Any(y => !string.IsNullOrEmpty(y.Hattyumoto2.Value))).Select(x => string.Join(" , ", x.Where(y => !string.IsNullOrEmpty(y.Hattyumoto2.Value)).Select(z => z.Hattyumoto2.Value).Distinct())).Distinct());
			}

			// 明細書の入力形式
			if (isHierarchicalType) {
				// This always overwrites the view type set by the constructor or by an earlier
				// import, so the most recent import decides it.
				this.DocumentViewType.StackViewType.Value = StackViewType.Lump;
			} else {
				this.DocumentViewType.StackViewType.Value = StackViewType.General;
			}

			// 固定レベル
			if (uchiwakeMaxLevel.HasValue) {
				// Only the upper bound is clamped: 9 becomes 6, while 0 or a negative value is
				// stored as given. A null level leaves the current fix level untouched.
				if (uchiwakeMaxLevel > 6) {
					uchiwakeMaxLevel = 6;
				}
				this.StackFixLevel.Value = uchiwakeMaxLevel.Value;
			}

			// Replaces the previous option object as a whole rather than merging it field by
			// field.
			this.ImportingOption = importingOption;

			// PDFのソース
			this.PDFSourceFilePaths.UnionWith(sourceFiles);
		}
		/// <summary>
		/// The prices a row read from a document may be matched to: the basic unit prices and the
		/// price tables that the accessors have loaded.
		/// </summary>
		public IEnumerable<IPDFCandidate> GetPDFCandidate() {
			return this.BasicUnitPriceAccessor.GetPDFCandidateBasicUnitPrices().Cast<IPDFCandidate>()
				.Concat(this.PriceTableAccessor.GetPDFCandidatePriceTables()).ToArray();
		}


		/// <param name="unitPriceKindManager"></param>
		/// <param name="businessClassificationType">業種</param>
		/// <param name="licenseDistrictCode">許可自治体コード</param>
		/// <param name="ordererCode">発注者コード</param>
		/// <param name="unitPriceDistrictCode">物価版住所コード</param>
		/// <param name="unitPriceYear">物価年</param>
		/// <param name="defaultStackViewType">スタック視覚化ドキュメントの型<see cref="StackViewType"/></param>
		/// <param name="defaultStackFixLevel">スタック計算式レベル</param>
		/// <param name="existsUnitPriceKindDB">積算条件たるデータベースに該当する単価種別が存在するか</param>
		/// <param name="isNeedToUpdateUnitPriceKind">単価種別DBのメンテナンスが必要であるか</param>
		public void ChangeUnitPriceKind(UnitPriceKindManager unitPriceKindManager, BusinessClassificationTypeElement businessClassificationType, LicenseDistrictCodeElement licenseDistrictCode, OrdererCodeElement ordererCode, UnitPriceDistrictCodeElement unitPriceDistrictCode, UnitPriceYearEntity unitPriceYear, StackViewType defaultStackViewType, int defaultStackFixLevel, bool existsUnitPriceKindDB, bool isNeedToUpdateUnitPriceKind) {
			// Replaces the pricing basis but keeps ConstructionName and ConstructionType, the
			// imported text fields and the stack nodes.
			this.StackFixLevel.Value = defaultStackFixLevel;
			this.ExistsUnitPriceKindDB.Value = existsUnitPriceKindDB;
			this.IsNeedToUpdateUnitPriceKind.Value = isNeedToUpdateUnitPriceKind;
			// Discards the previously loaded dynamic master data, so nothing loaded for the old
			// basis survives the switch.
			this.DynamicMasterData = new DynamicMasterDataEntity();
			this.BusinessClassificationType = businessClassificationType;
			this.LicenseDistrictCode = licenseDistrictCode;
			this.OrdererCode = ordererCode;
			this.UnitPriceDistrictCode = unitPriceDistrictCode;
			this.UnitPriceYear = unitPriceYear;
			this.DocumentViewType.StackViewType.Value = defaultStackViewType;
			unitPriceKindManager = new UnitPriceKindManager(this);
			// Runs after the business classification, district codes, orderer and year have been
			// reassigned. Any of these that the manager reads from this entity are therefore
			// already the new values.
			unitPriceKindManager.SetUnitPriceKind();
			// The new expense is built with the current one passed as its second argument. The old
			// instance is then replaced, so code still holding the earlier Expense reference keeps
			// the old object.
			this.Expense = new ExpenseEntity(this, this.Expense);

			// Fired last so that handlers observe the complete new state: basis, master data, unit
			// price kind and expense.
			this.UnitPriceChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// 書き込みの機能を持ったインターフェース通じで直接プロパティに書き込んでいるので
		/// Entityを求めたユーザが使ってるクラスが明示的に「loadしといて」とか「更新しといて」をしなければならない
		/// </summary>
		public void UserBasicUnitPriceAggregatesChangedInvoke() {
			// Needed when a caller changes the aggregate groups inside the stored sequence instead
			// of assigning a new one. The setter is bypassed in that case, so listeners learn of
			// the change only through this call.
			this.UserBasicUnitPriceAggregatesChanged?.Invoke(this, EventArgs.Empty);
		}
	}
}
