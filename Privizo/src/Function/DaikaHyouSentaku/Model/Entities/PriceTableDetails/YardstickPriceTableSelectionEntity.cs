/*
 * Builds a yardstick labour-cost item for the selection screen from a yardstick data bundle. It
 * sets the six key parts, derives the stack type from the price table type, and fills display
 * fields, rounding formulas, expense aggregates and joined remarks. It then creates a condition
 * manager and picks the construction's round setting for this price table type. GetPrimaryKey
 * reassembles the key parts. ResolveAsStackEntity copies the entity through the copy constructor,
 * attaches condition, location and standard name, and wraps the result in a special or ordinary
 * yardstick stack entity. ResolveAsDocument returns that same stack entity.
 */
using System;
using System.Linq;
using Privizo.Core.Elements;
using Privizo.Core.Entities;
using Privizo.Core.Entities.RoundSetting;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Entities.StackRoundSetting;
using Privizo.Core.Inheritences;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.StackData;
using Privizo.Function.DaikaHyouSentaku.Model.DbModel;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.DBEntities;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases;
using Privizo.Function.DaikaHyouSentaku.Model.Interfaces;
using Privizo.Function.DaikaHyouSentaku.Model.Managers;
using Privizo.Function.DaikaHyouSentaku.Model.Managers.Conditions;
using Privizo.Function.DaikaHyouSentaku.Model.Types;
using Privizo.Types;

namespace Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails
{
    /// <summary>
    /// ヤードスティック労務単価選択エンティティ
    /// </summary>
    /// <remarks>
    /// タスク一覧で使用
    /// </remarks>
    public class YardstickPriceTableSelectionEntity : PriceTablePriceTableSelectionEntity, IPriceTableSelectionScreenSource, IYardstickStack
    {
        #region プロパティ

        /// <summary>
        /// 一覧表示種類取得
        /// </summary>
        public PriceTableSelectionScreenType ScreenType { get; private set; }

        /// <summary>
        /// ヤードスティック年度取得
        /// </summary>
        public YardstickYearElement YardstickYear { get; } = new YardstickYearElement();

        /// <summary>
        /// ヤードスティック月取得
        /// </summary>
        public YardstickMonthElement YardstickMonth { get; } = new YardstickMonthElement();

        /// <summary>
        /// ヤードスティック改訂取得
        /// </summary>
        public YardstickRevisionElement YardstickRevision { get; } = new YardstickRevisionElement();

        /// <summary>
        /// ヤードスティック発注者区分コード取得
        /// </summary>
        public YardstickOrdererCategoryCodeElement YardstickOrdererCategoryCode { get; } = new YardstickOrdererCategoryCodeElement();

        /// <summary>
        /// ヤードスティック制定区分コード取得
        /// </summary>
        public YardstickStandardCategoryCodeElement YardstickStandardCategoryCode { get; } = new YardstickStandardCategoryCodeElement();

        /// <summary>
        /// ヤードスティックコード取得
        /// </summary>
        public YardstickCodeElement YardstickCode { get; } = new YardstickCodeElement();

        /// <summary>
        /// 単価表タイプ取得
        /// </summary>
        public PriceTableTypeElement PriceTableType { get; } = new PriceTableTypeElement();

        /// <summary>
        /// 端数処理取得/設定
        /// </summary>
        public YardstickStackRoundSettingEntity RoundSetting { get; set; }

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="priceTableSelectionManager">価格表選択管理</param>
        /// <param name="yardstickData">ヤードスティック計算データ</param>
        /// <param name="unitPriceTableConstitutionEntity">単価表構成エンティティ</param>
        /// <param name="nameItem">名称項目</param>
        /// <param name="node">ノード番号</param>
        /// <param name="isExistsUpperConstructionPackageDetail">上ユニット区分基本単価あり／なし</param>
        /// <exception cref="ArgumentNullException"></exception>
        public YardstickPriceTableSelectionEntity(
            PriceTableSelectionManager priceTableSelectionManager,
            YardstickData yardstickData,
            UnitPriceTableConstitutionEntity unitPriceTableConstitutionEntity,
            PriceTableNameItem nameItem,
            long node,
            bool isExistsUpperConstructionPackageDetail) : base(priceTableSelectionManager, unitPriceTableConstitutionEntity, nameItem, node)
        {
            // 引数チェック
            if (yardstickData == null) throw new ArgumentNullException();

            //価格表構成エンティティを設定
            this.YardstickYear.Value = yardstickData.Year;
            // These six values are the key parts that GetPrimaryKey later combines, in the same
            // order, into the price table primary key.
            this.YardstickMonth.Value = yardstickData.Month;
            this.YardstickRevision.Value = yardstickData.Revision;
            this.YardstickOrdererCategoryCode.Value = yardstickData.OrdererCategoryCode;
            this.YardstickStandardCategoryCode.Value = yardstickData.StandardCategoryCode;
            this.YardstickCode.Value = yardstickData.PriceTableCode;
            // This constructor always sets the screen type to the yardstick detail list; the copy
            // constructor does not set it.
            this.ScreenType = PriceTableSelectionScreenType.YardstickDetail;

            //単価表要素抽出
            switch (yardstickData.PriceTableType)
            {
                // Only special and original price table types get their own stack types; every
                // other type, including an unrecognised one, becomes a plain Yardstick.
                case PriceTableElementType.SpecialYardstick:
                    this.stackType = new StackTypeElement(Privizo.Types.StackType.SpecialYardstick);
                    break;
                case PriceTableElementType.OriginalYardstick:
                    this.stackType = new StackTypeElement(Privizo.Types.StackType.OriginalYardstick);
                    break;
                default:
                    this.stackType = new StackTypeElement(Privizo.Types.StackType.Yardstick);
                    break;
            }

            //管理項目設定
            var yardstick = yardstickData.YardstickDBEntity;
            // A null display code becomes an empty string so the display element never receives
            // null from this record.
            this.DisplayCode.Value = yardstick.YardstickDisplayCode ?? string.Empty;
            // This converted type is also the key used below to pick the round setting, so a value
            // with no matching setting makes the constructor throw.
            this.PriceTableType.Value = yardstick.PriceTableType.ToEnum<PriceTableType>(Privizo.Types.PriceTableType.Default);
            // The source formula and the survey formula element both start from the record's
            // unit-price round formula.
            this.SourceSurveyUnitPriceRoundFormula = yardstick.UnitPriceRoundFormula;
            this.SurveyUnitPriceRoundFormula.Value = yardstick.UnitPriceRoundFormula;
            this.UpdateDate.Value = yardstick.UpdateDate;
            this.StatementYearMonth.Value = yardstick.StatementYearMonth;
            this.Document.Value = yardstick.Document;

            //位置情報は保管しない
            this.Locations = null;

            //表示名設定
            this.SetDefaultNames(yardstick.YardstickName, yardstick.YardstickStandardName, yardstick.UnitFormula, null);
            // The name from the name item wins when one is given; otherwise the default name
            // filled by SetDefaultNames on the line above is used, which is why that call must
            // come first. The summary is passed as null.
            this.Name.Value = this.NameItem?.Name ?? this.DefaultName;
            this.StandardName.Value = this.DefaultStandardName;
            this.Unit.Value = this.DefaultUnit;
            this.Summary.Value = this.DefaultSummary;

            //数量取り出し按配式設定を設定
            this.QuantitySurveyFormula = yardstickData.YardstickUnitPriceTableDBEntity.QuantitySurveyFormula;

            //経費表示集計設定を設定
            // (ヤードスティックのみの場合は 雑費を表示）
            this.ExpenseKindAggregates = stackType.Value == Privizo.Types.StackType.Yardstick
                ? this.PriceTableSelectionManager.StackManager.GetExpenseKindAggregates(yardstickData.AggregateDBEntities, isExistsUpperConstructionPackageDetail)
                : this.PriceTableSelectionManager.StackManager.GetAllExpenseKindAggregates(isExistsUpperConstructionPackageDetail);

            //備考を設定
            var remarks = yardstickData.RemarksDBEntities;
            // When the remarks collection is null, Remarks keeps whatever value it had. Otherwise
            // the rows are joined in the order given, with a line break between them. For example,
            // rows "A", "B" and "C" give "A", "B" and "C" on three lines, and an empty collection
            // gives an empty string.
            if (remarks != null)
            {
                //備考１から順番に備考２、備考３と読み込み、順番に"改行"を挟み込む
                this.Remarks.Value = string.Join(System.Environment.NewLine, remarks.Select(r => r.Remarks).ToArray());
            }

            //価格表コード設定
            this.PriceTableCode = new PriceTableCodeElement(YardstickCode.Value);

            //条件管理エンティティの作成
            this.ConditionManager = new ConditionManager(this, yardstickData);

            //端数処理設定を設定
            var roundSetting = this.PriceTableSelectionManager.Construction.RoundSetting.Yardsticks?.Where(x => x.PriceTableType == this.PriceTableType.Value).FirstOrDefault();
            // The first round setting whose price table type matches is used. If the Yardsticks
            // list is null or nothing matches, a plain Exception is thrown, so no entity exists
            // without a round setting.
            if (roundSetting == null)
            {
                //端数処理設定より取得できない場合はエラー
                throw new Exception();
            }
            // The found setting is wrapped in a yardstick stack round setting entity, which the
            // copy constructor later clones.
            this.RoundSetting = new YardstickStackRoundSettingEntity(roundSetting);
        }

        /// <summary>
        /// 複製用コンストラクタ
        /// </summary>
        /// <param name="source">複製もと</param>
        /// <param name="inheritItem">継承項目</param>
        public YardstickPriceTableSelectionEntity(YardstickPriceTableSelectionEntity source, RegistrationInheritence inheritItem) : base(source, inheritItem)
        {
            //価格表構成エンティティを設定
            this.YardstickYear.Value = source.YardstickYear.Value;
            // The copy constructor reads source.RoundSetting without a null check. The main
            // constructor always sets it or throws, so a source built that way is fine. The
            // setting is taken through Clone rather than by sharing the same reference.
            this.YardstickMonth.Value = source.YardstickMonth.Value;
            this.YardstickRevision.Value = source.YardstickRevision.Value;
            this.YardstickOrdererCategoryCode.Value = source.YardstickOrdererCategoryCode.Value;
            this.YardstickStandardCategoryCode.Value = source.YardstickStandardCategoryCode.Value;
            this.YardstickCode.Value = source.YardstickCode.Value;
            this.PriceTableType.Value = source.PriceTableType.Value;
            this.RoundSetting = source.RoundSetting.Clone();
        }
        #endregion

        #region パブリックメソッド

        /// <summary>
        /// 主キー作成取得
        /// </summary>
        /// <returns></returns>
        public override PriceTablePrimaryKeyEntity GetPrimaryKey()
        {
            // The key order is year, month, revision, orderer category, standard category and
            // code. A system unit-price child under a plain yardstick parent reads its
            // constitution aggregates with this key.
            return new PriceTablePrimaryKeyEntity(
                 YardstickYear.Value,
                 YardstickMonth.Value,
                 YardstickRevision.Value,
                 YardstickOrdererCategoryCode.Value,
                 YardstickStandardCategoryCode.Value,
                 YardstickCode.Value);
        }

        /// <summary>
        /// ドキュメント変換
        /// </summary>
        /// <remarks>
        /// ヤードスティックの場合は<see cref="ResolveAsStackEntity"/>を使用する
        /// </remarks>
        public override IBaseStack ResolveAsDocument(RegistrationInheritence inheritItem) => this.ResolveAsStackEntity(inheritItem);

        /// <summary>
        /// スタックエンティティ変換
        /// </summary>
        /// <param name="inheritItem">継承項目</param>
        /// <returns></returns>
        public override BaseStackEntity ResolveAsStackEntity(RegistrationInheritence inheritItem)
        {
            // This class's copy constructor does not set Condition or Locations. The initializer
            // fills them on the copy from this entity's GetStackCondition and GetLocation.
            var entity = new YardstickPriceTableSelectionEntity(this, inheritItem)
            {
                Condition = this.GetStackCondition(),
                Locations = this.GetLocation(),
            };

            //標準名称を作る。
            entity.StandardName.Value = this.ResolveStandardName();

            //型に合わせたスタックエンティティに変換する
            if (this.StackType.Value == Privizo.Types.StackType.SpecialYardstick)
            {
                // Only a SpecialYardstick is wrapped as a special yardstick stack entity.
                return new SpecialYardstickStackEntity(entity);
            }
            else
            {
                // Both Yardstick and OriginalYardstick end up in an ordinary YardstickStackEntity.
                return new YardstickStackEntity(entity);
            }

        }
        #endregion
    }
}
