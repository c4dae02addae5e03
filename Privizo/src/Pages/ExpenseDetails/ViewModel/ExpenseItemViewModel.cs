/*
 * Wraps one expense item entity for display and editing. The constructor copies the entity's price
 * and flags into reactive properties, builds the remark once, and then subscribes to Price and to
 * the adjustment-error flag. A Price change is passed on through the PriceChanged event, and an
 * adjustment-error change rebuilds the remark. The ToEntity overloads return new entity instances
 * built from the current price and flags, and never edit the wrapped entity. Dispose detaches the
 * two subscriptions.
 */
using System;
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Types;

namespace Privizo.Pages.ExpenseDetails.ViewModel
{
    public class ExpenseItemViewModel : BindableBase, IDisposable
    {
        /// <summary>
        /// The source of every read-only value exposed below; it is set only in the constructor.
        /// </summary>
        protected Core.Entities.Expenses.ExpenseItemEntity entity;
        public event EventHandler PriceChanged;

        /// <summary>
        /// Starts false and is not read from the entity, so only outside code sets it; each change
        /// rebuilds Comment.
        /// </summary>
        public ReactivePropertySlim<bool> IsConstructionPriceAdjustmentError { get; set; } = new ReactivePropertySlim<bool>(false);
        public ReactivePropertySlim<string> DisplayFormula { get; } = new ReactivePropertySlim<string>();
        public ReactivePropertySlim<decimal> Price { get; } = new ReactivePropertySlim<decimal>();
        public ReactivePropertySlim<string> Comment { get; } = new ReactivePropertySlim<string>();
        public ReactivePropertySlim<bool> IsChanged { get; } = new ReactivePropertySlim<bool>();
        public ReactivePropertySlim<bool> IsRebated { get; } = new ReactivePropertySlim<bool>();
        public ReactivePropertySlim<bool> IsConstructionPriceRebated { get; } = new ReactivePropertySlim<bool>();
        public ExpenseItemViewModel(Core.Entities.Expenses.ExpenseItemEntity entity)
        {
            this.entity = entity;
            this.DisplayFormula.Value = entity.DisplayFormula;
            this.Price.Value = entity.Price;
            this.IsChanged.Value = entity.IsChanged;
            this.IsRebated.Value = entity.IsRebated;
            this.IsConstructionPriceRebated.Value = entity.IsConstructionPriceRebated;
            // The remark is built before the handlers are attached, from the flag values copied
            // just above.
            this.CommentChange();
            this.Price.PropertyChanged += OnPriceChanged;
            this.IsConstructionPriceAdjustmentError.PropertyChanged += IsConstructionPriceAdjustmentErrorChanged;
        }
        public short ConstitutionSequence => entity.ConstitutionSequence;
        /// <summary>
        /// 経費内訳項目名を階層付きで取得
        /// </summary>
        public string ExpenseKindItemName => entity.GetNameWithLevel();
        /// <summary>
        /// Always the entity's original price, so it stays fixed while Price is edited.
        /// </summary>
        public decimal SourcePrice => entity.Price;
        public short ConstructionPriceAdjustmentSequence => entity.ConstructionPriceAdjustmentSequence;
        public double ConstructionPriceAdjustmentMinimumLimit => entity.ConstructionPriceAdjustmentMinimumLimit;
        public ConstructionCostConstitutionType ConstructionCostConstitutionType => entity.ConstructionCostConstitutionType;
        public bool IsEmpty => entity.IsEmpty;
        /// <summary>
        /// True only for combined-area items whose cost constitution type is anything other than
        /// ConstructionPrice.
        /// </summary>
        public bool IsReadOnlyCombinedArea => entity.IsCombinedArea && entity.ConstructionCostConstitutionType != ConstructionCostConstitutionType.ConstructionPrice;
        public bool IsEditableTypeMatch => entity.EditableType.HasFlag(ExpenseItemEditableType.ExpenseDetails);

        /// <summary>
        /// 価格の変更を検知する
        /// </summary>
        private void OnPriceChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.PriceChanged?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// 工事価格調整エラーの変更を検知する
        /// </summary>
        private void IsConstructionPriceAdjustmentErrorChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.CommentChange();
        }
        /// <summary>
        /// Chooses one remark in a fixed order of priority: construction-price rebate, then
        /// adjustment error, then rebate, then user change, and otherwise the entity's own
        /// calculation remark. For example, an item that is both rebated and user-changed shows the
        /// rebate remark. Only a change to the adjustment-error flag runs this again, so later
        /// changes to the other flags leave Comment as it was.
        /// </summary>
        private void CommentChange()
        {
            if (this.IsConstructionPriceRebated.Value)
            {
                this.Comment.Value = "工事価格による割戻";
            }
            else if (this.IsConstructionPriceAdjustmentError.Value)
            {
                this.Comment.Value = "工事価格の調整範囲外";
            }
            else if (this.IsRebated.Value)
            {
                this.Comment.Value = "合算計算による割戻";
            }
            else if (this.IsChanged.Value)
            {
                this.Comment.Value = "ユーザー入力値";
            }
            else
            {
                this.Comment.Value = this.entity.CalculationRemarks;
            }
        }
        #region Public method
        /// <summary>
        /// EntityをCloneした経費項目エンティティを取得
        /// </summary>
        public Core.Entities.Expenses.ExpenseItemEntity ToEntity()
        {
            // Keeps the entity's combined-area flag and takes the price, the changed flag and the
            // construction-price-rebated flag from the current view state.
            return this.entity.CreateNewPriceInstance(this.Price.Value, entity.IsCombinedArea, this.IsChanged.Value, this.IsConstructionPriceRebated.Value, null);
        }
        /// <summary>
        /// EntityをCloneした経費項目エンティティを取得
        /// </summary>
        public Core.Entities.Expenses.ExpenseItemEntity ToEntity(bool isChanged)
        {
            // Same as the overload above, except that the caller supplies the changed flag.
            return this.entity.CreateNewPriceInstance(this.Price.Value, entity.IsCombinedArea, isChanged, this.IsConstructionPriceRebated.Value, null);
        }
        /// <summary>
        /// EntityをCloneした経費項目エンティティを取得
        /// </summary>
        public Core.Entities.Expenses.ExpenseItemEntity ToEntity(decimal price)
        {
            // Unlike the other overloads, this marks the new instance as not user-changed and as
            // rebated by construction price, whatever the current flags are.
            return this.entity.CreateNewPriceInstance(price, entity.IsCombinedArea, false, true, null);
        }
        #endregion
        #region IDisposable
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.Price.PropertyChanged -= OnPriceChanged;
                this.IsConstructionPriceAdjustmentError.PropertyChanged -= IsConstructionPriceAdjustmentErrorChanged;
            }
        }
        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
