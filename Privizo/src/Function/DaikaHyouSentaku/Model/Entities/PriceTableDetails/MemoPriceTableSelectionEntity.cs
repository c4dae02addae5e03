/*
 * Builds a selection entry for a memo (remark) unit price from a basic unit price record, and
 * turns it into a MemoStackEntity. The main constructor copies the key values, works out the unit
 * price type against the construction's master data, fills in codes, remarks and default names,
 * and starts the entry with no status or errors. The copy constructor carries the keys and the
 * memo into a new instance. ResolveAsDocument gives that copy its locations from the construction
 * book before wrapping it, and ResolveAsStackEntity reuses the document result.
 */
using Privizo.Core.Elements;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Inheritences;
using Privizo.Core.Interfaces.PDFSource;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.Util;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.DBEntities;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases;
using Privizo.Function.DaikaHyouSentaku.Model.Managers;
using Privizo.Model.Location.Utilities;
using System;
using Privizo.Core.Entities.Location;

namespace Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails
{
    /// <summary>摘要単価系選択画面エンティティ。</summary>
    public class MemoPriceTableSelectionEntity : SystemUnitPricePriceTableSelectionEntity, ISystemUnitPriceStack
    {
        #region Public プロパティ

        /// <summary>PDF元情報。</summary>
        public IPDFSource PDFSource { get; set; }

        /// <summary>場所情報。</summary>
        public BasicUnitPriceLocationEntity Locations { get; set; }

        /// <summary>一般管理・経費年エレメント。</summary>
        public BasicUnitPriceYearElement BasicUnitPriceYear { get; private set; } = new BasicUnitPriceYearElement();

        /// <summary>一般管理・経費月エレメント。</summary>
        public BasicUnitPriceMonthElement BasicUnitPriceMonth { get; private set; } = new BasicUnitPriceMonthElement();

        /// <summary>一般管理・経費リビジョンエレメント。</summary>
        public BasicUnitPriceRevisionElement BasicUnitPriceRevision { get; private set; } = new BasicUnitPriceRevisionElement();

        /// <summary>一般管理・経費分類コードエレメント。</summary>
        public BasicUnitPriceCategoryCodeElement BasicUnitPriceCategoryCode { get; private set; } = new BasicUnitPriceCategoryCodeElement(string.Empty);

        /// <summary>一般管理・経費コードエレメント。</summary>
        public BasicUnitPriceCodeElement BasicUnitPriceCode { get; private set; } = new BasicUnitPriceCodeElement(string.Empty);

        /// <summary>一般管理・経費単価表種別エレメント。</summary>
        public BasicUnitPriceTypeElement BasicUnitPriceType { get; private set; } = new BasicUnitPriceTypeElement(0);

        /// <summary>一般管理・容易更新年月エレメント。</summary>
        public UpdateDateElement UpdateDate { get; set; } = new UpdateDateElement();

        #endregion

        #region コンストラクタ

        /// <summary>コンストラクタ。</summary>
        /// <param name="priceTableSelectionManager">単価表選択画面エンティティ。</param>
        /// <param name="basicUnitPriceData">一般管理・経費単価表データ。</param>
        /// <param name="unitPriceTableConstitution">単価表構成エンティティ。</param>
        public MemoPriceTableSelectionEntity(PriceTableSelectionManager priceTableSelectionManager, BasicUnitPriceData basicUnitPriceData, UnitPriceTableConstitutionEntity unitPriceTableConstitution)
            : base(priceTableSelectionManager, unitPriceTableConstitution)
        {
            #region 引数チェック

            // Only the data object itself is checked; its category, record and sub data are read
            // below without null checks.
            if (basicUnitPriceData == null)
            {
                throw new ArgumentNullException();
            }

            #endregion

            // Year, month, revision and category code come from the category, while the code and
            // type come from the unit price record itself.
            var category = basicUnitPriceData.Category;
            var basicUnitPrice = basicUnitPriceData.BasicUnitPriceDBEntity;
            var aggregateData = basicUnitPriceData.AggregateDBEntities;
            var basicUnitPriceSubData = basicUnitPriceData.BasicUnitPriceSubData;

            this.BasicUnitPriceYear.Value = category.BasicUnitPriceYear;
            this.BasicUnitPriceMonth.Value = category.BasicUnitPriceMonth;
            this.BasicUnitPriceRevision.Value = category.BasicUnitPriceRevision;
            this.BasicUnitPriceCategoryCode.Value = category.BasicUnitPriceCategoryCode;
            this.BasicUnitPriceCode.Value = basicUnitPrice.BasicUnitPriceCode;
            // The type is worked out from the record's aggregate category code and raw type
            // together with the construction's aggregate master data, not taken straight from the
            // record.
            this.BasicUnitPriceType.Value = BasicUnitPriceAggregateUtility.GetBasicUnitPriceType(
                basicUnitPrice.BasicUnitPriceAggregateCategoryCode,
                basicUnitPrice.BasicUnitPriceType,
                priceTableSelectionManager.Construction.DynamicMasterData.BasicUnitPriceAggregateMasterData);

            // A null display code becomes an empty string; the sub code is copied as it is.
            this.DisplayCode.Value = basicUnitPrice.BasicUnitPriceDisplayCode ?? string.Empty;
            this.DisplaySubCode.Value = basicUnitPriceSubData.BasicUnitPriceDisplaySubCode;

            // Remarks and Memo both start from the record's remarks text. Memo is copied again in
            // the copy constructor.
            this.Remarks.Value = basicUnitPrice.Remarks;
            this.Memo.Value = basicUnitPrice.Remarks;

            // The stack type is always Memo, whatever the record's type.
            this.stackType = new StackTypeElement(Privizo.Types.StackType.Memo);

            #region テキスト情報

            this.SetDefaultNames(basicUnitPrice);
            // Unlike machine operations, no name item is used here, so the name is always the
            // default built from the record.
            this.Name.Value = this.DefaultName;
            this.StandardName.Value = this.DefaultStandardName;
            this.Unit.Value = this.DefaultUnit;
            this.Summary.Value = this.DefaultSummary;

            #endregion

            // A new memo entry starts with an empty status and both error flags false.
            this.Status.Clear();

            this.HasError.Value = false;
            this.HasErrorOrWarning.Value = false;
        }

        /// <summary>コンストラクタ。継承先作成用。</summary>
        /// <param name="source">継承元エンティティ。</param>
        /// <param name="inheritItem">継承登録継承情報。</param>
        public MemoPriceTableSelectionEntity(MemoPriceTableSelectionEntity source, RegistrationInheritence inheritItem)
            : base(source, inheritItem)
        {
            // Only the keys, the type and the memo are copied here; the base copy constructor
            // handles the rest.
            this.BasicUnitPriceYear.Value = source.BasicUnitPriceYear.Value;
            this.BasicUnitPriceMonth.Value = source.BasicUnitPriceMonth.Value;
            this.BasicUnitPriceRevision.Value = source.BasicUnitPriceRevision.Value;
            this.BasicUnitPriceCategoryCode.Value = source.BasicUnitPriceCategoryCode.Value;
            this.BasicUnitPriceCode.Value = source.BasicUnitPriceCode.Value;
            this.BasicUnitPriceType.Value = source.BasicUnitPriceType.Value;
            this.Memo.Value = source.Memo.Value;
        }

        #endregion

        #region 参照解消処理

        /// <summary>ドキュメント化。</summary>
        /// <param name="inheritItem">登録継承情報。</param>
        /// <returns>ドキュメント化されたクラス。</returns>
        public override IBaseStack ResolveAsDocument(RegistrationInheritence inheritItem)
        {
            // The locations are set on a fresh copy, so this entity itself is never changed by
            // resolving.
            var source = new MemoPriceTableSelectionEntity(this, inheritItem);
            // If the manager or its construction is null, a plain Exception is thrown before any
            // location lookup.
            var constructionBook = this.PriceTableSelectionManager?.Construction ?? throw new Exception();
            source.Locations = LocationUtility.GetBasicUnitPriceLocation(constructionBook, source);

            return new MemoStackEntity(source);
        }

        /// <summary>登録用エンティティ化。</summary>
        /// <param name="inheritItem">登録継承情報。</param>
        /// <returns>登録用エンティティ化されたクラス。</returns>
        public override BaseStackEntity ResolveAsStackEntity(RegistrationInheritence inheritItem)
        {
            // This reuses the document result and throws a plain Exception when that result is not
            // a BaseStackEntity.
            return this.ResolveAsDocument(inheritItem) as BaseStackEntity ?? throw new Exception();
        }

        #endregion
    }


}
