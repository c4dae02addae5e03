/*
 * Builds a read-only set of figures for the estimate check sheet, all taken once in the
 * constructor from the combined area of the expense held by the report construction manager. The
 * constructor finds the construction-price, limit-price and basis-price items by their
 * constitution type and applies fallback rules to them. It then copies the random coefficients and
 * the rounding formula from the area's adjustment-support entity. When the unit-price kind
 * database exists, it also builds a separate expense from newly constructed area entities and
 * recalculates it to get a default construction price. Later changes to the expense are not picked
 * up, so a new instance is needed to see them.
 */
using Privizo.Core.Entities.Expenses;
using Privizo.Core.Managers;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Privizo.Function.ReportSupport.Construction.Model
{
    /// <summary>
    /// 積算額確認表の構成表
    /// </summary>
    public record AdjustmentSupportAssortment
    {
        private readonly bool _isCalculatedDefaultConstructionPrice;
        private readonly decimal _defaultConstructionPrice;
        private readonly decimal _estimatedBasisPrice;
        private readonly decimal? _limitPriceMax;
        private readonly decimal? _limitPriceMin;
        private readonly IEnumerable<decimal> _randomCoefficients;
        private readonly string _minimumLimitPriceRoundFormula;

        /// <summary>
        /// 工事価格標準歩掛を使用して既定の工事価格を計算したか
        /// </summary>
        public bool IsCalculatedDefaultConstructionPrice => _isCalculatedDefaultConstructionPrice;

        /// <summary>
        /// 工事価格標準歩掛を使用して計算した既定の工事価格
        /// </summary>
        public decimal DefaultConstructionPrice => _defaultConstructionPrice;

        /// <summary>
        /// 算定基礎額
        /// </summary>
        public decimal EstimatedBasisPrice => _estimatedBasisPrice;

        /// <summary>
        /// 限度額上限値
        /// </summary>
        public decimal? LimitPriceMax => _limitPriceMax;

        /// <summary>
        /// 限度額下限値
        /// </summary>
        public decimal? LimitPriceMin => _limitPriceMin;

        /// <summary>
        /// ランダム係数
        /// </summary>
        public IEnumerable<decimal> RandomCoefficients => _randomCoefficients;

        /// <summary>
        /// 最低限度額端数処理式
        /// </summary>
        public string MinimumLimitPriceRoundFormula => _minimumLimitPriceRoundFormula;

        /// <summary>
        /// Both properties go through the manager on every access, so they read whatever
        /// construction the manager holds when the constructor runs.
        /// </summary>
        private ExpenseEntity Expense => App.RpReportConstructionManager.Value.Construction.Expense;

        private StackManager StackManager => App.RpReportConstructionManager.Value.StackManager;

        /// <summary>
        /// <see cref="AdjustmentSupportAssortment"/>のインスタンスを初期化します
        /// </summary>
        public AdjustmentSupportAssortment()
        {
            ExpenseTargetAreaEntity expenseTargetAreaEntity = Expense.CombinedArea;
            if (expenseTargetAreaEntity is null)
            {
                // Construction stops here when there is no combined area, because every value
                // below is read from it.
                throw new ArgumentNullException();
            }
            // First throws when no construction-price item exists, while the three lookups below
            // use FirstOrDefault and may give null.
            ExpenseItemEntity constructionPrice = expenseTargetAreaEntity.CombinedItems
                .First(x => x.ConstructionCostConstitutionType == ConstructionCostConstitutionType.ConstructionPrice);
            ExpenseItemEntity limitPriceMax = expenseTargetAreaEntity.CombinedItems
                .FirstOrDefault(x => x.ConstructionCostConstitutionType == ConstructionCostConstitutionType.LimitPriceMax);
            ExpenseItemEntity limitPriceMin = expenseTargetAreaEntity.CombinedItems
                .FirstOrDefault(x => x.ConstructionCostConstitutionType == ConstructionCostConstitutionType.LimitPriceMin);
            ExpenseItemEntity estimatedBasisPrice = expenseTargetAreaEntity.CombinedItems
                .FirstOrDefault(x => x.ConstructionCostConstitutionType == ConstructionCostConstitutionType.EstimatedBasisPrice);

            // The default price is computed only when the unit-price kind database exists;
            // otherwise the flag is false and the price stays 0.
            if (App.PrivizoMainWindowViewModel.RpExistsUnitPriceKindDB.Value)
            {
                _isCalculatedDefaultConstructionPrice = true;
                _defaultConstructionPrice = CalculateDefaultConstructionPrice();
            }
            else
            {
                _isCalculatedDefaultConstructionPrice = false;
                _defaultConstructionPrice = default;
            }
            // An explicit basis item wins; without one, the lower limit is used when both limits
            // exist. For example, max 1,200,000 and min 1,000,000 with no basis item give
            // 1,000,000; any other case throws.
            if (estimatedBasisPrice is not null)
            {
                _estimatedBasisPrice = estimatedBasisPrice.Price;
            }
            else if (limitPriceMax is not null && limitPriceMin is not null)
            {
                _estimatedBasisPrice = limitPriceMin.Price;
            }
            else
            {
                throw new Exception("算定基礎額設定不可");
            }
            // The limits are set only as a pair, so if either item is missing both stay null.
            if (limitPriceMax is not null && limitPriceMin is not null)
            {
                _limitPriceMax = limitPriceMax.Price;
                _limitPriceMin = limitPriceMin.Price;
            }
            // The coefficients and the formula are stored as the values the combined area's
            // adjustment-support entity returns.
            ExpenseKindAdjustmentSupportEntity adjustmentSupport = expenseTargetAreaEntity.GetExpenseKindAdjustmentSupport();
            _randomCoefficients = adjustmentSupport.RandomCoefficients;
            _minimumLimitPriceRoundFormula = adjustmentSupport.MinimumLimitPriceRoundFormula;
        }

        private decimal CalculateDefaultConstructionPrice()
        {
            // The new expense is built from the stack manager's construction and is filled with
            // new area entities made from each current area's id, name and entity.
            ExpenseEntity expense = new(StackManager.Construction);
            ObservableCollection<ExpenseTargetAreaEntity> expenseTargetAreas = new();
            foreach (ExpenseTargetAreaEntity item in Expense.ExpenseTargetAreas)
            {
                expenseTargetAreas.Add(new ExpenseTargetAreaEntity(item.ExpenseTargetAreaId, item.ExpenseTargetAreaName, item));
            }
            // Each new area recalculates its parameters, leaving out the construction price,
            // before the areas are handed to the expense.
            foreach (ExpenseTargetAreaEntity expenseTargetArea in expenseTargetAreas)
            {
                expenseTargetArea.CalculateNewParameterExcludeConstructionPrice();
            }
            // The combined area is rebuilt and recalculated on its own because
            // SetExpenseTargetAreas takes it separately from the list.
            ExpenseTargetAreaEntity combinedArea = new(Expense.CombinedArea.ExpenseTargetAreaId, Expense.CombinedArea.ExpenseTargetAreaName, Expense.CombinedArea);
            combinedArea.CalculateNewParameterExcludeConstructionPrice();
            // The new expense's own main-area settings are passed back in, and CalculateAll runs
            // after the areas are set so that GetConstructionPrice returns the recalculated value.
            expense.SetExpenseTargetAreas(combinedArea, expenseTargetAreas, expense.IsAutoSelectMainArea.Value, expense.UserSelectMainAreaId.Value, StackManager, false);
            expense.CalculateAll();
            return expense.GetConstructionPrice();
        }
    }
}
