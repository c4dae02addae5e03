/*
 * Builds one selectable construction package price table entry from loaded
 * ConstructionPackageData. The main constructor copies the six key parts, the display fields, the
 * names, the remarks, the formulas, the loss and supplied-goods selection rows and the rounding
 * settings, and it rejects formula rows whose rounding formula is not wrapped in braces.
 * SetContitutionRateTable must run before the three selection-formula getters, because they filter
 * the stored rows by the chosen table's constitution sequence and throw while no table is set.
 * ResolveAsStackEntity copies the entity, sets its condition, locations and standard name,
 * registers the formulas with shared master data, and wraps the copy in a stack entity chosen by
 * stack type.
 */
using Privizo.Common;
using Privizo.Core.Entities.Master.ConstructionPackages;
using Privizo.Core.Entities.RoundSetting;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Entities.StackRoundSetting;
using Privizo.Core.Elements;
using Privizo.Core.Inheritences;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.StackData;
using Privizo.Function.DaikaHyouSentaku.Model.Calculator.CalculationEntities.ConstructionPackages;
using Privizo.Function.DaikaHyouSentaku.Model.DbModel;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.DBEntities;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.ConstructionPackageItems;
using Privizo.Function.DaikaHyouSentaku.Model.Interfaces;
using Privizo.Function.DaikaHyouSentaku.Model.Managers;
using Privizo.Function.DaikaHyouSentaku.Model.Types;
using Privizo.SQLite.DBEntities;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails
{
    /// <summary>
    /// A price table selection for a construction package whose stack type is ordinary, special or
    /// original, decided once from the price table kind in the main constructor.
    /// </summary>
    public class ConstructionPackagePriceTableSelectionEntity : PriceTablePriceTableSelectionEntity, IPriceTableSelectionConstructionPackageScreenSource, IConstructionPackageStack
    {
        #region IPriceTableSelectionScreenSource implementation

        public PriceTableSelectionScreenType ScreenType { get; private set; }

        #endregion IPriceTableSelectionScreenSource implementation

        #region IPriceTableStack implementation

        /// <summary>
        /// These six elements together form the key that GetPrimaryKey returns, in the order year,
        /// month, revision, orderer category, standard category, code; both constructors fill all
        /// six.
        /// </summary>
        public ConstructionPackageYearElement ConstructionPackageYear { get; } = new ConstructionPackageYearElement();
        public ConstructionPackageMonthElement ConstructionPackageMonth { get; } = new ConstructionPackageMonthElement();
        public ConstructionPackageRevisionElement ConstructionPackageRevision { get; } = new ConstructionPackageRevisionElement();
        public ConstructionPackageOrdererCategoryCodeElement ConstructionPackageOrdererCategoryCode { get; } = new ConstructionPackageOrdererCategoryCodeElement();
        public ConstructionPackageStandardCategoryCodeElement ConstructionPackageStandardCategoryCode { get; } = new ConstructionPackageStandardCategoryCodeElement();
        public ConstructionPackageCodeElement ConstructionPackageCode { get; } = new ConstructionPackageCodeElement();
        #endregion IPriceTableStack implementation

        #region IConstructionPackageStack implementation
        /// <summary>
        /// Year, month, revision and both category codes under which this package's formulas are
        /// registered; for original and special packages it comes from a separate address row, not
        /// from the package's own key.
        /// </summary>
        public ConstructionPackageFormulaAddressEntity ConstructionPackageFormulaAddress { get; private set; }
        /// <summary>
        /// Formula-type rows keyed by their numeric FormulaType cast to the enum;
        /// GetFreeLoanMachineDisplayFormulaTemplate reads its template text from here.
        /// </summary>
        public Dictionary<ConstructionPackageFormulaType, ConstructionPackageFormulaTypeDBEntity> DBConstructionPackageDisplayFormulas { get; private set; }
        public IEnumerable<ConstructionPackageFormulaTypeDBEntity> ConstructionPackageFormulaTypeDBEntities { get; } = Enumerable.Empty<ConstructionPackageFormulaTypeDBEntity>();
        /// <summary>
        /// Parsed formula rows, assigned only by the main constructor after every rounding formula
        /// has passed the brace check.
        /// </summary>
        public IEnumerable<ConstructionPackageFormulaDetailSource> ConstructionPackageFormulaSources { get; } = Enumerable.Empty<ConstructionPackageFormulaDetailSource>();
        /// <summary>
        /// One rounding setting entity per construction-package round setting of the current
        /// construction; the copy constructor takes a Clone of this sequence.
        /// </summary>
        public IEnumerable<ConstructionPackageDetailsStackRoundSettingEntity> RoundSettings { get; set; }
        #endregion IConstructionPackageStack implementation

        #region その他フィールド

        /// <summary>
        /// 構成比表
        /// </summary>
        public ConstructionPackageContitutionRateTableEntity ContitutionRateTable { get; private set; }

        /// <summary>
        /// Holds rows for every constitution sequence; the public getters below narrow them to the
        /// sequence of the selected constitution rate table.
        /// </summary>
        private IEnumerable<FreeLoanMachineSelectionEntity> FreeLoanMachineSelectionFormulas { get; set; } = Enumerable.Empty<FreeLoanMachineSelectionEntity>();
        private IEnumerable<FreeLoanMachineValuationEntity> FreeLoanMachineValuationFormulas { get; set; } = Enumerable.Empty<FreeLoanMachineValuationEntity>();
        private IEnumerable<SuppliedGoodsSelectionEntity> SuppliedGoodsSelectionFormulas { get; set; } = Enumerable.Empty<SuppliedGoodsSelectionEntity>();

        #endregion その他フィールド


        /// <summary>
        /// 通常用のコンストラクタ
        /// </summary>
        /// <param name="priceTableSelectionManager"></param>
        /// <param name="constructionPackageData"></param>
        /// <param name="unitPriceTableConstitutionEntity"></param>
        /// <param name="nameItem"></param>
        /// <param name="node"></param>
        /// <param name="isExistsUpperConstructionPackageDetail"></param>
        public ConstructionPackagePriceTableSelectionEntity(PriceTableSelectionManager priceTableSelectionManager, ConstructionPackageData constructionPackageData,UnitPriceTableConstitutionEntity unitPriceTableConstitutionEntity, PriceTableNameItem nameItem, long node, bool isExistsUpperConstructionPackageDetail)
            : base(priceTableSelectionManager, unitPriceTableConstitutionEntity, nameItem, node)
        {
            // Every later step dereferences this data, so null is rejected before any field is
            // set.
            if (constructionPackageData == null) throw new ArgumentNullException();

            ConstructionPackageYear.Value = constructionPackageData.Year;
            ConstructionPackageMonth.Value = constructionPackageData.Month;
            ConstructionPackageRevision.Value = constructionPackageData.Revision;
            ConstructionPackageOrdererCategoryCode.Value = constructionPackageData.OrdererCategoryCode;
            ConstructionPackageStandardCategoryCode.Value = constructionPackageData.StandardCategoryCode;
            ConstructionPackageCode.Value = constructionPackageData.PriceTableCode;

            ScreenType = PriceTableSelectionScreenType.ConstructionPackageDetail;

            // Maps the price table kind to the stack type; any kind other than special or original
            // falls to an ordinary construction package.
            switch (constructionPackageData.PriceTableType)
            {
                case PriceTableElementType.SpecialConstructionPackage:
                    stackType = new Core.Elements.StackTypeElement(Privizo.Types.StackType.SpecialConstructionPackage);
                    break;
                case PriceTableElementType.OriginalConstructionPackage:
                    stackType = new Core.Elements.StackTypeElement(Privizo.Types.StackType.OriginalConstructionPackage);
                    break;
                default:
                    stackType = new Core.Elements.StackTypeElement(Privizo.Types.StackType.ConstructionPackage);
                    break;
            }

            {
                ConstructionPackageDBEntity constructionPackageDBEntity = constructionPackageData.ConstructionPackageDBEntity;

                // 表示科目名準備
                DisplayCode.Value = constructionPackageDBEntity.ConstructionPackageDisplayCode;
                DisplaySubCode.Value = constructionPackageData.DisplaySubCode.Value;
                SurveyUnitPriceRoundFormula.Value = constructionPackageDBEntity.UnitPriceRoundFormula;
                QuantitySurveyFormula = string.Empty;
                UpdateDate.Value = constructionPackageDBEntity.UpdateDate;
                StatementYearMonth.Value = constructionPackageDBEntity.StatementYearMonth;
                Document.Value = constructionPackageDBEntity.Document;
                Locations = null;

                // Records the database name, standard name and unit as defaults with no summary;
                // the following lines copy these defaults into the editable fields.
                SetDefaultNames(constructionPackageDBEntity.ConstructionPackageName, constructionPackageDBEntity.ConstructionPackageStandardName, constructionPackageDBEntity.Unit, null);

                // 名称設定
                Name.Value = NameItem?.Name ?? DefaultName;
                StandardName.Value = DefaultStandardName;
                Unit.Value = DefaultUnit;

                Summary.Value = DefaultSummary;
                // Ordinary packages take expense kind aggregates from their own aggregate rows,
                // while special and original packages get every aggregate; the upper-detail flag
                // is passed in both cases.
                ExpenseKindAggregates = stackType.Value == Privizo.Types.StackType.ConstructionPackage
                    ? PriceTableSelectionManager.StackManager.GetExpenseKindAggregates(constructionPackageData.AggregateDBEntities, isExistsUpperConstructionPackageDetail)
                    : PriceTableSelectionManager.StackManager.GetAllExpenseKindAggregates(isExistsUpperConstructionPackageDetail);

                // Remark rows are joined with one remark per line; when there are no remark rows
                // (null), Remarks is left as it was.
                var remarks = constructionPackageData.RemarksDBEntities;
                if (remarks != null)
                    Remarks.Value = string.Join(Environment.NewLine, remarks.Select(x => x.Remarks).ToArray());

                PriceTableCode = new PriceTableCodeElement(ConstructionPackageCode.Value);

                // 条件インスタンスを保持
                ConditionManager = new Managers.Conditions.ConditionManager(this, constructionPackageData);

                // 施工パッケージ計算式
                ConstructionPackageFormulaSources = GetConstructionPackageFormulaDetailSources(constructionPackageData.FormulaDBEntities);

                // Each loss and supplied-goods row is wrapped and materialized with ToArray, so
                // the getters filter a fixed array rather than re-running the projection.
                FreeLoanMachineSelectionFormulas = constructionPackageData.FreeLoanMachineSelectionDBEntities.Select(x => new FreeLoanMachineSelectionEntity(x)).ToArray();

                FreeLoanMachineValuationFormulas = constructionPackageData.FreeLoanMachineValuationDBEntities.Select(x => new FreeLoanMachineValuationEntity(x)).ToArray();

                SuppliedGoodsSelectionFormulas = constructionPackageData.SuppliedGoodsSelectionDBEntities.Select(x => new SuppliedGoodsSelectionEntity(x)).ToArray();

                // Throws for a price table kind that has no address rule, or for an original or
                // special package with no registered address row.
                ConstructionPackageFormulaAddress = GetFormulaAddress(constructionPackageData);

                ConstructionPackageFormulaTypeDBEntities = constructionPackageData.FormulaTypeDBEntities;

                // ToDictionary throws ArgumentException if two rows share a formula type, so each
                // type must appear at most once in the loaded data.
                DBConstructionPackageDisplayFormulas = ConstructionPackageFormulaTypeDBEntities.ToDictionary(x => (ConstructionPackageFormulaType)x.FormulaType, x => x);

                // Every selection gets its own set of wrapped round settings built from the
                // construction's current construction-package settings.
                RoundSettings = PriceTableSelectionManager.Construction.RoundSetting.ConstructionPackages.Select(x => new ConstructionPackageDetailsStackRoundSettingEntity(x)).ToArray();
            }
        }

        /// <summary>
        /// Copy constructor used when resolving to a stack entity: the base copies the shared
        /// fields, and here the key values, a cloned formula address, a new dictionary over the
        /// same formula-type rows and cloned round settings are taken from source.
        /// </summary>
        public ConstructionPackagePriceTableSelectionEntity(ConstructionPackagePriceTableSelectionEntity source, RegistrationInheritence inheritItem) : base(source, inheritItem)
        {
            ConstructionPackageYear.Value = source.ConstructionPackageYear.Value;
            ConstructionPackageMonth.Value = source.ConstructionPackageMonth.Value;
            ConstructionPackageRevision.Value = source.ConstructionPackageRevision.Value;
            ConstructionPackageOrdererCategoryCode.Value = source.ConstructionPackageOrdererCategoryCode.Value;
            ConstructionPackageStandardCategoryCode.Value = source.ConstructionPackageStandardCategoryCode.Value;
            ConstructionPackageCode.Value = source.ConstructionPackageCode.Value;
            ConstructionPackageFormulaAddress = source.ConstructionPackageFormulaAddress.Clone();
            DBConstructionPackageDisplayFormulas = new Dictionary<ConstructionPackageFormulaType, ConstructionPackageFormulaTypeDBEntity>(source.DBConstructionPackageDisplayFormulas);
            RoundSettings = source.RoundSettings.Clone();
        }

        /// <summary>
        /// Builds the key from the six elements in the same order they are declared, for example
        /// year, month, revision, orderer code, standard code, then package code.
        /// </summary>
        public override PriceTablePrimaryKeyEntity GetPrimaryKey()
        {
            return new PriceTablePrimaryKeyEntity(ConstructionPackageYear.Value, ConstructionPackageMonth.Value, ConstructionPackageRevision.Value,
                                                   ConstructionPackageOrdererCategoryCode.Value, ConstructionPackageStandardCategoryCode.Value, ConstructionPackageCode.Value);
        }

        /// <summary>
        /// Ordinary packages look the table up by the full primary key and the given path; original
        /// and special packages look it up by package code alone and ignore path. When nothing is
        /// found the table becomes null, so the getters below throw until a later call finds one.
        /// </summary>
        public void SetContitutionRateTable(long path)
        {
            var entity = StackType.Value == Privizo.Types.StackType.ConstructionPackage
                ? ConstructionPackageDBUtility.GetConstructionPackageContitutionRateTable(GetPrimaryKey(), path)
                : ConstructionPackageDBUtility.GetOriginalConstructionPackageContitutionRateTable(ConstructionPackageCode.Value);

            ContitutionRateTable = entity != null ? new ConstructionPackageContitutionRateTableEntity(entity) : null;
        }

        /// <summary>
        /// Keeps rows of the selected table's constitution sequence that also carry an expense kind
        /// aggregate code; with sequence 2, a row with sequence 2 and an empty code is dropped, as
        /// is every row with sequence 1.
        /// </summary>
        public IEnumerable<FreeLoanMachineSelectionEntity> GetFreeLoanMachineSelectionFormulas()
        {
            if (ContitutionRateTable == null) throw new Exception("構成比表が定まっていないので構成シーケンスも無い");
            return FreeLoanMachineSelectionFormulas.Where(x=>x.ConstitutionSequence == ContitutionRateTable.ConstitutionSequence && string.IsNullOrEmpty(x.ExpenseKindAggregateCode) == false).ToArray();
        }

        /// <summary>
        /// Unlike the two selection getters, valuation rows are filtered by constitution sequence
        /// only, and an empty aggregate code does not exclude a row.
        /// </summary>
        public IEnumerable<FreeLoanMachineValuationEntity> GetFreeLoanMachineValuationFormulas()
        {
            if (ContitutionRateTable == null) throw new Exception("構成比表が定まっていないので構成シーケンスも無い");
            return FreeLoanMachineValuationFormulas.Where(x => x.ConstitutionSequence == ContitutionRateTable.ConstitutionSequence).ToArray();
        }

        /// <summary>
        /// Picks the display formula type whose numeric key is 5 when isLoss is true and 6
        /// otherwise; First throws InvalidOperationException if that type was not loaded.
        /// </summary>
        public string GetFreeLoanMachineDisplayFormulaTemplate(bool isLoss)
        {
            return DBConstructionPackageDisplayFormulas
                .First(x=>(int)x.Key == (isLoss ? 5 : 6)).Value.DisplayFormula;
        }

        /// <summary>
        /// Same filter as the loss-machine selection rows: matching constitution sequence and a
        /// non-empty expense kind aggregate code, returned as a fresh array.
        /// </summary>
        public IEnumerable<SuppliedGoodsSelectionEntity> GetSuppliedGoodsSelectionFormulas()
        {
            if (ContitutionRateTable == null) throw new Exception("構成比表が定まっていないので構成シーケンスも無い");
            return SuppliedGoodsSelectionFormulas.Where(x => x.ConstitutionSequence == ContitutionRateTable.ConstitutionSequence && string.IsNullOrEmpty(x.ExpenseKindAggregateCode) == false).ToArray();
        }

        /// <summary>
        /// A document is resolved exactly as a stack entity, so both paths register formulas and
        /// return a new copy.
        /// </summary>
        public override IBaseStack ResolveAsDocument(RegistrationInheritence inheritItem)
        {
            return ResolveAsStackEntity(inheritItem);
        }

        /// <summary>
        /// Each call makes a new copy and adds this package's formula address, formula types and
        /// formula sources to the construction's dynamic master data before returning; only a
        /// special package is wrapped as SpecialConstructionPackageStackEntity, and original and
        /// ordinary packages both become ConstructionPackageStackEntity.
        /// </summary>
        public override BaseStackEntity ResolveAsStackEntity(RegistrationInheritence inheritItem)
        {
            // Condition and locations are computed at this point and placed only on the copy, so
            // this selection entity itself keeps its own values.
            IConstructionPackageStack clone = new ConstructionPackagePriceTableSelectionEntity(this, inheritItem)
            {
                Condition = GetStackCondition(),
                Locations = GetLocation(),
            };

            // 作成時に名称を決定するので, ここで決定
            clone.StandardName.Value = ResolveStandardName();

            // 科目管理クラスに追加
            PriceTableSelectionManager.Construction.DynamicMasterData.ConstructionPackageMasterData.Add
                (ConstructionPackageFormulaAddress, ConstructionPackageFormulaTypeDBEntities, ConstructionPackageFormulaSources);

            // 作成して返す
            if (StackType.Value == Privizo.Types.StackType.SpecialConstructionPackage)
                return new SpecialConstructionPackageStackEntity(clone);
            else
                return new ConstructionPackageStackEntity(clone);
        }

        /// <summary>
        /// Ordinary packages use their own year, month, revision and category codes without the
        /// package code; original and special packages point at a registered standard package
        /// address, and a missing address row throws a data error; any other kind throws
        /// NotSupportedException.
        /// </summary>
        private ConstructionPackageFormulaAddressEntity GetFormulaAddress(ConstructionPackageData constructionPackageData)
        {
            if (constructionPackageData.PriceTableType == PriceTableElementType.ConstructionPackage)
            {
                return new ConstructionPackageFormulaAddressEntity(constructionPackageData.Year, constructionPackageData.Month, constructionPackageData.Revision, constructionPackageData.OrdererCategoryCode, constructionPackageData.StandardCategoryCode);
            }
            else if (constructionPackageData.PriceTableType == PriceTableElementType.OriginalConstructionPackage || constructionPackageData.PriceTableType == PriceTableElementType.SpecialConstructionPackage)
            {
                var addressDBEntity = constructionPackageData.OriginalConstructionPackageFormulaAddressDBEntity ?? throw new Exception("データ不備(オリジナル施工パッケージ登録が正しく行われていない)");
                return new ConstructionPackageFormulaAddressEntity(addressDBEntity.ConstructionPackageYear, addressDBEntity.ConstructionPackageMonth, addressDBEntity.ConstructionPackageRevision, addressDBEntity.ConstructionPackageOrdererCategoryCode, addressDBEntity.ConstructionPackageStandardCategoryCode);
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Every rounding formula must start with an opening brace and end with a closing one, so
        /// "{0}" passes while "0" fails; the first failing formula is quoted in the exception, and
        /// no row is converted unless all rows pass.
        /// </summary>
        private static IEnumerable<ConstructionPackageFormulaDetailSource> GetConstructionPackageFormulaDetailSources(IEnumerable<ConstructionPackageFormulaDBEntity> entities)
        {
            var errorEntities = entities.Where(x => !x.RoundFormula.StartsWith("{") || !x.RoundFormula.EndsWith("}")).ToArray();
            if (errorEntities.Any())
                throw new Exception("【データ不備】施工パッケージ計算式に未対応の端数計算式が含まれています。 端数計算式：" + errorEntities.First().RoundFormula);
            // Casts the numeric formula type to the enum and carries over the sequence, formula
            // text, inherited rounding type and rounding formula unchanged into a fixed array.
            return entities.Select(x => new ConstructionPackageFormulaDetailSource((ConstructionPackageFormulaType)x.FormulaType, x.FormulaSequence, x.Formula, x.RoundInheritedType, x.RoundFormula)).ToArray();
        }

    }
}
