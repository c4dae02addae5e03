/*
 * Keeps one open library per basic unit price table, keyed by year, month, revision and category
 * code, and sends each lookup to the library whose keys match the given category. The pool opens
 * every library in its constructor, finds one per call through GetDB, and disposes them all in
 * Dispose, so queries must finish before the pool is disposed. A full price lookup gathers the
 * price row and all its related rows into one BasicUnitPriceDBEntitySet. Hierarchy entities carry
 * tree node rows tagged with their table keys; a header entity joins one node with its optional
 * price data for search and display.
 */
using Privizo.Core.Entities;
using Privizo.Core.Entities.UnitPriceKind;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBLibraries;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Core.StackData
{
    /// <summary>
    /// 歩掛かり用の各基本単価表のDBコネクションプールを提供します。
    /// </summary>
    public sealed class BasicUnitPriceDBConnectionPool : IDisposable
    {
        /// <summary>
        /// 各基本単価表の区分とDBコネクションを取得します。
        /// </summary>
        private IEnumerable<(BasicUnitPriceCategoryEntity, BasicUnitPriceCommonDBLibrary)> Connections { get; }

        /// <summary>
        /// <see cref="BasicUnitPriceDBConnectionPool"/> の新しいインスタンスを生成します。
        /// </summary>
        public BasicUnitPriceDBConnectionPool(IEnumerable<BasicUnitPriceUnitPriceKindEntity> basicUnitPriceUnitPriceKinds)
        {
            // nullチェック
            if (basicUnitPriceUnitPriceKinds == null) throw new ArgumentNullException();

            // Each pair keeps the key entity next to its library, so GetDB can match on the four
            // key parts without asking the library.
            var connections = new List<(BasicUnitPriceCategoryEntity, BasicUnitPriceCommonDBLibrary)>();

            // Every kind opens its own library, even when two kinds have the same four keys; GetDB
            // then always returns the first pair that matches, and Dispose still disposes both.
            foreach (var basicUnitPriceUnitPriceKind in basicUnitPriceUnitPriceKinds)
            {
                // The category entity is built from the Value of each key part of the kind, so the
                // keys GetDB compares come from the kind, not from the library.
                var category = new BasicUnitPriceCategoryEntity(
                    basicUnitPriceUnitPriceKind.BasicUnitPriceYear.Value,
                    basicUnitPriceUnitPriceKind.BasicUnitPriceMonth.Value,
                    basicUnitPriceUnitPriceKind.BasicUnitPriceRevision.Value,
                    basicUnitPriceUnitPriceKind.BasicUnitPriceCategoryCode.Value);
                // The library is opened with the same four keys as the category beside it, so a
                // pair always points at the table its key describes.
                var db = new BasicUnitPriceCommonDBLibrary(category.BasicUnitPriceYear, category.BasicUnitPriceMonth, category.BasicUnitPriceRevision, category.BasicUnitPriceCategoryCode);

                // Neither tuple item is ever null here, because both are created with new; GetDB
                // relies on this to tell a miss apart from a match.
                connections.Add((category, db));
            }

            // The list is copied to an array, so the set of pairs is fixed once the constructor
            // returns.
            this.Connections = connections.ToArray();
        }

        /// <summary>
        /// Returns an empty sequence, not null, when no open table matches the category, so callers
        /// can enumerate the result without checking it.
        /// </summary>
        public IEnumerable<BasicUnitPriceHierarchyDBEntity> SelectAllHierarchies(BasicUnitPriceCategoryEntity category)
        {
            // With an empty pool GetDB never runs its key comparison, so a null category then
            // gives an empty result instead of an exception.
            var db = GetDB(category);
            if (db == null) return Enumerable.Empty<BasicUnitPriceHierarchyDBEntity>();

            return db.SelectAllHierarchies();
        }

        /// <summary>
        /// Like SelectAllHierarchies, an unknown category gives an empty sequence rather than null.
        /// </summary>
        public IEnumerable<BasicUnitPriceExtensionDBEntity> SelectAllBasicUnitPrices(BasicUnitPriceCategoryEntity category)
        {
            var db = GetDB(category);
            if (db == null) return Enumerable.Empty<BasicUnitPriceExtensionDBEntity>();

            return db.SelectAllBasicUnitPrices();
        }

        /// <summary>
        /// Returns null in two cases: no open table matches the category, or the table has no price
        /// row for the code; callers must check for both.
        /// </summary>
        public BasicUnitPriceDBEntitySet SelectBasicUnitPrice(BasicUnitPriceCategoryEntity category, string basicUnitPriceCode)
        {
            var db = GetDB(category);
            if (db == null) return null;

            // The work is handed to the static overload, so this method adds only the
            // category-to-library lookup.
            return SelectBasicUnitPrice(db, basicUnitPriceCode);
        }

        /// <summary>
        /// Static so that a caller already holding a library can build the full set without a pool;
        /// every related table is queried by the same price code.
        /// </summary>
        public static BasicUnitPriceDBEntitySet SelectBasicUnitPrice(BasicUnitPriceCommonDBLibrary db, string basicUnitPriceCode)
        {
            // This row can be null for an unknown code, which is why the aggregate match below
            // uses the null-conditional operator.
            var basicUnitPrice = db.SelectBasicUnitPrice(basicUnitPriceCode);
            var aggregates = db.SelectAggregates(basicUnitPriceCode);
            var corrections = db.SelectCorrections(basicUnitPriceCode);

            // All price-to-aggregate links in the table are read, then the one for this price is
            // chosen in memory.
            var basicUnitPriceToAggregates = db.SelectBasicUnitPriceToAggregates();
            // Picks the first link whose aggregate category code equals the price's; when the
            // price row is null, the comparison is against null, and when nothing matches, the
            // link is null, which the set accepts.
            var basicUnitPriceToAggregate = basicUnitPriceToAggregates.FirstOrDefault(x => x.BasicUnitPriceAggregateCategoryCode == basicUnitPrice?.BasicUnitPriceAggregateCategoryCode);

            // The sundry expense rate and the site closing correction are single rows that may be
            // null; the set constructor stores them without a check.
            var sundryExpenseRate = db.SelectSundryExpenseRate(basicUnitPriceCode);
            // These four collection results must be non-null, because the set constructor throws
            // ArgumentNullException for a null collection.
            var unitConversions = db.SelectUnitConversions(basicUnitPriceCode);
            var additionRates = db.SelectBasicUnitPriceAdditionRates(basicUnitPriceCode);
            var coefficients = db.SelectBasicUnitPriceCoefficients(basicUnitPriceCode);
            var siteClosingCorrection = db.SelectMarketUnitPriceSiteClosingCorrection(basicUnitPriceCode);
            // The null check below comes after every query, so all of them run even when the price
            // row is missing.
            var standardUnitPrices = db.SelectStandardUnitPrices(basicUnitPriceCode);

            // 見つからない場合
            if (basicUnitPrice == null) return null;

            // At this point the price row is known to be non-null, which satisfies the first
            // required argument of the set.
            return new BasicUnitPriceDBEntitySet(
                basicUnitPrice, aggregates, corrections, basicUnitPriceToAggregate,
                sundryExpenseRate, unitConversions, additionRates, coefficients,
                siteClosingCorrection, standardUnitPrices);
        }

        /// <summary>
        /// Thin static pass-throughs that let a caller holding a library read only the aggregates
        /// or only the corrections for a code, without building a full set.
        /// </summary>
        public static IEnumerable<ExpenseKindAggregateSettingDBEntity> SelectBasicUnitPriceExpenseKindAggregates(BasicUnitPriceCommonDBLibrary db, string basicUnitPriceCode)
        {
            return db.SelectAggregates(basicUnitPriceCode);
        }

        public static IEnumerable<BasicUnitPriceToCorrectionDBEntity> SelectBasicUnitPriceCorrections(BasicUnitPriceCommonDBLibrary db, string basicUnitPriceCode)
        {
            return db.SelectCorrections(basicUnitPriceCode);
        }


        /// <summary>
        /// Returns null when no pair matches; a null category throws NullReferenceException inside
        /// the key comparison whenever the pool is not empty.
        /// </summary>
        private BasicUnitPriceCommonDBLibrary GetDB(BasicUnitPriceCategoryEntity category)
        {
            // The pairs are value tuples, so FirstOrDefault returns default (null, null) on a miss
            // instead of throwing; a match needs all four keys equal, with the strings compared by
            // value.
            var (Category, dataBase) = Connections.FirstOrDefault(x =>
                x.Item1.BasicUnitPriceYear == category.BasicUnitPriceYear &&
                x.Item1.BasicUnitPriceMonth == category.BasicUnitPriceMonth &&
                x.Item1.BasicUnitPriceRevision == category.BasicUnitPriceRevision &&
                x.Item1.BasicUnitPriceCategoryCode == category.BasicUnitPriceCategoryCode);

            // Stored pairs never hold nulls, so both items being null can only mean no match; for
            // example, a category with the right year but a different revision falls here.
            if (Category == null && dataBase == null)
            {
                return null;
            }
            // On a match the library is returned as stored, without being reopened.
            return dataBase;
        }


        /// <summary>
        /// The pool owns every library it opened, so it disposes them all; after this, the Select
        /// methods still find libraries through GetDB but get disposed ones.
        /// </summary>
        public void Dispose()
        {
            foreach (var (_, database) in this.Connections)
            {
                database.Dispose();
            }
        }
    }

    /// <summary>
    /// Groups the price row with all its related rows for one price code; the price row and the
    /// collections are required, while the aggregate link, sundry expense rate and site closing
    /// correction are optional.
    /// </summary>
    public class BasicUnitPriceDBEntitySet
    {
        public BasicUnitPriceExtensionDBEntity BasicUnitPriceExtension { get; }
        public IEnumerable<ExpenseKindAggregateSettingDBEntity> ExpenseKindAggregates { get; }
        public IEnumerable<BasicUnitPriceToCorrectionDBEntity> BasicUnitPriceToCorrections { get; }
        /// <summary>
        /// May be null when the table has no link for the price's aggregate category code.
        /// </summary>
        public BasicUnitPriceToAggregateDBEntity BasicUnitPriceToAggregate { get; }
        /// <summary>
        /// May be null; nothing in the constructor checks it.
        /// </summary>
        public SundryExpenseRateDBEntity SundryExpenseRate { get; }
        public IEnumerable<BasicUnitPriceUnitConversionDBEntity> UnitConversions { get; }
        public IEnumerable<BasicUnitPriceAdditionRateDBEntity> AdditionRates { get; }
        public IEnumerable<BasicUnitPriceCoefficientDBEntity> Coefficients { get; }
        /// <summary>
        /// May be null; nothing in the constructor checks it.
        /// </summary>
        public MarketUnitPriceSiteClosingCorrectionDBEntity MarketUnitPriceSiteClosingCorrection { get; }
        public IEnumerable<StandardUnitPriceDBEntity> StandardUnitPrices { get; }

        public BasicUnitPriceDBEntitySet(BasicUnitPriceExtensionDBEntity basicUnitPriceExtension, IEnumerable<ExpenseKindAggregateSettingDBEntity> expenseKindAggregates, IEnumerable<BasicUnitPriceToCorrectionDBEntity> basicUnitPriceToCorrections, BasicUnitPriceToAggregateDBEntity basicUnitPriceToAggregate, SundryExpenseRateDBEntity sundryExpenseRate, IEnumerable<BasicUnitPriceUnitConversionDBEntity> unitConversions, IEnumerable<BasicUnitPriceAdditionRateDBEntity> additionRates, IEnumerable<BasicUnitPriceCoefficientDBEntity> coefficients, MarketUnitPriceSiteClosingCorrectionDBEntity marketUnitPriceSiteClosingCorrection, IEnumerable<StandardUnitPriceDBEntity> standardUnitPrices)
        {
            // Required members throw ArgumentNullException when null, so a set that exists always
            // has a price row and non-null collections, which may still be empty.
            this.BasicUnitPriceExtension = basicUnitPriceExtension ?? throw new ArgumentNullException();
            this.ExpenseKindAggregates = expenseKindAggregates ?? throw new ArgumentNullException();
            this.BasicUnitPriceToCorrections = basicUnitPriceToCorrections ?? throw new ArgumentNullException();
            // No null check here, because SelectBasicUnitPrice passes null when FirstOrDefault
            // finds no matching link.
            this.BasicUnitPriceToAggregate = basicUnitPriceToAggregate;
            this.SundryExpenseRate = sundryExpenseRate;
            this.UnitConversions = unitConversions ?? throw new ArgumentNullException();
            this.AdditionRates = additionRates ?? throw new ArgumentNullException();
            this.Coefficients = coefficients ?? throw new ArgumentNullException();
            this.MarketUnitPriceSiteClosingCorrection = marketUnitPriceSiteClosingCorrection;
            this.StandardUnitPrices = standardUnitPrices ?? throw new ArgumentNullException();
        }
    }

    /// <summary>
    /// 基本単価（検索向け簡易情報）のエンティティクラスを提供します。
    /// </summary>
    public class BasicUnitPriceHeaderEntity
        : IPDFCandidate
        , IUnitPriceChangeCandidate
        , IKeywordComplementItem
        , ICrossSearchItem
    {
        /// <summary>
        /// 単価を取得します。
        /// </summary>
        private readonly decimal sourceunitprice;

        /// <summary>
        /// 単価を取得します。
        /// </summary>
        private readonly decimal unitprice;

        /// <summary>
        /// 率を取得します。
        /// </summary>
        private readonly decimal rate;

        /// <summary>
        /// 基本単価表階層のカテゴリー種別を取得します。
        /// </summary>
        public BasicUnitPriceHierarchyCategoryType HierarchyCategoryType { get; }

        /// <summary>
        /// 基本単価表の適用年を取得します。
        /// </summary>
        public string BasicUnitPriceYear { get; }

        /// <summary>
        /// 基本単価表の適用月を取得します。
        /// </summary>
        public string BasicUnitPriceMonth { get; }

        /// <summary>
        /// 基本単価表のリビジョンを取得します。
        /// </summary>
        public short BasicUnitPriceRevision { get; }

        /// <summary>
        /// 基本単価表の区分コードを取得します。<br />
        /// このプロパティに意味はありません。<br />
        /// あくまで読み込む際のキーとして使用します。
        /// </summary>
        public string BasicUnitPriceCategoryCode { get; }

        /// <summary>
        /// ノード番号を取得します。
        /// </summary>
        public long Node { get; }

        /// <summary>
        /// 親ノード番号を取得します。
        /// </summary>
        public long ParentNode { get; }

        /// <summary>
        /// 要素種別を取得します。
        /// </summary>
        public BasicUnitPriceElementType ElementType { get; }

        /// <summary>
        /// 区分(階層)コードを取得します。
        /// </summary>
        public string CategoryCode { get; }

        /// <summary>
        /// 区分(階層)名称を取得します。
        /// </summary>
        public string CategoryName { get; }

        /// <summary>
        /// 基本単価コードを取得します。
        /// </summary>
        public string BasicUnitPriceCode { get; }

        /// <summary>
        /// 階層の表示順 (ノードの表示順) を取得します。
        /// </summary>
        public long HierarchyDisplayOrder { get; }

        /// <summary>
        /// 基本データが取得できたかどうかを表したブール値を取得します。
        /// </summary>
        public bool HasBasicUnitPriceData { get; }

        /// <summary>
        /// 表示コードを取得します。<br />
        /// 見積書にこれを出力する場合があります。
        /// </summary>
        public string DisplayCode { get; }

        /// <summary>
        /// 表示サブコードを取得します。<br />
        /// 見積書にこれを出力する場合があります。
        /// </summary>
        public string DisplaySubCode { get; }

        /// <summary>
        /// 名称を取得します。
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// フリガナを取得します。
        /// </summary>
        public string NameKana { get; }

        /// <summary>
        /// 別名を取得します。
        /// </summary>
        public string NameAlias { get; }

        /// <summary>
        /// 規格(摘要)を取得します。
        /// </summary>
        public string StandardName { get; }

        /// <summary>
        /// 材料区分コードを取得します。
        /// </summary>
        public string AggregateCategoryCode { get; }

        /// <summary>
        /// 基本単価タイプを取得します。
        /// </summary>
        public BasicUnitPriceType BasicUnitPriceType { get; }

        /// <summary>
        /// 現場閉所補正率の対象外かどうかを取得または設定します。
        /// </summary>
        public bool IsNotSiteClosingCorrectionTarget { get; set; }

        /// <summary>
        /// 基本単価の表示順を取得します。
        /// </summary>
        public long BasicUnitPriceDisplayOrder { get; }

        /// <summary>
        /// 単位を取得します。
        /// </summary>
        public string Unit { get; }

        /// <summary>
        /// 単価を取得します。
        /// </summary>
        public decimal SourceUnitPrice { get { return this.sourceunitprice; } }

        /// <summary>
        /// 単価を取得します。
        /// </summary>
        public decimal UnitPrice { get { return this.unitprice; } }

        /// <summary>
        /// 単価種別を取得します。
        /// </summary>
        public UnitPriceType UnitPriceType { get; }

        /// <summary>
        /// 更新日を取得します。
        /// </summary>
        public DateTime UpdateDate { get; }

        /// <summary>
        /// 備考を取得。
        /// </summary>
        public string Remarks { get; }

        /// <summary>
        /// 摘要を取得。
        /// </summary>
        public string Document { get; }

        /// <summary>
        /// 選択用単価を取得。
        /// </summary>
        public string SelectionUnitPrice { get; }

        /// <summary>
        /// 率を取得します。
        /// </summary>
        public decimal Rate { get { return this.rate; } }

        /// <summary>
        /// 丸設定を取得します。
        /// </summary>
        public Entities.StackRoundSetting.BasicUnitPriceStackRoundSettingEntity RoundSetting { get; }

        /// <summary>
        /// 元となった基本単価（一時表）を取得します。<br />
        /// 基本単価情報が保存されていない場合は null を返します。
        /// </summary>
        public BasicUnitPriceInformationEntity BasicUnitPriceInformation { get; }

        /// <summary>
        /// 表示余情報の種類を取得します。
        /// </summary>
        public KeywordComplementItemKindType Kind
        {
            // Chooses the item kind in two steps: the hierarchy category type decides first, and
            // only for other category types does the basic unit price type decide.
            get
            {
                switch (this.HierarchyCategoryType)
                {
                    // For example, a header whose node comes from an Aggregate category reports
                    // Aggregate whatever its price type is.
                    case BasicUnitPriceHierarchyCategoryType.Aggregate: return KeywordComplementItemKindType.Aggregate;
                    case BasicUnitPriceHierarchyCategoryType.BasicUnitPrice: return KeywordComplementItemKindType.BasicUnitPrice;
                    // For category types other than Aggregate and BasicUnitPrice, the price type
                    // is checked next; a header without price data has type Invalid and so reports
                    // Other.
                    default:
                        switch (this.BasicUnitPriceType)
                        {
                            // The two aggregate coefficient types and the four sundry types all
                            // map to StandardAggregateBasicUnitPrice; for example,
                            // SundryLaborBasicUnitPrice gives StandardAggregateBasicUnitPrice.
                            case BasicUnitPriceType.AggregateCoefficientBasicUnitPrice: return KeywordComplementItemKindType.StandardAggregateBasicUnitPrice;
                            case BasicUnitPriceType.AggregateCoefficientSundryBasicUnitPrice: return KeywordComplementItemKindType.StandardAggregateBasicUnitPrice;
                            case BasicUnitPriceType.SundryLaborBasicUnitPrice: return KeywordComplementItemKindType.StandardAggregateBasicUnitPrice;
                            case BasicUnitPriceType.SundryMachineBasicUnitPrice: return KeywordComplementItemKindType.StandardAggregateBasicUnitPrice;
                            case BasicUnitPriceType.SundrySafetyMeasureBasicUnitPrice: return KeywordComplementItemKindType.StandardAggregateBasicUnitPrice;
                            case BasicUnitPriceType.SundrySecurityProvisionBasicUnitPrice: return KeywordComplementItemKindType.StandardAggregateBasicUnitPrice;
                            // Any price type not listed above, Invalid included, reports Other.
                            default: return KeywordComplementItemKindType.Other;
                        }
                }
            }
        }

        /// <summary>
        /// 項目コードを取得します。
        /// </summary>
        public string Code
        {
            get
            {
                // The price code is never null, because both hierarchy constructors replace a null
                // code with an empty string; a category node may therefore have an empty code.
                return this.BasicUnitPriceCode;
            }
        }

        /// <summary>
        /// <see cref="BasicUnitPriceHeaderEntity" /> の新しいインスタンスを生成します。
        /// </summary>
        public BasicUnitPriceHeaderEntity(
            BasicUnitPriceHierarchyInformationEntity hierarchy,
            BasicUnitPriceInformationEntity basicUnitPrice)
        {
            // nullチェック
            if (hierarchy == null) throw new ArgumentNullException();

            // Key and tree fields always come from the hierarchy node, so a header exists even
            // when no price row is given; only the fields from the price depend on the branch
            // below.
            this.HierarchyCategoryType = hierarchy.BasicUnitPriceHierarchyCategoryType;
            this.BasicUnitPriceYear = hierarchy.BasicUnitPriceYear;
            this.BasicUnitPriceMonth = hierarchy.BasicUnitPriceMonth;
            this.BasicUnitPriceRevision = hierarchy.BasicUnitPriceRevision;
            this.BasicUnitPriceCategoryCode = hierarchy.BasicUnitPriceCategoryCode;
            this.Node = hierarchy.Node;
            this.ParentNode = hierarchy.ParentNode;
            this.ElementType = hierarchy.ElementType;
            this.CategoryCode = hierarchy.CategoryCode;
            this.CategoryName = hierarchy.CategoryName;
            this.BasicUnitPriceCode = hierarchy.BasicUnitPriceCode;
            this.HierarchyDisplayOrder = hierarchy.DisplayOrder;

            // 基本単価があるかどうか
            if (basicUnitPrice != null)
            {
                // The flag records that price data was given, so callers can tell a price leaf
                // from a bare node, whose fields are all set to defaults.
                this.HasBasicUnitPriceData = true;
                // Only the display code is coalesced to empty; the other strings copied in this
                // branch keep whatever the price information holds, null included.
                this.DisplayCode = basicUnitPrice.DisplayCode ?? string.Empty;
                this.DisplaySubCode = basicUnitPrice.DisplaySubCode;
                this.Name = basicUnitPrice.Name;
                this.NameKana = basicUnitPrice.NameKana;
                this.NameAlias = basicUnitPrice.NameAlias;
                this.StandardName = basicUnitPrice.StandardName;
                this.AggregateCategoryCode = basicUnitPrice.AggregateCategoryCode;
                this.BasicUnitPriceType = basicUnitPrice.BasicUnitPriceType;
                // This is the only settable member of the header; its first value is copied from
                // the price information, or set to false when there is none.
                this.IsNotSiteClosingCorrectionTarget = basicUnitPrice.IsNotSiteClosingCorrectionTarget;
                this.BasicUnitPriceDisplayOrder = basicUnitPrice.DisplayOrder;
                this.Unit = basicUnitPrice.Unit;
                this.sourceunitprice = basicUnitPrice.SourceUnitPrice;
                this.unitprice = basicUnitPrice.UnitPrice;
                this.UnitPriceType = basicUnitPrice.UnitPriceType;
                this.UpdateDate = basicUnitPrice.UpdateDate;
                this.Remarks = basicUnitPrice.Remarks;
                this.Document = basicUnitPrice.Document;
                this.SelectionUnitPrice = basicUnitPrice.SelectionUnitPrice;
                this.rate = basicUnitPrice.Rate;
                this.RoundSetting = basicUnitPrice.RoundSetting;
                // The price information is kept by reference, so the header and its source share
                // one object.
                this.BasicUnitPriceInformation = basicUnitPrice;
            }
            else
            {
                // Without price data every string becomes empty rather than null, every number 0,
                // the types Invalid, the update date DateTime.MinValue, and the round setting and
                // source null.
                this.HasBasicUnitPriceData = false;
                this.DisplayCode = string.Empty;
                this.DisplaySubCode = string.Empty;
                this.Name = string.Empty;
                this.NameKana = string.Empty;
                this.NameAlias = string.Empty;
                this.StandardName = string.Empty;
                this.AggregateCategoryCode = string.Empty;
                // Invalid here is what makes Kind fall through to Other for category types that
                // are not Aggregate or BasicUnitPrice.
                this.BasicUnitPriceType = BasicUnitPriceType.Invalid;
                this.IsNotSiteClosingCorrectionTarget = false;
                this.BasicUnitPriceDisplayOrder = 0;
                this.Unit = string.Empty;
                this.sourceunitprice = 0;
                this.unitprice = 0;
                this.UnitPriceType = UnitPriceType.Invalid;
                this.UpdateDate = DateTime.MinValue;
                this.Remarks = string.Empty;
                this.Document = string.Empty;
                this.SelectionUnitPrice = string.Empty;
                this.rate = 0;
                this.RoundSetting = null;
                this.BasicUnitPriceInformation = null;
            }
        }
    }

    /// <summary>
    /// <seealso cref="BasicUnitPriceHeaderEntity"/> の比較クラスを提供します。
    /// </summary>
    public class BasicUnitPriceHeaderEqualityComparer : IEqualityComparer<BasicUnitPriceHeaderEntity>
    {
        /// <summary>
        /// 指定したオブジェクトが等しいかどうかを判定します。
        /// </summary>
        public bool Equals(BasicUnitPriceHeaderEntity x, BasicUnitPriceHeaderEntity y)
        {
            // Equality is by price code alone, so headers from different years, revisions or
            // tables with the same code count as equal; both arguments must be non-null.
            return x.BasicUnitPriceCode == y.BasicUnitPriceCode;
        }

        /// <summary>
        /// 指定したオブジェクトのハッシュ値を取得します。
        /// </summary>
        public int GetHashCode(BasicUnitPriceHeaderEntity obj)
        {
            // The hash uses the same single field as Equals, as a hash set needs; the code is
            // never null for headers built from the shown hierarchy constructors.
            return obj.BasicUnitPriceCode.GetHashCode();
        }
    }

    /// <summary>
    /// 基本単価表カテゴリー情報のエンティティクラスを提供します。
    /// </summary>
    public class BasicUnitPriceHierarchyCategoryEntity
    {
        /// <summary>
        /// 基本単価表階層のカテゴリー種別を取得します。
        /// </summary>
        public BasicUnitPriceHierarchyCategoryType BasicUnitPriceHierarchyCategoryType { get; }

        /// <summary>
        /// 基本単価表の適用年を取得します。
        /// </summary>
        public string BasicUnitPriceYear { get; }

        /// <summary>
        /// 基本単価表の適用月を取得します。
        /// </summary>
        public string BasicUnitPriceMonth { get; }

        /// <summary>
        /// 基本単価表のリビジョンを取得します。
        /// </summary>
        public short BasicUnitPriceRevision { get; }

        /// <summary>
        /// 基本単価表の区分コードを取得します。<br />
        /// このプロパティに意味はありません。<br />
        /// あくまで読み込む際のキーとして使用します。
        /// </summary>
        public string BasicUnitPriceCategoryCode { get; }

        /// <summary>
        /// 基本単価表の区分名称を取得します。<br />
        /// このプロパティに意味はありません。<br />
        /// ユーザーに表示したり、見積書に印刷したりするためのものです。
        /// </summary>
        public string BasicUnitPriceCategoryName { get; }

        /// <summary>
        /// 現場閉所補正係数を取得します。
        /// </summary>
        public IEnumerable<MarketUnitPriceSiteClosingCoefficientInfo> MarketUnitPriceSiteClosingCoefficients { get; }

        /// <summary>
        /// <see cref="BasicUnitPriceHierarchyCategoryEntity"/> の新しいインスタンスを生成します。
        /// </summary>
        public BasicUnitPriceHierarchyCategoryEntity(BasicUnitPriceHierarchyCategoryType type, BasicUnitPriceCategoryEntity category, string categoryName, IEnumerable<MarketUnitPriceSiteClosingCoefficientInfo> marketUnitPriceSiteClosingCoefficients)
        {
            // Category, name and coefficients are required; a null for any of them throws
            // ArgumentNullException, so the coefficient collection is never null, though it may be
            // empty.
            if (category == null) throw new ArgumentNullException();

            this.BasicUnitPriceHierarchyCategoryType = type;
            // The four table keys are copied from the category, so this entity can be matched to a
            // pool connection by the same keys GetDB compares.
            this.BasicUnitPriceYear = category.BasicUnitPriceYear;
            this.BasicUnitPriceMonth = category.BasicUnitPriceMonth;
            this.BasicUnitPriceRevision = category.BasicUnitPriceRevision;
            this.BasicUnitPriceCategoryCode = category.BasicUnitPriceCategoryCode;
            this.BasicUnitPriceCategoryName = categoryName ?? throw new ArgumentNullException();
            this.MarketUnitPriceSiteClosingCoefficients = marketUnitPriceSiteClosingCoefficients ?? throw new ArgumentNullException();
        }
    }

    /// <summary>
    /// 基本単価（ツリー元情報）のエンティティクラスを提供します。
    /// </summary>
    public class BasicUnitPriceHierarchyInformationEntity
    {
        /// <summary>
        /// 基本単価表階層のカテゴリー種別を取得します。
        /// </summary>
        public BasicUnitPriceHierarchyCategoryType BasicUnitPriceHierarchyCategoryType { get; }

        /// <summary>
        /// 基本単価表の適用年を取得します。
        /// </summary>
        public string BasicUnitPriceYear { get; }

        /// <summary>
        /// 基本単価表の適用月を取得します。
        /// </summary>
        public string BasicUnitPriceMonth { get; }

        /// <summary>
        /// 基本単価表のリビジョンを取得します。
        /// </summary>
        public short BasicUnitPriceRevision { get; }

        /// <summary>
        /// 基本単価表の区分コードを取得します。<br />
        /// このプロパティに意味はありません。<br />
        /// あくまで読み込む際のキーとして使用します。
        /// </summary>
        public string BasicUnitPriceCategoryCode { get; }

        /// <summary>
        /// ノード番号を取得します。
        /// </summary>
        public long Node { get; }

        /// <summary>
        /// 親ノード番号を取得します。
        /// </summary>
        public long ParentNode { get; }

        /// <summary>
        /// 要素種別を取得します。
        /// </summary>
        public BasicUnitPriceElementType ElementType { get; }

        /// <summary>
        /// 区分(階層)コードを取得します。
        /// </summary>
        public string CategoryCode { get; }

        /// <summary>
        /// 区分(階層)名称を取得します。
        /// </summary>
        public string CategoryName { get; }

        /// <summary>
        /// 基本単価コードを取得します。
        /// </summary>
        public string BasicUnitPriceCode { get; }

        /// <summary>
        /// 階層の表示順 (ノードの表示順) を取得します。
        /// </summary>
        public long DisplayOrder { get; }

        /// <summary>
        /// <see cref="BasicUnitPriceHierarchyInformationEntity" /> の新しいインスタンスを生成します。
        /// </summary>
        public BasicUnitPriceHierarchyInformationEntity(BasicUnitPriceHierarchyCategoryType type, BasicUnitPriceCategoryEntity category, BasicUnitPriceHierarchyDBEntity value)
        {
            // nullチェック
            if (category == null) throw new ArgumentNullException();
            // Both the category and the database row are required; the keys come from the category
            // and the tree data from the row.
            if (value == null) throw new ArgumentNullException();

            this.BasicUnitPriceHierarchyCategoryType = type;
            this.BasicUnitPriceYear = category.BasicUnitPriceYear;
            this.BasicUnitPriceMonth = category.BasicUnitPriceMonth;
            this.BasicUnitPriceRevision = category.BasicUnitPriceRevision;
            this.BasicUnitPriceCategoryCode = category.BasicUnitPriceCategoryCode;
            // Node and ParentNode are copied unchanged, so the tree is rebuilt from these numbers
            // by whatever reads them.
            this.Node = value.Node;
            this.ParentNode = value.ParentNode;
            // The stored element type is converted through ToEnum, with
            // BasicUnitPriceElementType.Invalid passed as its default argument.
            this.ElementType = value.ElementType.ToEnum(BasicUnitPriceElementType.Invalid);
            // Null codes and names from the row become empty strings, so the header and the
            // comparer built from this entity never meet a null code.
            this.CategoryCode = value.CategoryCode ?? string.Empty;
            this.CategoryName = value.CategoryName ?? string.Empty;
            this.BasicUnitPriceCode = value.BasicUnitPriceCode ?? string.Empty;
            // The display order is the node's order within the tree, which the header stores as
            // HierarchyDisplayOrder, kept apart from the price's own display order.
            this.DisplayOrder = value.DisplayOrder;
        }

        /// <summary>
        /// <see cref="BasicUnitPriceHierarchyInformationEntity" /> の新しいインスタンスを生成します。
        /// </summary>
        public BasicUnitPriceHierarchyInformationEntity(BasicUnitPriceHierarchyCategoryType type, BasicUnitPriceCategoryEntity category, long node, long parentNode, BasicUnitPriceElementType elementType, string categoryCode, string categoryName, string basicUnitPriceCode, long displayOrder)
        {
            // nullチェック
            if (category == null) throw new ArgumentNullException();

            // This overload takes the node values directly instead of a database row, but applies
            // the same key copying and the same null-to-empty rule for strings.
            this.BasicUnitPriceHierarchyCategoryType = type;
            this.BasicUnitPriceYear = category.BasicUnitPriceYear;
            this.BasicUnitPriceMonth = category.BasicUnitPriceMonth;
            this.BasicUnitPriceRevision = category.BasicUnitPriceRevision;
            this.BasicUnitPriceCategoryCode = category.BasicUnitPriceCategoryCode;
            this.Node = node;
            this.ParentNode = parentNode;
            // The element type is stored as given, with no conversion, unlike the row-based
            // overload.
            this.ElementType = elementType;
            // The coalescing matches the other overload, so entities from either constructor keep
            // the same rule that their strings are never null.
            this.CategoryCode = categoryCode ?? string.Empty;
            this.CategoryName = categoryName ?? string.Empty;
            this.BasicUnitPriceCode = basicUnitPriceCode ?? string.Empty;
            this.DisplayOrder = displayOrder;
        }
    }
}
