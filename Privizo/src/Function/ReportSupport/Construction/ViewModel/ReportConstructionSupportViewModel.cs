/*
 * Keeps a bid amount and a vertical slider in step in two modes. In the random coefficient mode
 * the slider value is a coefficient applied to the estimated basis price. In the construction
 * price mode it is a 0–1 position between the random maximum price and the default construction
 * price. Typed prices go through InputPrice into ChangedLimitSelectType, which sets the amount and
 * slider ranges, clamps the amount and places the slider, while key presses move the slider
 * directly. The slider change handler then recomputes limit prices, the amount, the ratio text and
 * label positions, using the shared operation state to decide whether the amount drives the slider
 * or the slider drives the amount.
 */
using Prism.Mvvm;
using Reactive.Bindings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Privizo.Function.ReportSupport.Construction.Model;
using Privizo.Pages.ExpenseDetails.ViewModel;

namespace Privizo.Function.ReportSupport.Construction.ViewModel
{
    /// <summary>
    /// The public operation state field is read and written by several methods below. Any new entry
    /// point that changes the amount or the slider must set it first, or the slider handler will
    /// treat the change as a slider move and overwrite the amount.
    /// </summary>
    public class ReportConstructionSupportViewModel : BindableBase
    {
        /// <summary>
        /// ビューの現在の操作状態
        /// </summary>
        public ReportConstructionSupportViewOperationType ReportConstructionSupportViewOperationState;

        /// <summary>
        /// Vertical pixel span used by CreateSliderMargin: a label for the slider maximum gets top
        /// offset 0, and a label for the slider minimum gets 125.
        /// </summary>
        private double SliderHeight => 125.0;

        /// <summary>
        /// Supplies the basis price, the coefficient list, the default construction price and the
        /// rounding formula. Throughout this class the first coefficient is taken as the upper end
        /// and the last as the lower end.
        /// </summary>
        private AdjustmentSupportAssortment AdjustmentSupportAssortment { get; }

        /// <summary>
        /// ランダム係数の上限金額
        /// </summary>
        decimal RandomMaxPrice => AdjustmentSupportAssortment.EstimatedBasisPrice * AdjustmentSupportAssortment.RandomCoefficients.First();

        /// <summary>
        /// ランダム係数の下限金額
        /// </summary>
        decimal RandomMinPrice => AdjustmentSupportAssortment.EstimatedBasisPrice * AdjustmentSupportAssortment.RandomCoefficients.Last();

        /// <summary>
        /// 常備福濃工事金額の上限金額
        /// </summary>
        decimal ConstructionDiffPrice => AdjustmentSupportAssortment.DefaultConstructionPrice - RandomMaxPrice;

        /// <summary>
        /// ランダム係数のTick
        /// </summary>
        DoubleCollection Ticks { get; }

        /// <summary>
        /// 医療費内訳画面の項目リスト
        /// </summary>
        public ReactivePropertySlim<IEnumerable<ExpenseItemViewModel>> RpCombinedItems { get; }
        
        /// <summary>
        /// Tick表示フラグ
        /// </summary>
        public ReactivePropertySlim<bool> RpIsTickVisible { get; }

        /// <summary>
        /// These five texts are written only by SetScaleText. The up and down texts are emptied
        /// when the slider sits at the matching end.
        /// </summary>
        public ReactivePropertySlim<string> RpScaleUpText {get;}
        public ReactivePropertySlim<string> RpScaleDownText { get; }
        public ReactivePropertySlim<string> RpCoefficientUpText { get; }
        public ReactivePropertySlim<string> RpCoefficientDownText { get; }
        public ReactivePropertySlim<string> RpCoefficientCurrentText { get; }

        /// <summary>
        /// 予定価格文言のスライダーをもとにした位置
        /// </summary>
        public ReactivePropertySlim<Thickness> RpEstimatedPriceThickness { get; }
        /// <summary>
        /// ランダム最大文言のスライダーをもとにした位置
        /// </summary>
        public ReactivePropertySlim<Thickness> RpRandamMaxThickness {get;}
        /// <summary>
        /// ランダム最小文言のスライダーをもとにした位置
        /// </summary>
        public ReactivePropertySlim<Thickness> RpRandamMinThickness { get; }
        /// <summary>
        /// 上側限界価格文言のスライダーをもとにした位置
        /// </summary>
        public ReactivePropertySlim<Thickness> RpScaleUpTextThickness { get; }
        /// <summary>
        /// 下側限界価格文言のスライダーをもとにした位置
        /// </summary>
        public ReactivePropertySlim<Thickness> RpScaleDownTextThickness { get; }

        /// <summary>
        /// 入札額調整
        /// </summary>
        public ReactivePropertySlim<decimal> RpBiddingAmountAdjustment { get; }

        /// <summary>
        /// 入札額調整欄の最大値
        /// </summary>
        public ReactivePropertySlim<decimal> RpBiddingAmountMaxValue { get; }

        /// <summary>
        /// 入札額調整欄の最小値
        /// </summary>
        public ReactivePropertySlim<decimal> RpBiddingAmountMinValue { get; }

        /// <summary>
        /// デフォルトの発注工事価格を積算価格から計算するかのフラグ
        /// </summary>
        public ReactivePropertySlim<bool> RpIsCalculatedDefaultConstructionPrice { get; }

        /// <summary>
        /// 積算価格に対する割合文言
        /// </summary>
        public ReactivePropertySlim<string> RpBiddingAmountRatio { get; }

        /// <summary>
        /// 調整金額選択モード
        /// </summary>
        public ReactivePropertySlim<LimitSelectMode> RpLimitSelectMode { get; }

        /// <summary>
        /// 調整金額の範囲内であるかのフラグ
        /// </summary>
        public ReadOnlyReactivePropertySlim<bool> RpIsLimitRange { get; }

        /// <summary>
        /// スライダーの値
        /// </summary>
        public ReactiveProperty<double> RpSliderValue { get; }

        /// <summary>
        /// スライダーの最小値
        /// </summary>
        public ReactivePropertySlim<double> RpSliderMinValue { get; }

        /// <summary>
        /// スライダーの最大値
        /// </summary>
        public ReactivePropertySlim<double> RpSliderMaxValue { get; }

        /// <summary>
        /// スライダーのTick
        /// </summary>
        public ReactivePropertySlim<DoubleCollection> RpTicks { get; }

        /// <summary>
        /// Upper and lower limit prices and their coefficients are written by CalculateLimitPrice
        /// and read by SetScaleText for text and label positions.
        /// </summary>
        public ReactivePropertySlim<decimal> RpUpperLimitPrice { get; }

        public ReactivePropertySlim<decimal> RpLowerLimitPrice { get; }

        public ReactivePropertySlim<double> RpUpperCoefficient { get; }

        public ReactivePropertySlim<double> RpLowerCoeficient { get; }

        /// <summary>
        /// 工事価格のみの表示モードかのフラグ
        /// </summary>
        public ReactivePropertySlim<bool> RpIsOnlyConstructionPriceMode { get; }

        /// <summary>
        /// 最高価格が算出されるかのフラグ
        /// </summary>
        public ReactivePropertySlim<bool> RpHasLimitPriceMax { get; }

        /// <summary>
        /// 前回のランダム係数文字列
        /// </summary>
        private string PreviousRandomCoefficientString { get; set; }

        /// <summary>
        /// Starts in the random coefficient mode with the bid amount at the random maximum price;
        /// the mode setup places the slider, and each slider move recomputes the prices.
        /// </summary>
        public ReportConstructionSupportViewModel(double sliderHeight, IEnumerable<ExpenseItemViewModel> combinedItems, AdjustmentSupportAssortment adjustmentSupportAssortment)
        {
            AdjustmentSupportAssortment = adjustmentSupportAssortment;
            Ticks = new DoubleCollection(adjustmentSupportAssortment.RandomCoefficients.Select(x => (double)x));

            RpCombinedItems = new ReactivePropertySlim<IEnumerable<ExpenseItemViewModel>>(combinedItems);
            RpIsTickVisible = new ReactivePropertySlim<bool>();
            RpScaleUpText = new ReactivePropertySlim<string>();
            RpScaleDownText = new ReactivePropertySlim<string>();
            RpCoefficientUpText = new ReactivePropertySlim<string>();
            RpCoefficientDownText = new ReactivePropertySlim<string>();
            RpCoefficientCurrentText = new ReactivePropertySlim<string>();
            RpEstimatedPriceThickness = new ReactivePropertySlim<Thickness>();
            RpRandamMaxThickness = new ReactivePropertySlim<Thickness>();
            RpRandamMinThickness = new ReactivePropertySlim<Thickness>();
            RpScaleUpTextThickness = new ReactivePropertySlim<Thickness>();
            RpScaleDownTextThickness = new ReactivePropertySlim<Thickness>();
            RpBiddingAmountAdjustment = new ReactivePropertySlim<decimal>(RandomMaxPrice);
            RpBiddingAmountMaxValue = new ReactivePropertySlim<decimal>();
            RpBiddingAmountMinValue = new ReactivePropertySlim<decimal>();
            RpIsCalculatedDefaultConstructionPrice = new ReactivePropertySlim<bool>(adjustmentSupportAssortment.IsCalculatedDefaultConstructionPrice);
            RpBiddingAmountRatio = new ReactivePropertySlim<string>();
            RpLimitSelectMode = new ReactivePropertySlim<LimitSelectMode>(LimitSelectMode.RandomMaxPrice);
            RpIsLimitRange = RpLimitSelectMode.Select(x => x == LimitSelectMode.RandomMaxPrice).ToReadOnlyReactivePropertySlim();
            RpSliderValue = new ReactiveProperty<double>();
            RpSliderMinValue = new ReactivePropertySlim<double>();
            RpSliderMaxValue = new ReactivePropertySlim<double>();
            RpTicks = new ReactivePropertySlim<DoubleCollection>();
            RpUpperLimitPrice = new ReactivePropertySlim<decimal>();
            RpLowerLimitPrice = new ReactivePropertySlim<decimal>();
            RpUpperCoefficient = new ReactivePropertySlim<double>();
            RpLowerCoeficient = new ReactivePropertySlim<double>();
            RpIsOnlyConstructionPriceMode = new ReactivePropertySlim<bool>();
            RpHasLimitPriceMax = new ReactivePropertySlim<bool>(adjustmentSupportAssortment.LimitPriceMax.HasValue);

            RpSliderValue.PropertyChanged += RpSliderValue_PropertyChanged;
            RpLimitSelectMode.Subscribe(ChangedLimitSelectType);
        }

        /// <summary>
        /// キー操作
        /// </summary>
        /// <param name="key"></param>
        public void ResolveKeyInput(Key key)
        {
            // Keys other than Up and Down are ignored in both modes, and any other mode throws.
            switch (RpLimitSelectMode.Value)
            {
                case LimitSelectMode.RandomMaxPrice:
                    // Up and Down jump to the neighbouring coefficient, either the next tick or
                    // the slider end, so the key never stops between ticks.
                    if (key == Key.Up || key == Key.Down)
                    {
                        if (key == Key.Up)
                        {
                            RpSliderValue.Value = GetUpperCoefficient(RpSliderValue.Value);
                        }
                        else if (key == Key.Down)
                        {
                            RpSliderValue.Value = GetLowerCoefficient(RpSliderValue.Value);
                        }
                    }
                    break;
                case LimitSelectMode.ConstructionPrice:
                    if (key == Key.Up || key == Key.Down)
                    {
                        if (key == Key.Up)
                        {
                            // The construction slider runs from 0 to 1, so each press moves it by
                            // 0.001. A value already at or above 1 is set to 1, and on Down a
                            // value at or below 0 is set to 0.
                            RpSliderValue.Value = RpSliderValue.Value < 1 ? RpSliderValue.Value + 0.001 : 1;
                        }
                        else if (key == Key.Down)
                        {
                            RpSliderValue.Value = RpSliderValue.Value > 0 ? RpSliderValue.Value - 0.001 : 0;
                        }
                    }
                    break;
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// A null price is ignored. Otherwise the state is set to InputBiddingAmountAdjustment
        /// before anything else, so the later recalculation keeps the typed amount instead of
        /// deriving it from the slider.
        /// </summary>
        public void InputPrice(double? price)
        {
            if (price == null)
            {
                return;
            }

            ReportConstructionSupportViewOperationState = ReportConstructionSupportViewOperationType.InputBiddingAmountAdjustment;

            RpBiddingAmountAdjustment.Value = (decimal)price.Value;
            // Re-running the mode setup with the unchanged mode clamps the typed amount into the
            // current range and moves the slider to match it.
            ChangedLimitSelectType(RpLimitSelectMode.Value);
        }

        /// <summary>
        /// 値を元にスライダーマージンを算出する
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private Thickness CreateSliderMargin(double value, (double left, double top, double right, double bottom) addMargin)
        {
            // Maps the value to its share of the slider range, inverted so larger values sit
            // higher. For example, with range 0.9–1.1 and value 1.0 the ratio is 0.5, giving a top
            // offset of 62.5 plus the extra top margin.
            double ratio = 1 - ((value - RpSliderMinValue.Value) / (RpSliderMaxValue.Value - RpSliderMinValue.Value));

            return new Thickness(addMargin.left, SliderHeight * ratio + addMargin.top, addMargin.right, addMargin.bottom);
        }

        /// <summary>
        /// 調整金額選択モードを変更した際の工事金額、下限金額、上限金額、ランダム係数の最大値・最小値を変更
        /// </summary>
        /// <param name="newValue"></param>
        /// <exception cref="NotSupportedException"></exception>
        private void ChangedLimitSelectType(LimitSelectMode newValue)
        {
            // Clamps the amount into the current range first, checking the minimum before the
            // maximum, then converts the amount to a slider value for the given mode.
            double GetSliderValue(LimitSelectMode mode)
            {
                if(RpBiddingAmountAdjustment.Value < RpBiddingAmountMinValue.Value)
                {
                    RpBiddingAmountAdjustment.Value = RpBiddingAmountMinValue.Value;
                }
                else if(RpBiddingAmountAdjustment.Value > RpBiddingAmountMaxValue.Value)
                {
                    RpBiddingAmountAdjustment.Value = RpBiddingAmountMaxValue.Value;
                }

                if (mode == LimitSelectMode.RandomMaxPrice)
                {
                    // A zero minimum or an amount at the minimum maps to the last (lower)
                    // coefficient, and an amount at the maximum maps to the first. Any other
                    // amount becomes amount divided by basis price, for example 9,800,000 /
                    // 10,000,000 = 0.98.
                    if(RpBiddingAmountMinValue.Value == 0 || RpBiddingAmountAdjustment.Value == RpBiddingAmountMinValue.Value)
                    {
                        return (double)AdjustmentSupportAssortment.RandomCoefficients.Last();
                    }
                    else if(RpBiddingAmountAdjustment.Value == RpBiddingAmountMaxValue.Value)
                    {
                        return (double)AdjustmentSupportAssortment.RandomCoefficients.First();
                    }
                    return (double)(RpBiddingAmountAdjustment.Value / AdjustmentSupportAssortment.EstimatedBasisPrice);
                }
                else if (mode == LimitSelectMode.ConstructionPrice)
                {
                    // Returning 0 when ConstructionDiffPrice is 0 also avoids a decimal division
                    // by zero, which would throw. Otherwise the position is (amount − minimum) /
                    // ConstructionDiffPrice.
                    if (RpBiddingAmountAdjustment.Value == 0 || RpBiddingAmountAdjustment.Value == RpBiddingAmountMinValue.Value || ConstructionDiffPrice == 0)
                    {
                        return 0;
                    }
                    else if (RpBiddingAmountAdjustment.Value == RpBiddingAmountMaxValue.Value)
                    {
                        return 1;
                    }
                    return (double)((RpBiddingAmountAdjustment.Value - RpBiddingAmountMinValue.Value) / ConstructionDiffPrice);
                }
                throw new NotSupportedException();
            }

            // Only a Normal state is changed to ChangedLimitSelect. An
            // InputBiddingAmountAdjustment state set by InputPrice is kept so the typed amount
            // survives.
            if (ReportConstructionSupportViewOperationState == ReportConstructionSupportViewOperationType.Normal)
            {
                ReportConstructionSupportViewOperationState = ReportConstructionSupportViewOperationType.ChangedLimitSelect;
            }

            if (newValue == LimitSelectMode.RandomMaxPrice)
            {
                // In random mode the amount runs between the prices of the two end coefficients,
                // and the slider runs over the coefficients themselves.
                RpBiddingAmountMaxValue.Value = RandomMaxPrice;
                RpBiddingAmountMinValue.Value = RandomMinPrice;

                RpSliderMinValue.Value = (double)AdjustmentSupportAssortment.RandomCoefficients.Last();
                RpSliderMaxValue.Value = (double)AdjustmentSupportAssortment.RandomCoefficients.First();

                RpTicks.Value = Ticks;
                RpIsTickVisible.Value = Ticks.Any();
            }
            else if (newValue == LimitSelectMode.ConstructionPrice)
            {
                // In construction mode the upper amount is the default construction price only
                // when the assortment flag is set, otherwise 0. The lower amount is the random
                // maximum price, and the slider is a plain 0–1 range without ticks.
                RpBiddingAmountMaxValue.Value = AdjustmentSupportAssortment.IsCalculatedDefaultConstructionPrice ? AdjustmentSupportAssortment.DefaultConstructionPrice : 0;
                RpBiddingAmountMinValue.Value = RandomMaxPrice;

                RpSliderMinValue.Value = 0;
                RpSliderMaxValue.Value = 1;

                RpTicks.Value = null;
                RpIsTickVisible.Value = false;
            }
            else
            {
                throw new NotSupportedException();
            }

            // The ranges must be set before this call, because GetSliderValue clamps and scales
            // against them.
            RpSliderValue.Value = GetSliderValue(newValue);

            // The estimated price label always sits at the slider top. The random maximum label
            // sits at the top in random mode and at the bottom in construction mode, and the
            // random minimum label sits at the bottom.
            RpEstimatedPriceThickness.Value = CreateSliderMargin(RpSliderMaxValue.Value, (0, 0, 0, 0));
            RpRandamMaxThickness.Value = CreateSliderMargin(newValue == LimitSelectMode.RandomMaxPrice ? RpSliderMaxValue.Value : RpSliderMinValue.Value, (0, 0, 0, 0));
            RpRandamMinThickness.Value = CreateSliderMargin(RpSliderMinValue.Value, (0, 0, 0, 0));
        }

        /// <summary>
        /// スライダーの内容が変更された際にラベルをスライダーに位置連動させる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RpSliderValue_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // A Normal state here means the change came from the user dragging the slider, so it
            // is marked SliderMove and the amount will follow the slider. States set earlier by
            // other methods are left as they are.
            if (ReportConstructionSupportViewOperationState == ReportConstructionSupportViewOperationType.Normal)
            {
                ReportConstructionSupportViewOperationState = ReportConstructionSupportViewOperationType.SliderMove;
            }

            if (RpLimitSelectMode.Value == LimitSelectMode.RandomMaxPrice)
            {
                // The coefficient is compared at four to six decimals. If it reads the same as
                // last time, recalculation and label updates are skipped and the state is reset to
                // Normal.
                var currentCoefficientString = RpSliderValue.Value.ToString("0.0000##");
                if (currentCoefficientString == PreviousRandomCoefficientString)
                {
                    ReportConstructionSupportViewOperationState = ReportConstructionSupportViewOperationType.Normal;
                    return;
                }

                PreviousRandomCoefficientString = currentCoefficientString;
                CalculateLimitPrice();

            }
            else if (RpLimitSelectMode.Value == LimitSelectMode.ConstructionPrice)
            {
                CalculateConstructionPrice();
                // Clearing the stored string ensures the first slider change after switching back
                // to random mode always recalculates, even at the same coefficient.
                PreviousRandomCoefficientString = string.Empty;
            }
            else
            {
                throw new NotSupportedException();
            }

            SetScaleText();
            // Every path that finishes or skips recalculation returns the state to Normal, ready
            // for the next user action.
            ReportConstructionSupportViewOperationState = ReportConstructionSupportViewOperationType.Normal;
        }

        /// <summary>
        /// スライダーの内容に即した金額表示文字列と位置を変更
        /// </summary>
        private void SetScaleText()
        {
            // The upper text and coefficient only show while the slider is below its maximum, and
            // the lower ones only while it is above its minimum. At an end there is no neighbour
            // beyond it to show.
            bool hasUpperValue = RpSliderValue.Value < RpSliderMaxValue.Value;
            bool hasLowerValue = RpSliderValue.Value > RpSliderMinValue.Value;

            // 表示価格変更
            RpScaleUpText.Value = hasUpperValue ? RpUpperLimitPrice.Value.ToString("#,##0円") : string.Empty;
            RpScaleDownText.Value = hasLowerValue ? RpLowerLimitPrice.Value.ToString("#,##0円") : string.Empty;

            // Inside the custom format the label text and parentheses are copied literally and
            // 0.0000 prints the coefficient with four decimals.
            RpCoefficientUpText.Value = hasUpperValue ? RpUpperCoefficient.Value.ToString(" (ランダム係数: 0.0000)") : string.Empty;
            RpCoefficientDownText.Value = hasLowerValue ? RpLowerCoeficient.Value.ToString(" (ランダム係数: 0.0000)") : string.Empty;

            // The current coefficient text is shown only in random mode. In construction mode the
            // slider value is a position, not a coefficient.
            RpCoefficientCurrentText.Value = RpLimitSelectMode.Value == LimitSelectMode.RandomMaxPrice ? RpSliderValue.Value.ToString("0.0000##") : string.Empty;

            // 数字表示位置変更
            RpScaleUpTextThickness.Value = CreateSliderMargin(RpUpperCoefficient.Value, (10, -15, 0, 0));
            // Both labels are shifted 10 to the right. The upper label is raised a further 15 so
            // it sits above its coefficient's level.
            RpScaleDownTextThickness.Value = CreateSliderMargin(RpLowerCoeficient.Value, (10, 0, 0, 0));
        }

        /// <summary>
        /// ランダム係数の値リストをもとにスライダーのTick(目盛り)を作成
        /// </summary>
        /// <param name="randamCoefficients"></param>
        /// <returns></returns>
        private static DoubleCollection CreateTicks(IEnumerable<decimal> randamCoefficients)
        {
            var ticks = new DoubleCollection();

            // With fewer than two coefficients there are no inner values, so an empty collection
            // is returned.
            if (randamCoefficients.Count() < 2)
            {
                return ticks;
            }

            // Returns the inner coefficients in ascending order, dropping every value equal to the
            // smallest or largest. For example, 1.0, 0.98, 0.95 and 0.92 give ticks 0.95 and 0.98.
            // The neighbour lookups below use First and Last as smallest and largest tick, which
            // relies on this order.
            var orderdRandomCoefficients = randamCoefficients.OrderBy(x => x).ToArray();
            foreach (var coefficient in orderdRandomCoefficients)
            {
                if (coefficient == orderdRandomCoefficients.First() || coefficient == orderdRandomCoefficients.Last())
                {
                    continue;
                }
                ticks.Add((double)coefficient);
            }

            return ticks;
        }

        /// <summary>
        /// 上側金額、下側金額、端数処理後の現在の工事金額を計算
        /// </summary>
        private void CalculateLimitPrice()
        {
            var currentCoefficient = RpSliderValue.Value;
            var upperCoeficient = GetUpperCoefficient(currentCoefficient);
            var lowerCoefficient = GetLowerCoefficient(currentCoefficient);

            // The assortment's rounding formula applies only when the coefficient lies exactly on
            // a tick or slider end. Any other coefficient uses the fixed formula string.
            var roundFormula = ((Ticks.Any(x => x == currentCoefficient) || currentCoefficient == RpSliderMinValue.Value || currentCoefficient == RpSliderMaxValue.Value)) ?
                                   AdjustmentSupportAssortment.MinimumLimitPriceRoundFormula :
                                   "{2:4:0}";

            var model = new LimitPriceCalculationModel(AdjustmentSupportAssortment.EstimatedBasisPrice,
                                                       currentCoefficient,
                                                       upperCoeficient,
                                                       lowerCoefficient,
                                                       roundFormula,
                                                       AdjustmentSupportAssortment.MinimumLimitPriceRoundFormula);
            model.Execute();

            // Neighbour prices and coefficients are stored before the branch below, because
            // SetScaleText reads them afterwards.
            RpUpperLimitPrice.Value = model.UpperPrice;
            RpUpperCoefficient.Value = upperCoeficient;

            RpLowerLimitPrice.Value = model.LowerPrice;
            RpLowerCoeficient.Value = lowerCoefficient;

            // In the Normal or typed-amount states the amount is kept and only the slider may
            // move. If the amount equals a neighbour price whose coefficient is a tick, the slider
            // snaps to that tick and the limits are recomputed for it.
            if(ReportConstructionSupportViewOperationState == ReportConstructionSupportViewOperationType.Normal || ReportConstructionSupportViewOperationState == ReportConstructionSupportViewOperationType.InputBiddingAmountAdjustment)
            {
                // When both limit prices and the amount coincide there is nothing to snap to, so
                // the method stops.
                if (RpUpperLimitPrice.Value == RpLowerLimitPrice.Value && RpUpperLimitPrice.Value == RpBiddingAmountAdjustment.Value)
                {
                    return;
                }
                else if (RpUpperLimitPrice.Value == RpBiddingAmountAdjustment.Value && Ticks.Any(x => x == RpUpperCoefficient.Value))
                {
                    RpSliderValue.Value = RpUpperCoefficient.Value;
                    CalculateLimitPrice();
                }
                else if (RpLowerLimitPrice.Value == RpBiddingAmountAdjustment.Value && Ticks.Any(x => x == RpLowerCoeficient.Value))
                {
                    RpSliderValue.Value = RpLowerCoeficient.Value;
                    CalculateLimitPrice();
                }
            }
            else
            {
                // Otherwise the amount follows the slider. The ends use the exact end prices
                // rather than the model's rounded result, and in-between values use the model's
                // current price.
                if (currentCoefficient == RpSliderMaxValue.Value)
                {
                    RpBiddingAmountAdjustment.Value = RandomMaxPrice;
                }
                else if (currentCoefficient == RpSliderMinValue.Value)
                {
                    RpBiddingAmountAdjustment.Value = RandomMinPrice;
                }
                else
                {
                    RpBiddingAmountAdjustment.Value = model.CurrentPrice;
                }

                CalculateAmountRatio();
            }
        }

        /// <summary>
        /// 積算価格比・ランダム最大金額に対して現在の金額を額を計算
        /// </summary>
        private void CalculateConstructionPrice()
        {
            // Nothing is recalculated while the amount drives the slider, so a typed amount or a
            // clamped amount from a mode change is not overwritten.
            if(ReportConstructionSupportViewOperationState == ReportConstructionSupportViewOperationType.Normal || ReportConstructionSupportViewOperationState == ReportConstructionSupportViewOperationType.InputBiddingAmountAdjustment)
            {
                return;
            }

            var currentValue = RpSliderValue.Value;
            var model = new ConstructionPriceCalculationModel(RandomMaxPrice, ConstructionDiffPrice, currentValue);
            model.Execute();

            // As with the random mode, the ends are set exactly: the top gives the default
            // construction price, or 0 when the flag is not set, and the bottom gives the random
            // maximum price. Between them the model's result is used.
            if (currentValue == RpSliderMaxValue.Value)
            {
                RpBiddingAmountAdjustment.Value = AdjustmentSupportAssortment.IsCalculatedDefaultConstructionPrice ? AdjustmentSupportAssortment.DefaultConstructionPrice : 0;
            }
            else if (currentValue == RpSliderMinValue.Value)
            {
                RpBiddingAmountAdjustment.Value = RandomMaxPrice;
            }
            else
            {
                RpBiddingAmountAdjustment.Value = model.Result;
            }

            CalculateAmountRatio();
        }

        private void CalculateAmountRatio()
        {
            // With the flag off or a zero default price the text is empty, which also avoids
            // dividing by zero. Otherwise the amount is shown as a percentage of the default
            // price, rounded to two decimals away from zero. For example, 9,500,000 of 10,000,000
            // gives 95.00.
            if (!RpIsCalculatedDefaultConstructionPrice.Value || AdjustmentSupportAssortment.DefaultConstructionPrice == 0)
            {
                RpBiddingAmountRatio.Value = string.Empty;
            }
            else
            {
                RpBiddingAmountRatio.Value = $"（積算時の工事価格の{Math.Round((double)RpBiddingAmountAdjustment.Value / (double)AdjustmentSupportAssortment.DefaultConstructionPrice * 100, 2, MidpointRounding.AwayFromZero).ToString("F2")}%）";
            }
        }

        /// <summary>
        /// 大きい係数値を取得
        /// </summary>
        /// <param name="currentCoefficient"></param>
        /// <returns></returns>
        private double GetUpperCoefficient(double currentCoefficient)
        {
            // Neighbour lookups only make sense over coefficients, so construction mode throws.
            if(RpLimitSelectMode.Value != LimitSelectMode.RandomMaxPrice)
            {
                throw new NotSupportedException();
            }

            // Returns the smallest tick above the current value, or the slider maximum when no
            // tick lies above or there are no ticks. With ticks 0.95 and 0.98 and maximum 1.0,
            // 0.96 gives 0.98 and 0.98 gives 1.0.
            return Ticks.Any()
                // Ticksが存在する場合
                ? (currentCoefficient < Ticks.Last())
                    ? Ticks.Where(x => x > currentCoefficient).Min()
                    : RpSliderMaxValue.Value
                // Ticksが存在しない場合
                : RpSliderMaxValue.Value;
        }

        /// <summary>
        /// 小さい係数値を取得
        /// </summary>
        /// <param name="currentCoefficient"></param>
        /// <returns></returns>
        private double GetLowerCoefficient(double currentCoefficient)
        {
            if (RpLimitSelectMode.Value != LimitSelectMode.RandomMaxPrice)
            {
                throw new NotSupportedException();
            }

            // Mirror of the upper lookup: returns the largest tick below the current value, or the
            // slider minimum. With ticks 0.95 and 0.98, 0.96 gives 0.95 and 0.95 gives the
            // minimum.
            return Ticks.Any()
                // Ticksが存在する場合
                ? (currentCoefficient > Ticks.First())
                    ? Ticks.Where(x => x < currentCoefficient).Max()
                    : RpSliderMinValue.Value
                    // Ticksが存在しない場合
                : RpSliderMinValue.Value;
        }
    }
}
