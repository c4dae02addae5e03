/*
 * Builds a price-table selection entry for one machine operating cost from its master-data record,
 * and turns it into the stack entity that gets registered or documented. The main constructor
 * copies the six key values and picks the stack type from the record's price table type. It then
 * fills in codes, round formulas, dates, the document and the names, and chooses the expense kind
 * aggregates by stack type. Last, it builds the condition manager and the round setting. The copy
 * constructor carries the keys, the price table type and a cloned round setting into a new
 * instance. ResolveAsStackEntity builds its stack entity from that copy, and ResolveAsDocument
 * returns the same result.
 */
using Prism.Mvvm;
using Privizo.Core.Elements;
using Privizo.Core.Entities;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Entities.Location;
using Privizo.Core.Entities.RoundSetting;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Entities.StackRoundSetting;
using Privizo.Core.Inheritences;
using Privizo.Core.Interfaces.PDFSource;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.StackData;
using Privizo.Core.Util;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.DBEntities;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases;
using Privizo.Function.DaikaHyouSentaku.Model.Interfaces;
using Privizo.Function.DaikaHyouSentaku.Model.Managers;
using Privizo.Function.DaikaHyouSentaku.Model.Managers.Conditions;
using Privizo.Function.DaikaHyouSentaku.Model.Types;
using Privizo.Model.Location.Utilities;
using Privizo.SQLite;
using Privizo.SQLite.DBEntities;
using Privizo.Types;
using System;
using System.Linq;

namespace Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails
{
    /// <summary>機械経費選択画面エンティティ。</summary>
    public class MachineOperationPriceTableSelectionEntity
        : PriceTablePriceTableSelectionEntity, IPriceTableSelectionScreenSource, IMachineOperationStack
    {
        #region Public プロパティ

        /// <summary>選択画面種類。</summary>
        public PriceTableSelectionScreenType ScreenType { get; private set; }

        /// <summary>丸め設定。</summary>
        public MachineOperationStackRoundSettingEntity RoundSetting { get; set; }

        /// <summary>機械経費年度エレメント。</summary>
        public MachineOperationYearElement MachineOperationYear { get; } = new MachineOperationYearElement();

        /// <summary>機械経費月エレメント。</summary>
        public MachineOperationMonthElement MachineOperationMonth { get; } = new MachineOperationMonthElement();

        /// <summary>機械経費リビジョンエレメント。</summary>
        public MachineOperationRevisionElement MachineOperationRevision { get; } = new MachineOperationRevisionElement();

        /// <summary>機械経費発注者区分エレメント。</summary>
        public MachineOperationOrdererCategoryCodeElement MachineOperationOrdererCategoryCode { get; } = new MachineOperationOrdererCategoryCodeElement();

        /// <summary>機械経費規格区分コードエレメント。</summary>
        public MachineOperationStandardCategoryCodeElement MachineOperationStandardCategoryCode { get; } = new MachineOperationStandardCategoryCodeElement();

        /// <summary>機械経費コードエレメント。</summary>
        public MachineOperationCodeElement MachineOperationCode { get; } = new MachineOperationCodeElement();


        /// <summary>単価表種別エレメント。</summary>
        public PriceTableTypeElement PriceTableType { get; } = new PriceTableTypeElement(Privizo.Types.PriceTableType.Default);

        #endregion

        #region コンストラクタ

        /// <summary>コンストラクタ。</summary>
        /// <param name="priceTableSelectionManager">単価表選択画面エンティティ。</param>
        /// <param name="machineOperationData">機械経費単価表データ。</param>
        /// <param name="unitPriceTableConstitutionEntity">単価表構成エンティティ。</param>
        /// <param name="nameItem">名称情報モデル。</param>
        /// <param name="node">工事パッケージID。</param>
        /// <param name="isExistsUpperConstructionPackageDetail">経費工種詳細における、上位工事パッケージ詳細が登録されているか。</param>
        /// <exception cref="ArgumentNullException">machineOperationData is null.</exception>
        public MachineOperationPriceTableSelectionEntity(PriceTableSelectionManager priceTableSelectionManager, MachineOperationData machineOperationData, UnitPriceTableConstitutionEntity unitPriceTableConstitutionEntity, PriceTableNameItem nameItem, long node,bool isExistsUpperConstructionPackageDetail)
            : base(priceTableSelectionManager, unitPriceTableConstitutionEntity, nameItem, node)
        {
            #region 引数チェック

            // Only machineOperationData is checked here, before anything reads it; the other
            // arguments go straight to the base constructor.
            if (machineOperationData == null)
            {
                throw new ArgumentNullException();
            }

            #endregion

            // These six values are the same ones, in the same order, that GetPrimaryKey later
            // packs into the primary key.
            MachineOperationYear.Value = machineOperationData.Year;
            MachineOperationMonth.Value = machineOperationData.Month;
            MachineOperationRevision.Value = machineOperationData.Revision;
            MachineOperationOrdererCategoryCode.Value = machineOperationData.OrdererCategoryCode;
            MachineOperationStandardCategoryCode.Value = machineOperationData.StandardCategoryCode;
            MachineOperationCode.Value = machineOperationData.PriceTableCode;

            ScreenType = PriceTableSelectionScreenType.MachineOperationDetail;

            this.stackType = machineOperationData.PriceTableType switch
            {
                PriceTableElementType.SpecialMachineOperation => new StackTypeElement(Privizo.Types.StackType.SpecialMachineOperation),
                PriceTableElementType.OriginalMachineOperation => new StackTypeElement(Privizo.Types.StackType.OriginalMachineOperation),
                _ => new StackTypeElement(Privizo.Types.StackType.MachineOperation),
            };

            var machineOperation = machineOperationData.MachineOperationDBEntity;

            this.DisplayCode.Value = machineOperation.MachineOperationDisplayCode;
            // The stored price table type is converted to the enum, with Default passed as the
            // fallback value. The round setting lookup at the end of this constructor depends on
            // this value.
            this.PriceTableType.Value = machineOperation.PriceTableType.ToEnum<Privizo.Types.PriceTableType>(Privizo.Types.PriceTableType.Default);
            // 単価表側で作成された値。丸め方自体は変更不可。
            this.SourceSurveyUnitPriceRoundFormula = machineOperation.UnitPriceRoundFormula;
            
            // The element starts with the same formula as SourceSurveyUnitPriceRoundFormula, so
            // the master value is still kept next to the element's value.
            this.SurveyUnitPriceRoundFormula.Value = machineOperation.UnitPriceRoundFormula;
            this.QuantitySurveyFormula = machineOperation.QuantitySurveyFormula;
            this.UpdateDate.Value = machineOperation.UpdateDate;
            this.StatementYearMonth.Value = machineOperation.StatementYearMonth;

            this.Document.Value = machineOperation.Document;
            // For now the entity has no locations; ResolveAsStackEntity later fills Locations on
            // its copy from GetLocation.
            this.Locations = null;

            #region テキスト情報

            this.SetDefaultNames(machineOperation.MachineOperationName, machineOperation.MachineOperationStandardName, machineOperation.UnitFormula);
            // A name from the name item wins over the master name. If nameItem or its Name is
            // null, the default name built on the line above is used.
            this.Name.Value = this.NameItem?.Name ?? this.DefaultName;
            this.StandardName.Value = this.DefaultStandardName;
            this.Unit.Value = this.DefaultUnit;
            this.Summary.Value = this.DefaultSummary;

            #endregion

            // Only the plain MachineOperation type narrows the aggregates to the record's own
            // AggregateDBEntities. Special and Original operations get all expense kind
            // aggregates. Both calls pass on the upper-package-detail flag.
            this.ExpenseKindAggregates = (this.stackType.Value == Privizo.Types.StackType.MachineOperation ? this.PriceTableSelectionManager.StackManager.GetExpenseKindAggregates(machineOperationData.AggregateDBEntities, isExistsUpperConstructionPackageDetail) : this.PriceTableSelectionManager.StackManager.GetAllExpenseKindAggregates(isExistsUpperConstructionPackageDetail));
            var remarksDBEntities = machineOperationData.RemarksDBEntities;
            // When there are no remark rows, Remarks keeps whatever the base constructor left.
            // Otherwise the rows are joined in order with line breaks, so two rows become "a" +
            // newline + "b".
            if (remarksDBEntities != null)
            {
                this.Remarks.Value = string.Join(Environment.NewLine, remarksDBEntities.Select(x => x.Remarks).ToArray());
            }
            this.PriceTableCode = new PriceTableCodeElement(this.MachineOperationCode.Value);
            // The condition manager gets this entity once its codes and names are in place.
            this.ConditionManager = new ConditionManager(this, machineOperationData);

            var roundSetting = this.PriceTableSelectionManager.Construction.RoundSetting.GetMachineOperationRoundSetting(this.PriceTableType.Value);
            this.RoundSetting = new MachineOperationStackRoundSettingEntity(roundSetting);
        }

        /// <summary>コンストラクタ。継承先作成用。</summary>
        /// <param name="source">継承元エンティティ。</param>
        /// <param name="inheritItem">継承登録継承情報。</param>
        public MachineOperationPriceTableSelectionEntity(MachineOperationPriceTableSelectionEntity source, RegistrationInheritence inheritItem)
            : base(source, inheritItem)
        {
            // Only the machine-operation keys, the price table type and the round setting are
            // copied here; all other state is left to the base copy constructor.
            this.MachineOperationYear.Value = source.MachineOperationYear.Value;
            this.MachineOperationMonth.Value = source.MachineOperationMonth.Value;
            this.MachineOperationRevision.Value = source.MachineOperationRevision.Value;
            this.MachineOperationOrdererCategoryCode.Value = source.MachineOperationOrdererCategoryCode.Value;
            this.MachineOperationStandardCategoryCode.Value = source.MachineOperationStandardCategoryCode.Value;
            this.MachineOperationCode.Value = source.MachineOperationCode.Value;
            this.PriceTableType.Value = source.PriceTableType.Value;

            // The copy holds the object that Clone returns, not the same reference as the source.
            this.RoundSetting = source.RoundSetting.Clone();
        }

        #endregion

        /// <summary>プライマリキーの取得。</summary>
        /// <returns>プライマリキー。</returns>
        public override PriceTablePrimaryKeyEntity GetPrimaryKey()
        {
            // The key holds year, month, revision, orderer category code, standard category code
            // and code, in that order.
            return new PriceTablePrimaryKeyEntity(
                this.MachineOperationYear.Value,
                this.MachineOperationMonth.Value,
                this.MachineOperationRevision.Value,
                this.MachineOperationOrdererCategoryCode.Value,
                this.MachineOperationStandardCategoryCode.Value,
                this.MachineOperationCode.Value);
        }

        #region 参照解消処理

        /// <summary>ドキュメント化。</summary>
        /// <param name="inheritItem">登録継承情報。</param>
        /// <returns>ドキュメント化されたクラス。</returns>
        public override IBaseStack ResolveAsDocument(RegistrationInheritence inheritItem)
        {
            // For machine operations the document and the registration entity are the same object,
            // so this delegates.
            return this.ResolveAsStackEntity(inheritItem);
        }

        /// <summary>登録用エンティティ化。</summary>
        /// <param name="inheritItem">登録継承情報。</param>
        /// <returns>登録用エンティティ化されたクラス。</returns>
        public override BaseStackEntity ResolveAsStackEntity(RegistrationInheritence inheritItem)
        {
            // A new copy is built from this entity. Condition and Locations are assigned after its
            // constructor runs, so they replace whatever the base copy constructor set.
            IMachineOperationStack source = new MachineOperationPriceTableSelectionEntity(this, inheritItem)
            {
                Condition = this.GetStackCondition(),
                Locations = this.GetLocation(),
            };
            
            // The standard name is resolved from this entity and written only on the copy.
            source.StandardName.Value = this.ResolveStandardName();

            // SpecialMachineOperation gets its own stack entity, while plain and Original
            // operations both become a MachineOperationStackEntity.
            if (this.StackType.Value == Privizo.Types.StackType.SpecialMachineOperation)
            {
                return new SpecialMachineOperationStackEntity(source);
            }

            return new MachineOperationStackEntity(source);
        }

        #endregion
    }
}
