/*
 * Holds the common values of an estimate row and keeps its finished quantity in step with its
 * source quantity. A change to SourceQuantity, or a new QuantityRoundSetting, runs
 * CalculateQuantity. That method multiplies the source value by the product of the selected, valid
 * quantity corrections and rounds it by the row's quantity rounding rule before writing Quantity.
 * A direct edit of Quantity is written back into SourceQuantity so it is not recalculated away,
 * and each direction detaches the other's handler while it writes, which keeps the two events from
 * looping. Further helpers filter corrections by target and origin, multiply user-entered unit
 * price rates and pick one rounding setting out of several.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using Newtonsoft.Json;

using Prism.Mvvm;

using Privizo.Common;
using Privizo.Common.Calculator.Types;
using Privizo.Common.Utility;
using Privizo.Core.Elements;
using Privizo.Core.Entities.Master.Corrections;
using Privizo.Core.Entities.Expenses;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.UndoRedo;
using static Privizo.Core.UndoRedo.UndoRedoHistoryAction;
using Privizo.Types;

namespace Privizo.Core.Entities.Stack
{
    /// <summary>スタック</summary>
    public abstract class StackEntity : BaseStackEntity, IStack
    {
        /// <summary>指示行の数量端数処理設定（単価算出表で使用）</summary>
        [JsonProperty]
        private QuantityRoundSettingEntity quantityRoundSetting;
        
        /// <summary>指示行の数量端数処理設定（単価算出表で使用）</summary>
        public QuantityRoundSettingEntity QuantityRoundSetting
        {
            get { return quantityRoundSetting; }
            // Setting the rule recalculates Quantity at once from SourceQuantity; a null rule
            // leaves the result unrounded.
            set { quantityRoundSetting = value; CalculateQuantity(); }
        }
        
        [JsonConstructor]
        protected StackEntity()
        {
            // The field initializer has already built the six flags keyed 1 to 6 before this body
            // runs, so the wrapper sees all of them.
            IsSundryExpenseTargets = new IsTargetElementDictionary(isSundryExpenseTargets);

            // Initialize attaches the quantity handlers; without it neither the recalculation nor
            // the write-back would happen.
            Initialize();
        }

        protected StackEntity(IStack stack) : base(stack)
        {
            IsSundryExpenseTargets = new IsTargetElementDictionary(isSundryExpenseTargets);

            // Handlers are attached before any value is copied, so the SourceQuantity assignment
            // at the end recalculates Quantity. Corrections are copied before that assignment, so
            // the quantity rates already apply. No QuantityRoundSetting is set at this point, so
            // that first result is unrounded.
            Initialize();

            // Special rows drop the display code and keep it as the notation code when the source
            // has none. Example: a source with DisplayCode "A-1" and an empty NotationCode gives
            // DisplayCode "" and NotationCode "A-1", while a source NotationCode "N" is kept as
            // "N".
            if (this is SpecialBasicUnitPriceStackEntity ||
                this is SpecialYardstickStackEntity ||
                this is SpecialMachineOperationStackEntity ||
                this is SpecialConstructionPackageStackEntity)
            {
                DisplayCode.Value = string.Empty;

                DisplaySubCode.Value = stack.DisplaySubCode.Value;

                NotationCode.Value = string.IsNullOrEmpty(stack.NotationCode.Value) ? stack.DisplayCode.Value : stack.NotationCode.Value;
            }
            else
            {
                DisplayCode.Value = stack.DisplayCode.Value;

                DisplaySubCode.Value = stack.DisplaySubCode.Value;

                NotationCode.Value = stack.NotationCode.Value;
            }

            Name.Value = stack.Name.Value;

            StandardName.Value = stack.StandardName.Value;

            SourceGeneralUnitPrice.Value = stack.SourceGeneralUnitPrice.Value;

            GeneralUnitPrice.Value = stack.GeneralUnitPrice.Value;

            SourceUnitPrice.Value = stack.SourceUnitPrice.Value;

            UnitPrice.Value = stack.UnitPrice.Value;

            IsUserInputUnitPrice.Value = stack.IsUserInputUnitPrice.Value;

            UnitPriceRoundFormula.Value = stack.UnitPriceRoundFormula.Value;

            Unit.Value = stack.Unit.Value;
            
            SourcePrice.Value = stack.SourcePrice.Value;

            Price.Value = stack.Price.Value;

            PriceRoundFormula.Value = stack.PriceRoundFormula.Value;

            UnitPriceCorrection = stack.UnitPriceCorrection.Clone();

            Corrections.AddRange(stack.Corrections.Clone());

            ExpenseKindAggregates = stack.ExpenseKindAggregates.Clone();

            IsSundryExpenseTargets.CopyFrom(stack.IsSundryExpenseTargets);

            Summary.Value = stack.Summary.Value;

            Remarks.Value = stack.Remarks.Value;

            Memo.Value = stack.Memo.Value;

            ConstitutionSequence = stack.ConstitutionSequence.Clone();

            // This assignment is what fills Quantity for the copy; Quantity itself is never copied
            // from the source stack.
            SourceQuantity.Value = stack.SourceQuantity.Value;
        }

        private void Initialize()
        {
            // 数量が変更された時に計算する
            SourceQuantity.PropertyChanged += SourceQuantity_PropertyChanged;
            // Both handlers stay attached for the life of the object; the code below detaches them
            // only briefly while it writes the other value.
            Quantity.PropertyChanged += Quantity_PropertyChanged;
        }

        private void SourceQuantity_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // 算出された数量単位数量が更新されたら合計計算をする
            CalculateQuantity();
        }

        private void Quantity_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // 仕上数量が変更されたら仕上数量から自動計算で数量が計算されないように値を逆流させる
            SourceQuantity.PropertyChanged -= SourceQuantity_PropertyChanged;
            // Detaching first keeps this write from running CalculateQuantity, which would
            // overwrite the value just entered. From then on SourceQuantity holds the finished
            // value, so a later recalculation applies the rates to it: with a rate of 1.5, an
            // entered 10 becomes 15 the next time CalculateQuantity runs.
            SourceQuantity.Value = Quantity.Value;
            SourceQuantity.PropertyChanged += SourceQuantity_PropertyChanged;
        }

        #region 問答無用費用区分集約

        /// <summary>無償支給対象フラグを持っているか</summary>
        [JsonIgnore]
        public bool IsSuppliedGoodsTarget => ExpenseKindAggregates.Any(x => x.ExpenseKindAggregateType.Value == ExpenseKindAggregateType.SuppliedGoods && x.IsSelected.Value);

        /// <summary>機器貸与損料算出対象かどうか</summary>
        [JsonIgnore]
        public bool IsFreeLoanMachineTarget => ExpenseKindAggregates.Any(x => x.ExpenseKindAggregateType.Value == ExpenseKindAggregateType.FreeLoanMachine && x.IsSelected.Value);

        /// <summary>雑材料の契約計算書算出対象フラグ１</summary>
        [JsonIgnore]
        public IsTargetElement IsSundryExpenseTarget1 => isSundryExpenseTargets[1];

        /// <summary>雑材料の契約計算書算出対象フラグ２</summary>
        [JsonIgnore]
        public IsTargetElement IsSundryExpenseTarget2 => isSundryExpenseTargets[2];

        /// <summary>雑材料の契約計算書算出対象フラグ３</summary>
        [JsonIgnore]
        public IsTargetElement IsSundryExpenseTarget3 => isSundryExpenseTargets[3];

        /// <summary>雑材料の契約計算書算出対象フラグ４</summary>
        [JsonIgnore]
        public IsTargetElement IsSundryExpenseTarget4 => isSundryExpenseTargets[4];

        /// <summary>雑材料の契約計算書算出対象フラグ５</summary>
        [JsonIgnore]
        public IsTargetElement IsSundryExpenseTarget5 => isSundryExpenseTargets[5];

        /// <summary>雑材料の契約計算書算出対象フラグ６</summary>
        [JsonIgnore]
        public IsTargetElement IsSundryExpenseTarget6 => isSundryExpenseTargets[6];

        /// <summary>雑材料の契約計算書算出対象フラグ辞書</summary>
        [JsonIgnore]
        public IsTargetElementDictionary IsSundryExpenseTargets { get; private set; }
        
        /// <summary>
        /// Json.NET serializes this private field. IsSundryExpenseTargets wraps it and
        /// IsSundryExpenseTarget1 to 6 index it directly, so keys 1 to 6 must remain or those
        /// properties throw KeyNotFoundException.
        /// </summary>
        [JsonProperty]
        [SuppressMessage("Style", "IDE1006: 命名スタイル", Justification = "名前を pascal にしたいがシリアライズがうまくいかないため")]
        Dictionary<int, IsTargetElement> isSundryExpenseTargets = new Dictionary<int, IsTargetElement>()
        {
            [1] = new IsTargetElement(),
            [2] = new IsTargetElement(),
            [3] = new IsTargetElement(),
            [4] = new IsTargetElement(),
            [5] = new IsTargetElement(),
            [6] = new IsTargetElement()
        };

        /// <summary>
        /// 指定された問答無用費用区分集約タイプの項目をすべて OFF にします
        /// </summary>
        /// <param name="expenseKindAggregateType"></param>
        public void TurnOffSpecificTypeExpenseKindAggregates(ExpenseKindAggregateType expenseKindAggregateType)
        {
            // The matches are copied into an array first, so only flags that are on when the call
            // starts are handled, and the loop never enumerates ExpenseKindAggregates while the
            // flags change.
            ExpenseKindAggregateEntity[] aggregates = ExpenseKindAggregates
                .Where(x => x.ExpenseKindAggregateType.Value == expenseKindAggregateType && x.IsSelected.Value)
                .ToArray();

            foreach (var aggregate in aggregates)
            {
                // The previous state is captured before the change so that the undo action can
                // restore it.
                var before = aggregate.IsSelected.Clone();

                // Each aggregate gets its own undo entry: the first action turns the flag off and
                // the second puts back the captured value.
                UndoRedo.UndoRedo.AddUndo(() => aggregate.IsSelected.Value = false,
                    () => aggregate.IsSelected.Value = before.Value);
            }
        }

        #endregion

        #region 数量算出

        public DisplayCodeElement DisplayCode { get; } = new DisplayCodeElement(string.Empty);

        public DisplayCodeElement DisplaySubCode { get; } = new DisplayCodeElement(string.Empty);

        public NotationCodeElement NotationCode { get; } = new NotationCodeElement(string.Empty);

        public NameElement Name { get; } = new NameElement(string.Empty);

        public StandardNameElement StandardName { get; } = new StandardNameElement(string.Empty);

        /// <summary>単価算出表に算出された元の単価</summary>
        public UnitPriceElement SourceGeneralUnitPrice { get; } = new UnitPriceElement(0);

        /// <summary>単価算出表での補正が適応された単価</summary>
        public UnitPriceElement GeneralUnitPrice { get; } = new UnitPriceElement(0);

        /// <summary>仕訳の単価の元となる側の単価（元の単価）</summary>
        public UnitPriceElement SourceUnitPrice { get; } = new UnitPriceElement(0);

        /// <summary>仕訳の単価</summary>
        public virtual UnitPriceElement UnitPrice { get; } = new UnitPriceElement(0);

        /// <summary>単価が利用者による入力値であるか</summary>
        public IsTargetElement IsUserInputUnitPrice { get; } = new IsTargetElement(false);

        /// <summary>補正の端数処理計算式</summary>
        public Element<string> UnitPriceRoundFormula { get; } = new Element<string>("{1}");

        /// <summary>単価算出表の補正から算出された元の数量</summary>
        public QuantityElement SourceQuantity { get; } = new QuantityElement(0);

        /// <summary>仕上げ数量（単品や付帯作業の構成数になるとき単価算出表にある値とは変更されうる）</summary>
        public QuantityElement Quantity { get; } = new QuantityElement(0);

        /// <summary>単位</summary>
        public UnitElement Unit { get; } = new UnitElement(string.Empty);

        /// <summary>単価算出表での補正が適応された金額</summary>
        public PriceElement SourcePrice { get; } = new PriceElement(0);

        /// <summary>金額</summary>
        public PriceElement Price { get; } = new PriceElement(0);

        /// <summary>補正の端数処理計算式</summary>
        public Element<string> PriceRoundFormula { get; } = new Element<string>("{1}");

        /// <summary>仕上げ数量に影響する製品系費用の算定対象</summary>
        public StackExpenseTargetAreaEntity ExpenseTargetArea { get; } = new StackExpenseTargetAreaEntity();

        /// <summary>スタックが持つエリア1</summary>
        public StackAreaEntity StackArea1 { get; } = new StackAreaEntity();

        /// <summary>スタックが持つエリア2</summary>
        public StackAreaEntity StackArea2 { get; } = new StackAreaEntity();


        /// <summary>単価の補正値とプロパティ</summary>
        public UnitPriceCorrectionEntity UnitPriceCorrection { get; set; } = new UnitPriceCorrectionEntity();

        /// <summary>補正</summary>
        public ObservableCollection<CorrectionEntity> Corrections { get; } = new ObservableCollection<CorrectionEntity>();

        /// <summary>問答無用費用区分集約</summary>
        public IEnumerable<ExpenseKindAggregateEntity> ExpenseKindAggregates { get; set; } = Enumerable.Empty<ExpenseKindAggregateEntity>();

        /// <summary>まとめ</summary>
        public SummaryElement Summary { get; } = new SummaryElement(string.Empty);

        /// <summary>備考</summary>
        public RemarksElement Remarks { get; } = new RemarksElement(string.Empty);

        /// <summary>メモ</summary>
        public MemoElement Memo { get; } = new MemoElement(string.Empty);

        /// <summary>生成された仕訳行ごとの費用区分金額のリスト</summary>
        public IEnumerable<StackExpenseKindAggregateItemEntity> StackExpenseKindAggregateItems { get; set; } = Enumerable.Empty<StackExpenseKindAggregateItemEntity>();

        /// <summary>ACCESS-DWH での同名スタック名称を特定する為の連番を取得または設定（単価算出表で使用）</summary>
        public Element<short> ConstitutionSequence { get; } = new Element<short>(0);

        public IsVisibleElement IsVisibleLatestUpdateIcon { get; private set; } = new IsVisibleElement(false);

        public IsVisibleElement IsVisibleConditionLinkIcon { get; private set; } = new IsVisibleElement(false);

        /// <summary>数量補正値を取得する</summary>
        /// <returns>数量補正値</returns>
        private decimal GetQuantityCorrectionRate()
        {
            // Only selected, valid quantity corrections whose origin is not a market unit price
            // count here.
            var corrections = GetValidCorrections(CorrectionTargetType.Quantity, false);

            // Starting from one means a row with no quantity corrections keeps its source quantity
            // unchanged.
            var quantityRate = decimal.One;

            var rates = corrections.Select(x => x.CorrectionValue.Value).ToArray();

            // 補正値に設定された割合を掛け続ける
            foreach (var rate in rates)
            {
                // Rates are chained in list order through MultiplyDecimal; for rates 1.2 and 0.5
                // the result is 1 × 1.2 × 0.5.
                quantityRate = quantityRate.MultiplyDecimal(rate);
            }

            return quantityRate;
        }

        /// <summary>
        /// 単価補正項目のリストを取得する
        /// </summary>
        /// <returns></returns>
        public virtual IEnumerable<CorrectionEntity> GetUnitPriceCorrections() => GetValidCorrections(CorrectionTargetType.UnitPrice, false);

        /// <summary>
        /// 単価補正項目のリストを取得する
        /// </summary>
        /// <returns></returns>
        public virtual IEnumerable<CorrectionEntity> GetMarketUnitPriceCorrections() => GetValidCorrections(CorrectionTargetType.UnitPrice, true);

        /// <summary>
        /// 金額補正項目のリストを取得する
        /// </summary>
        /// <returns></returns>
        public virtual IEnumerable<CorrectionEntity> GetPriceCorrections() => GetValidCorrections(CorrectionTargetType.Price, false);

        /// <summary>
        /// 単価補正項目のリストを取得する
        /// </summary>
        /// <param name="correctionTargetType"></param>
        /// <param name="isMarketUnitPrice"></param>
        /// <returns></returns>
        private IEnumerable<CorrectionEntity> GetValidCorrections(CorrectionTargetType correctionTargetType, bool isMarketUnitPrice)
        {
            // 補正値がないときは何もしない
            if (Corrections != null)
            {
                // A correction qualifies only when its target matches, it is selected, it is not
                // invalid, and its origin's market-price flag equals isMarketUnitPrice. ToArray
                // returns a snapshot, so later changes to Corrections do not alter the result.
                return Corrections.Where(x => x.CorrectionTarget.Value == correctionTargetType && x.IsSelected.Value && !x.IsInvalid.Value && x.CorrectionOrigin.Value.IsMarketUnitPriceOrigin() == isMarketUnitPrice).ToArray();                
            }

            // 補正値がないときは何もしない
            return Enumerable.Empty<CorrectionEntity>();
        }

        /// <summary>
        /// Multiplies the rates of the selected, valid unit price corrections that were entered by
        /// hand, ignoring every other origin, and returns zero rather than one when there are none.
        /// </summary>
        public virtual decimal GetCorrectionsTotalCorrectionValue()
        {
            // This check comes first because Aggregate without a seed throws
            // InvalidOperationException on an empty sequence.
            if(Corrections is null || !Corrections.Any(x=> x.CorrectionTarget.Value == CorrectionTargetType.UnitPrice && x.IsSelected.Value && !x.IsInvalid.Value && x.CorrectionOrigin.Value == CorrectionOriginType.Input))
            {
                return decimal.Zero;
            }

            // Uses plain decimal multiplication, unlike the MultiplyDecimal used for quantity
            // rates; rates 1.1 and 0.9 give 0.99.
            return Corrections.Where(x => 
                    x.CorrectionTarget.Value == CorrectionTargetType.UnitPrice
                    && x.IsSelected.Value && !x.IsInvalid.Value
                    && x.CorrectionOrigin.Value == CorrectionOriginType.Input
                    )
                .Select(x => x.CorrectionValue.Value)
                .Aggregate((now, next) => now * next);
        }


        /// <summary>
        /// 指定の補正項目から優むべき端数処理設定を1つ取得します
        /// </summary>
        /// <param name="corrections">補正項目一覧</param>
        /// <returns>優むべき端数処理設定</returns>
        public CorrectionRoundSetting GetStrongestCorrectionRoundSetting(IEnumerable<CorrectionEntity> corrections)
        {
            // 補正の端数処理設定がなければ nullを返す
            if (!corrections.Any(x => x.RoundSetting != null))
            {
                // This also covers an empty list; a null list throws ArgumentNullException from
                // Any.
                return null;
            }

            // Settings are compared in list order, and a later one replaces the current choice
            // only when a rule below favours it, so ties keep the earlier setting. The first rule
            // applies when neither setting uses yen-stop or significant digits and takes the
            // smaller RoundLength: lengths 3 then 2 give 2. The second favours a
            // significant-digits setting over one without, or the smaller SignificantDigitsLength
            // when both have one. The third favours a yen-stop setting over one without, or the
            // larger YenStopLength, compared as int, when both have one.
            CorrectionRoundSetting strongestRoundSetting = null;

            // すべての端数処理設定を優劣に基づいて比較していく
            foreach (var roundSetting in corrections.Where(x => x.RoundSetting != null))
            {
                if (strongestRoundSetting == null)
                {
                    // 最初は比較条件がないので補正項目１の設定を採用する
                    strongestRoundSetting = roundSetting.RoundSetting;
                }
                else if (strongestRoundSetting.IsYenStop.Value == false &&
                    roundSetting.RoundSetting.IsYenStop.Value == false &&
                    strongestRoundSetting.IsSignificantDigits.Value == false &&
                    roundSetting.RoundSetting.IsSignificantDigits.Value == false &&
                    strongestRoundSetting.RoundLength.Value > roundSetting.RoundSetting.RoundLength.Value)
                {
                    // 「小数桁数設定」が適用されているときは桁数の大きい値を優先する
                    strongestRoundSetting = roundSetting.RoundSetting;
                }
                else if(((strongestRoundSetting.IsSignificantDigits.Value == false && roundSetting.RoundSetting.IsSignificantDigits.Value)) ||
                    (strongestRoundSetting.IsSignificantDigits.Value && roundSetting.RoundSetting.IsSignificantDigits.Value &&
                    strongestRoundSetting.SignificantDigitsLength.Value > roundSetting.RoundSetting.SignificantDigitsLength.Value))
                {
                    // 「有効数字設定」が適用されていないときは「有効数字設定」を優先する
                    // 「有効数字設定」と「有効数字設定」が適用されているときは、桁数の大きい値を優先する
                    strongestRoundSetting = roundSetting.RoundSetting;

                }
                else if ((!strongestRoundSetting.IsYenStop.Value && roundSetting.RoundSetting.IsYenStop.Value) ||
                    (strongestRoundSetting.IsYenStop.Value && roundSetting.RoundSetting.IsYenStop.Value &&
                    (int)strongestRoundSetting.YenStopLength.Value < (int)roundSetting.RoundSetting.YenStopLength.Value))
                {
                    // 大きいほうの端数規格で優先する
                    strongestRoundSetting = roundSetting.RoundSetting;
                }
            }

            // Never null here, since the guard above ensured that at least one setting exists.
            return strongestRoundSetting;
        }

        /// <summary>数量を算出する</summary>
        [SuppressMessage("Usage", "CA2201:例外の種類を明確にする必要があります", Justification = "任意に指定する意図")]
        public void CalculateQuantity()
        {
            // SetQuantity detaches the write-back handler so the computed value is not copied into
            // SourceQuantity; otherwise the corrected value would become the new source and the
            // rates would be applied again on the next recalculation.
            void SetQuantity(string value)
            {
                // 仕上数量を計算した後はまた逆流を戻すため一時的に止める
                Quantity.PropertyChanged -= Quantity_PropertyChanged;

                Quantity.Value = value;

                // 逆流を開始
                Quantity.PropertyChanged += Quantity_PropertyChanged;
            }

            string GetRoundedQuantity(BigDecimalGm quantity)
            {
                // ３桝は数量端数設定を持たないため置き換えない
                if (QuantityRoundSetting == null)
                {
                    // Without a quantity rounding rule, the product is written unrounded.
                    return quantity.ToString();
                }

                return CalculateRounded(quantity, QuantityRoundSetting).ToString();
            }

            // Maps the rule's RoundMethod to the matching BigDecimalGm call, passing each one the
            // rule's RoundLength.
            BigDecimalGm CalculateRounded(BigDecimalGm quantity, QuantityRoundSettingEntity round)
            {
                BigDecimalGm result;

                switch (round.RoundMethod.Value)
                {
                    case RoundMethodType.None:
                        // None keeps the product exactly as multiplied.
                        result = quantity;
                        break;
                    case RoundMethodType.Round_Down:
                        result = BigDecimalGm.RoundDown(quantity, round.RoundLength.Value);
                        break;
                    case RoundMethodType.Rounded_JIS:
                        result = BigDecimalGm.RoundJIS(quantity, round.RoundLength.Value);
                        break;
                    case RoundMethodType.Round_Up:
                        result = BigDecimalGm.RoundUp(quantity, round.RoundLength.Value);
                        break;
                    case RoundMethodType.Round:
                        result = BigDecimalGm.Round(quantity, round.RoundLength.Value);
                        break;
                    case RoundMethodType.Round56:
                        result = BigDecimalGm.Round56(quantity, round.RoundLength.Value);
                        break;
                    case RoundMethodType.Round_Down_M:
                        result = BigDecimalGm.RoundDownM(quantity, round.RoundLength.Value);
                        break;
                    case RoundMethodType.Left_Rounded_JIS:
                        result = BigDecimalGm.LeftRoundJIS(quantity, round.RoundLength.Value);
                        break;
                    case RoundMethodType.Left_Round_Up:
                        result = BigDecimalGm.LeftRoundUp(quantity, round.RoundLength.Value);
                        break;
                    case RoundMethodType.Left_Round:
                        result = BigDecimalGm.LeftRound(quantity, round.RoundLength.Value);
                        break;
                    case RoundMethodType.Left_Round56:
                        result = BigDecimalGm.LeftRound56(quantity, round.RoundLength.Value);
                        break;
                    default:
                        // Any RoundMethodType value not listed above stops the calculation with
                        // NotSupportedException and leaves Quantity unchanged.
                        throw new NotSupportedException($"サポートされていない数量端数処理タイプ {round.RoundMethod.Value}");
                }

                return result;
            }

            // A null or empty source quantity is copied straight to Quantity, and the method stops
            // before any number is parsed. Otherwise the source is multiplied by the quantity
            // rate, rounded and written: a source of "10" with a single rate of 1.5 and no
            // rounding rule gives the string form of 15.
            if (string.IsNullOrEmpty(SourceQuantity.Value))
            {
                // 単価算出表で代価(単位を持たない断面積行、細目行)として作成されるスタックの場合は数量を持たない
                // 自動計算したときにエラーになる
                SetQuantity(SourceQuantity.Value);

                return;
            }

            // 数量補正値を取得する
            var quantityRate = GetQuantityCorrectionRate();

            // 計算する
            var src = new BigDecimalGm(SourceQuantity.Value) * new BigDecimalGm(quantityRate);

            // 算出された仕上数量端数処理
            string quantity = GetRoundedQuantity(src);

            // 仕上数量に代入する
            SetQuantity(quantity);
        }

        #endregion
    }
}
