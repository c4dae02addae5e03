/*
 * Builds a selectable system unit-price item from a basic-unit-price data bundle and records which
 * constitution sequences of its parent price table fall under its aggregate number. The main
 * constructor splits the bundle into category, price record, aggregate rows and sub data. It
 * copies the key and display fields and resolves the type through the construction's aggregate
 * master data. It then asks the stack manager for expense aggregates and reads the parent's
 * constitution aggregates by the parent's stack type. The copy constructor leaves the common parts
 * to the base and copies the basic-unit-price values from an existing entity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.Core.Entities;
using Privizo.Core.Entities.Location;
using Privizo.Core.Inheritences;
using Privizo.Core.Interfaces.PDFSource;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.StackData;
using Privizo.Core.Util;
using Privizo.Core.Elements;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.DBEntities;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases;
using Privizo.Function.DaikaHyouSentaku.Model.Managers;
using Privizo.SQLite.DBEntities;
using Privizo.Function.DaikaHyouSentaku.Model.DbModel;
using Privizo.Types;

namespace Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails
{
    /// <summary>
    /// システム単価計算選択エンティティ
    /// </summary>
    /// <remarks>
    /// システム単価要素を含んだエンティティ
    /// </remarks>
    public abstract class SystemUnitPriceCalculateSelectionEntity : SystemUnitPricePriceTableSelectionEntity, ISystemUnitPriceCalculateStack
    {
        #region プロパティ

        /// <summary>
        /// PDF出力設定情報取得
        /// </summary>
        public IPDFSource PDFSource { get; }

        /// <summary>
        /// 位置情報取得/設定
        /// </summary>
        public BasicUnitPriceLocationEntity Locations { get; set; }

        /// <summary>
        /// 基本単価年度取得
        /// </summary>
        public BasicUnitPriceYearElement BasicUnitPriceYear { get; } = new BasicUnitPriceYearElement();

        /// <summary>
        /// 基本単価月取得
        /// </summary>
        public BasicUnitPriceMonthElement BasicUnitPriceMonth { get; } = new BasicUnitPriceMonthElement();

        /// <summary>
        /// 基本単価改訂取得
        /// </summary>
        public BasicUnitPriceRevisionElement BasicUnitPriceRevision { get; } = new BasicUnitPriceRevisionElement();

        /// <summary>
        /// 基本単価大分類コード取得
        /// </summary>
        public BasicUnitPriceCategoryCodeElement BasicUnitPriceCategoryCode { get; } = new BasicUnitPriceCategoryCodeElement();

        /// <summary>
        /// 基本単価コード取得
        /// </summary>
        public BasicUnitPriceCodeElement BasicUnitPriceCode { get; } = new BasicUnitPriceCodeElement();

        /// <summary>
        /// 基本単価タイプ取得
        /// </summary>
        public BasicUnitPriceTypeElement BasicUnitPriceType { get; } = new BasicUnitPriceTypeElement();

        /// <summary>
        /// 雑費番号取得
        /// </summary>
        public SundryExpenseNumberElement SundryExpenseNumber { get; } = new SundryExpenseNumberElement();

        /// <summary>
        /// 率計上取得
        /// </summary>
        public RateElement Rate { get; } = new RateElement();

        /// <summary>
        /// 更新日取得
        /// </summary>
        public UpdateDateElement UpdateDate { get; } = new UpdateDateElement();

        /// <summary>
        /// 集計番号取得/設定
        /// </summary>
        public int ConstitutionAggregateSequence { get; set; }

        /// <summary>
        /// 構成シーケンス番号一覧取得
        /// </summary>
        public IEnumerable<short> ConstitutionSequences { get; protected set; }


        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="priceTableSelectionManager">価格表選択管理</param>
        /// <param name="basicUnitPriceData">基本単価計算データ</param>
        /// <param name="unitPriceTableConstitution">単価表構成エンティティ</param>
        /// <param name="parent">親価格表選択エンティティ</param>
        /// <param name="constitutionAggregateSequence">構成集計番号</param>
        /// <param name="isExistsUpperConstructionPackageDetail">上ユニット区分基本単価あり／なし</param>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="NotSupportedException"></exception>
        public SystemUnitPriceCalculateSelectionEntity(PriceTableSelectionManager priceTableSelectionManager, BasicUnitPriceData basicUnitPriceData, UnitPriceTableConstitutionEntity unitPriceTableConstitution, PriceTablePriceTableSelectionEntity parent, int constitutionAggregateSequence, bool isExistsUpperConstructionPackageDetail) : base(priceTableSelectionManager, unitPriceTableConstitution)
        {
            // The base constructor has already received the manager and the constitution before
            // these checks run, and priceTableSelectionManager itself is not checked here; each
            // failure throws ArgumentNullException with no parameter name.
            if (basicUnitPriceData == null) throw new ArgumentNullException();
            if (unitPriceTableConstitution == null) throw new ArgumentNullException();
            if (parent == null) throw new ArgumentNullException();

            //データ分解
            var basicUnitPriceCategory = basicUnitPriceData.Category;
            // The bundle's parts are read once into locals; the category supplies the year, month,
            // revision and category code, and the price record supplies the codes, names and
            // remarks.
            var basicUnitPrice = basicUnitPriceData.BasicUnitPriceDBEntity;
            var aggregates = basicUnitPriceData.AggregateDBEntities;
            var basicUnitPriceSubData = basicUnitPriceData.BasicUnitPriceSubData;

            //基本単価を設定
            this.BasicUnitPriceYear.Value = basicUnitPriceCategory.BasicUnitPriceYear;
            this.BasicUnitPriceMonth.Value = basicUnitPriceCategory.BasicUnitPriceMonth;
            this.BasicUnitPriceRevision.Value = basicUnitPriceCategory.BasicUnitPriceRevision;
            this.BasicUnitPriceCategoryCode.Value = basicUnitPriceCategory.BasicUnitPriceCategoryCode;
            this.BasicUnitPriceCode.Value = basicUnitPrice.BasicUnitPriceCode;
            // The stored type is not copied directly but derived from the record's aggregate
            // category code and raw type, looked up against the current construction's aggregate
            // master data.
            this.BasicUnitPriceType.Value = BasicUnitPriceAggregateUtility.GetBasicUnitPriceType(
                basicUnitPrice.BasicUnitPriceAggregateCategoryCode,
                basicUnitPrice.BasicUnitPriceType,
                priceTableSelectionManager.Construction.DynamicMasterData.BasicUnitPriceAggregateMasterData);
            // A null display code becomes an empty string, while the sub code and remarks are
            // copied as they are, so those two may still be null.
            this.DisplayCode.Value = basicUnitPrice.BasicUnitPriceDisplayCode ?? string.Empty;
            this.DisplaySubCode.Value = basicUnitPriceSubData.BasicUnitPriceDisplaySubCode;
            this.Remarks.Value = basicUnitPrice.Remarks;
            // SetDefaultNames must run before the next four lines, because they read DefaultName,
            // DefaultStandardName, DefaultUnit and DefaultSummary, which it fills from the price
            // record.
            this.SetDefaultNames(basicUnitPrice);
            this.Name.Value = DefaultName;
            this.StandardName.Value = DefaultStandardName;
            this.Unit.Value = DefaultUnit;
            this.Summary.Value = DefaultSummary;

            //経費表示集計設定を設定
            this.ExpenseKindAggregates = this.PriceTableSelectionManager.StackManager.GetExpenseKindAggregates(aggregates, isExistsUpperConstructionPackageDetail);

            //集計番号を設定
            this.ConstitutionAggregateSequence = constitutionAggregateSequence;

            //構成シーケンス番号一覧を設定
            switch (parent.StackType.Value)
            {
                // A plain yardstick parent is looked up by its full primary key, which is the
                // year, month, revision, orderer, standard and code built by the parent's
                // GetPrimaryKey.
                case Privizo.Types.StackType.Yardstick:
                    this.ConstitutionSequences = GetYardstickSequences(YardstickDBUtility.GetYardstickConstitutionAggregates(parent.GetPrimaryKey()));
                    break;
                // Special and original yardsticks make the same call and are looked up by the
                // parent's price table code alone rather than by the full key.
                case Privizo.Types.StackType.SpecialYardstick:
                    this.ConstitutionSequences = GetYardstickSequences(YardstickDBUtility.GetOriginalYardstickConstitutionAggregates(parent.PriceTableCode.Value));
                    break;
                case Privizo.Types.StackType.OriginalYardstick:
                    this.ConstitutionSequences = GetYardstickSequences(YardstickDBUtility.GetOriginalYardstickConstitutionAggregates(parent.PriceTableCode.Value));
                    break;
                // A machine-operation parent is likewise looked up by its full primary key.
                case Privizo.Types.StackType.MachineOperation:
                    this.ConstitutionSequences = GetMachineOperationSequences(MachineOperationDBUtility.GetMachineOperationConstitutionAggregates(parent.GetPrimaryKey()));
                    break;
                // Special and original machine operations share one lookup, by price table code
                // only.
                case Privizo.Types.StackType.SpecialMachineOperation:
                    this.ConstitutionSequences = GetMachineOperationSequences(MachineOperationDBUtility.GetOriginalMachineOperationConstitutionAggregates(parent.PriceTableCode.Value));
                    break;
                case Privizo.Types.StackType.OriginalMachineOperation:
                    this.ConstitutionSequences = GetMachineOperationSequences(MachineOperationDBUtility.GetOriginalMachineOperationConstitutionAggregates(parent.PriceTableCode.Value));
                    break;
                // Any other parent stack type throws NotSupportedException, so the entity cannot
                // be built under such a parent.
                default:
                    throw new NotSupportedException();
            }

            //位置情報は保管しない
            this.Locations = null;

            //ヤードスティック構成集計から構成シーケンス番号を抽出
            IEnumerable<short> GetYardstickSequences(IEnumerable<YardstickUnitPriceTableConstitutionAggregateDBEntity> constitutionAggregates)
            {
                // This filter depends on ConstitutionAggregateSequence having been set before the
                // switch; otherwise it would compare against zero. For example, rows of
                // (aggregate, constitution) (1,1), (1,2) and (2,3) with aggregate number 1 give
                // [1, 2]. No match gives an empty array, and ToArray fixes the result so later
                // reads do not enumerate the source again.
                return constitutionAggregates
                    .Where(x => x.ConstitutionAggregateSequence == this.ConstitutionAggregateSequence)
                    .Select(x => x.ConstitutionSequence)
                    .ToArray();
            }

            //機械運転構成集計から構成シーケンス番号を抽出
            IEnumerable<short> GetMachineOperationSequences(IEnumerable<MachineOperationUnitPriceTableConstitutionAggregateDBEntity> constitutionAggregates)
            {
                // This works the same way as the yardstick filter but over machine-operation
                // aggregate rows; for example, rows (3,5) and (4,6) with aggregate number 4 give
                // [6].
                return constitutionAggregates
                    .Where(x => x.ConstitutionAggregateSequence == this.ConstitutionAggregateSequence)
                    .Select(x => x.ConstitutionSequence)
                    .ToArray();
            }
        }

        /// <summary>
        /// IBacicUnitPriceStack構成 よりの複製用コンストラクタ
        /// </summary>
        /// <param name="source">複製元</param>
        /// <param name="inheritItem">継承項目</param>
        public SystemUnitPriceCalculateSelectionEntity(SystemUnitPriceCalculateSelectionEntity source, RegistrationInheritence inheritItem) : base(source, inheritItem)
        {
            //新規の場合はシステム単価計算構成で作成済み
            this.BasicUnitPriceYear.Value = source.BasicUnitPriceYear.Value;
            // The copy constructor copies each element's value into this entity's own element
            // instances rather than sharing the element objects with the source.
            this.BasicUnitPriceMonth.Value = source.BasicUnitPriceMonth.Value;
            this.BasicUnitPriceRevision.Value = source.BasicUnitPriceRevision.Value;
            this.BasicUnitPriceCategoryCode.Value = source.BasicUnitPriceCategoryCode.Value;
            this.BasicUnitPriceCode.Value = source.BasicUnitPriceCode.Value;
            this.BasicUnitPriceType.Value = source.BasicUnitPriceType.Value;
            this.Rate.Value = source.Rate.Value;
            this.UpdateDate.Value = source.UpdateDate.Value;
            this.Memo.Value = source.Memo.Value;
            this.SundryExpenseNumber.Value = source.ConstitutionAggregateSequence;
        }
        #endregion
    }
}
