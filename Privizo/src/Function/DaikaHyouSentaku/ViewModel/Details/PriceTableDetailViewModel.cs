/*
 * Holds the bindable state for one price-table detail row: display name, codes, survey and unit
 * prices, quantity, amounts, stack area names, supplied-goods and six sundry-expense flags,
 * sundry-expense number and method, rate, and the stack node it shows in BaseValue. The stack type
 * drives two derived values, the icon chosen by GetStackIconType and the child marker from
 * GetHasChild. Error and warning flags are folded into RpErrorType by one handler, the on-screen
 * code is rebuilt from the notation, display and sub codes, and the unit-price colour is black
 * only when the value is null and red otherwise, an empty string included. Dispose detaches the
 * error handler and disposes the subscriptions collected in Disposable.
 */
using Prism.Mvvm;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Privizo.Core.Elements;
using Privizo.Core.Interfaces.Stack;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases;
using Privizo.Function.DaikaHyouSentaku.Model.Types;
using Privizo.Types;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Media;

namespace Privizo.Function.DaikaHyouSentaku.ViewModel.Details
{
    /// <summary>
    /// 工事価格表明細のビューモデルクラス
    /// </summary>
    public class PriceTableDetailViewModel : BindableBase, IDisposable
    {
        /// <summary>
        /// 子孫のDispose用
        /// </summary>
        public CompositeDisposable Disposable { get; internal set; }

        /// <summary>
        /// 親スタック
        /// </summary>
        public StackIdElement ParentStackId { get; }

        /// <summary>
        /// 工事価格表明細のスタックID
        /// </summary>
        public StackIdElement PriceTableStackId { get; }

        /// <summary>
        /// スタックアイコン
        /// </summary>
        public ReactivePropertySlim<StackIconType> RpStackIconType { get; }

        /// <summary>
        /// 名称（表示名称）
        /// </summary>
        public ReactivePropertySlim<string> RpPriceTableDisplayName { get; }

        /// <summary>
        /// 子有無
        /// </summary>
        public ReactivePropertySlim<bool> RpHasChild { get; }

        /// <summary>
        /// スタック種別
        /// </summary>
        public ReactivePropertySlim<StackType> RpStackType { get; }

        /// <summary>
        /// エラー有無
        /// </summary>
        public ReactiveProperty<bool> RpHasError { get; }

        /// <summary>
        /// エラー又は警告有無
        /// </summary>
        public ReactiveProperty<bool> RpHasErrorOrWarning { get; }

        /// <summary>
        /// エラー種別
        /// </summary>
        public ReactiveProperty<PriceTableErrorType> RpErrorType { get; }

        /// <summary>
        /// 非表示かどうか
        /// </summary>
        public ReactiveProperty<bool> RpIsHidden { get; }

        /// <summary>
        /// 表記コード
        /// </summary>
        public ReactivePropertySlim<string> RpNotationCode { get; }

        /// <summary>
        /// 表示コード
        /// </summary>
        public ReactivePropertySlim<string> RpDisplayCode { get; }

        /// <summary>
        /// 表示コード枝番
        /// </summary>
        public ReactivePropertySlim<string> RpDisplaySubCode { get; }

        /// <summary>
        /// 表記コード有無
        /// </summary>
        public ReadOnlyReactivePropertySlim<bool> RpHasNotationCode { get; }

        /// <summary>
        /// UI画面表示用コード
        /// </summary>
        public ReactivePropertySlim<string> RpUIScreenDisplayCode { get; }

        /// <summary>
        /// 名称
        /// </summary>
        public ReactivePropertySlim<string> RpName { get; }

        /// <summary>
        /// 規格
        /// </summary>
        public ReactivePropertySlim<string> RpStandardName { get; }

        /// <summary>
        /// 歩掛単価
        /// </summary>
        public ReactivePropertySlim<string> RpSurveyUnitPrice { get; }

        /// <summary>
        /// 歩掛（高さ比を除く数量展開式での歩掛数量式値）
        /// </summary>
        public ReactivePropertySlim<string> RpSurveyQuantity { get; }

        /// <summary>
        /// 合計金額
        /// </summary>
        public ReactivePropertySlim<string> RpTotalPrice { get; }

        /// <summary>
        /// 単価（額算用）
        /// </summary>
        public string BaseUnitPrice { get; }

        /// <summary>
        /// 単.価
        /// </summary>
        public ReactivePropertySlim<string> RpUnitPrice { get; }

        /// <summary>
        /// 単価の書式
        /// </summary>
        public ReactivePropertySlim<Brush> RpUnitPriceColor { get; }

        /// <summary>
        /// 数量
        /// </summary>
        public ReactivePropertySlim<string> RpQuantity { get; }

        /// <summary>
        /// 単位
        /// </summary>
        public ReactivePropertySlim<string> RpUnit { get; }

        /// <summary>
        /// 金額
        /// </summary>
        public ReactivePropertySlim<string> RpPrice { get; }

        /// <summary>
        /// 摘要
        /// </summary>
        public ReactivePropertySlim<string> RpSummary { get; }

        /// <summary>
        /// スタックエリア名1
        /// </summary>
        public ReactivePropertySlim<string> RpStackAreaName1 { get; }

        /// <summary>
        /// スタックエリア名2
        /// </summary>
        public ReactiveProperty<string> RpStackAreaName2 { get; }

        /// <summary>
        /// 支給品フラグ
        /// </summary>
        public ReadOnlyReactivePropertySlim<bool> RpIsSuppliedGoods { get; }

        /// <summary>
        /// 雑費対象
        /// </summary>
        public ReactivePropertySlim<bool> RpIsSundryExpenseTarget1 { get; }

        /// <summary>
        /// 雑費対象
        /// </summary>
        public ReactivePropertySlim<bool> RpIsSundryExpenseTarget2 { get; }

        /// <summary>
        /// 雑費対象
        /// </summary>
        public ReactivePropertySlim<bool> RpIsSundryExpenseTarget3 { get; }

        /// <summary>
        /// 雑費対象
        /// </summary>
        public ReactivePropertySlim<bool> RpIsSundryExpenseTarget4 { get; }

        /// <summary>
        /// 雑費対象
        /// </summary>
        public ReactivePropertySlim<bool> RpIsSundryExpenseTarget5 { get; }

        /// <summary>
        /// 雑費対象
        /// </summary>
        public ReactivePropertySlim<bool> RpIsSundryExpenseTarget6 { get; }

        /// <summary>
        /// 備考
        /// </summary>
        public ReactivePropertySlim<string> RpRemarks { get; }

        /// <summary>
        /// 入力単価
        /// </summary>
        public ReactivePropertySlim<string> RpInputUnitPrice { get; }

        /// <summary>
        /// 雑費計算かどうか（判定用・内部値）
        /// </summary>
        public bool IsSundryExpense { get; private set; }

        /// <summary>
        /// 雑費番号
        /// </summary>
        public ReactiveProperty<int> RpSundryExpenseNumber { get; }

        /// <summary>
        /// 雑費計算方法
        /// </summary>
        public ReactivePropertySlim<SundryExpenseProcessType> RpSundryExpenseProcessType { get; }

        /// <summary>
        /// 率情報を持っているのかどうか（判定用・内部値）
        /// </summary>
        public bool HasRate { get; private set; }

        /// <summary>
        /// 率
        /// </summary>
        public ReactiveProperty<string> RpRate { get; }

        /// <summary>
        /// スタック
        /// </summary>
        public IStackNode BaseValue { get; }

        /// <summary>
        /// デザイン用コンストラクタ
        /// </summary>
        public PriceTableDetailViewModel()
        {
            this.Disposable = new CompositeDisposable();
            this.RpStackIconType = new ReactivePropertySlim<StackIconType>();
            this.RpPriceTableDisplayName = new ReactivePropertySlim<string>();
            this.RpHasChild = new ReactivePropertySlim<bool>();
            this.RpStackType = new ReactivePropertySlim<StackType>();
            this.RpHasError = new ReactiveProperty<bool>();
            this.RpHasErrorOrWarning = new ReactiveProperty<bool>();
            this.RpErrorType = new ReactiveProperty<PriceTableErrorType>();
            this.RpIsHidden = new ReactiveProperty<bool>();
            this.RpNotationCode = new ReactivePropertySlim<string>();
            this.RpDisplayCode = new ReactivePropertySlim<string>();
            this.RpDisplaySubCode = new ReactivePropertySlim<string>();
            this.RpHasNotationCode = this.RpNotationCode.Select(x => !string.IsNullOrEmpty(x)).ToReadOnlyReactivePropertySlim().AddTo(this.Disposable);
            this.RpUIScreenDisplayCode = new ReactivePropertySlim<string>();
            this.RpName = new ReactivePropertySlim<string>();
            this.RpStandardName = new ReactivePropertySlim<string>();
            this.RpSurveyUnitPrice = new ReactivePropertySlim<string>();
            this.RpSurveyQuantity = new ReactivePropertySlim<string>();
            this.RpTotalPrice = new ReactivePropertySlim<string>();
            this.RpUnitPrice = new ReactivePropertySlim<string>();
            this.RpUnitPriceColor = new ReactivePropertySlim<Brush>(Brushes.Black);
            this.RpQuantity = new ReactivePropertySlim<string>();
            this.RpUnit = new ReactivePropertySlim<string>();
            this.RpPrice = new ReactivePropertySlim<string>();
            this.RpSummary = new ReactivePropertySlim<string>();
            this.RpStackAreaName1 = new ReactivePropertySlim<string>();
            this.RpStackAreaName2 = new ReactiveProperty<string>();
            this.RpIsSuppliedGoods = Observable.Return(false).ToReadOnlyReactivePropertySlim().AddTo(this.Disposable);
            this.RpIsSundryExpenseTarget1 = new ReactivePropertySlim<bool>();
            this.RpIsSundryExpenseTarget2 = new ReactivePropertySlim<bool>();
            this.RpIsSundryExpenseTarget3 = new ReactivePropertySlim<bool>();
            this.RpIsSundryExpenseTarget4 = new ReactivePropertySlim<bool>();
            this.RpIsSundryExpenseTarget5 = new ReactivePropertySlim<bool>();
            this.RpIsSundryExpenseTarget6 = new ReactivePropertySlim<bool>();
            this.RpRemarks = new ReactivePropertySlim<string>();
            this.RpInputUnitPrice = new ReactivePropertySlim<string>();
            this.RpSundryExpenseNumber = new ReactiveProperty<int>();
            this.RpSundryExpenseProcessType = new ReactivePropertySlim<SundryExpenseProcessType>();
            this.RpRate = new ReactiveProperty<string>();
            this.RpHasError.PropertyChanged += this.RpHasError_PropertyChanged;
            this.RpHasErrorOrWarning.PropertyChanged += this.RpHasError_PropertyChanged;
        }

        /// <summary>
        /// 工事価格表明細ノードから作成する
        /// </summary>
        /// <param name="node">工事価格表明細ノード</param>
        public PriceTableDetailViewModel(IStackNode node) : this()
        {
            this.BaseValue = node;
            this.ParentStackId = node.ParentStackId;
            this.PriceTableStackId = node.Stack.StackId;
            this.RpStackType.Value = node.Stack.StackType.Value;
            this.RpStackIconType.Value = this.GetStackIconType();
            this.RpHasChild.Value = this.GetHasChild();

            // エラー・警告・非表示は選択情報と同期する
            if (node.Stack is BasePriceTableSelectionEntity selection)
            {
                this.RpHasError.PropertyChanged -= this.RpHasError_PropertyChanged;
                this.RpHasErrorOrWarning.PropertyChanged -= this.RpHasError_PropertyChanged;
                this.RpHasError = selection.HasError.ToReactivePropertyAsSynchronized(x => x.Value).AddTo(this.Disposable);
                this.RpHasErrorOrWarning = selection.HasErrorOrWarning.ToReactivePropertyAsSynchronized(x => x.Value).AddTo(this.Disposable);
                this.RpIsHidden = selection.IsHidden.ToReactivePropertyAsSynchronized(x => x.Value).AddTo(this.Disposable);
                this.RpHasError.PropertyChanged += this.RpHasError_PropertyChanged;
                this.RpHasErrorOrWarning.PropertyChanged += this.RpHasError_PropertyChanged;
                this.RpHasError_PropertyChanged(this, null);
            }

            if (node.Stack is IStack stack)
            {
                this.RpNotationCode.Value = stack.NotationCode.Value;
                this.RpDisplayCode.Value = stack.DisplayCode.Value;
                this.RpDisplaySubCode.Value = stack.DisplaySubCode.Value;
                this.RpName.Value = stack.Name.Value;
                this.RpPriceTableDisplayName.Value = stack.Name.Value;
                this.RpStandardName.Value = stack.StandardName.Value;
                this.RpUnitPrice.Value = stack.UnitPrice.Value;
                this.BaseUnitPrice = (stack as IBasicUnitPriceStack)?.BaseUnitPrice.Value ?? stack.UnitPrice.Value;
                this.RpQuantity.Value = stack.Quantity.Value;
                this.RpUnit.Value = stack.Unit.Value;
                this.RpSummary.Value = stack.Summary.Value;
                this.RpRemarks.Value = stack.Remarks.Value;
                this.RpIsSuppliedGoods = Observable.Return(stack.IsSuppliedGoodsTarget).ToReadOnlyReactivePropertySlim().AddTo(this.Disposable);
                this.RpPrice.Value = this.OnMergedIsSuppliedGoods(stack.Price.Value);
                this.RpIsSundryExpenseTarget1.Value = stack.IsSundryExpenseTargets[1].Value;
                this.RpIsSundryExpenseTarget2.Value = stack.IsSundryExpenseTargets[2].Value;
                this.RpIsSundryExpenseTarget3.Value = stack.IsSundryExpenseTargets[3].Value;
                this.RpIsSundryExpenseTarget4.Value = stack.IsSundryExpenseTargets[4].Value;
                this.RpIsSundryExpenseTarget5.Value = stack.IsSundryExpenseTargets[5].Value;
                this.RpIsSundryExpenseTarget6.Value = stack.IsSundryExpenseTargets[6].Value;
            }

            if (node.Stack is IBranchStack branch)
            {
                this.RpSurveyUnitPrice.Value = branch.SurveyUnitPrice.Value;
                this.RpSurveyQuantity.Value = branch.SurveyQuantity.Value;
                this.RpTotalPrice.Value = branch.TotalPrice.Value;
            }

            if (node.Stack is IBasicUnitPriceStack basicUnitPrice)
            {
                this.RpInputUnitPrice.Value = basicUnitPrice.InputUnitPrice.Value;
            }

            if (node.Stack is ISystemUnitPriceCalculateStack calculate)
            {
                this.HasRate = true;
                this.RpRate.Value = calculate.Rate.Value;
                this.RpSundryExpenseNumber.Value = calculate.SundryExpenseNumber.Value;
            }

            if (node.Stack is SundryExpensePriceTableSelectionEntity sundryExpense)
            {
                this.IsSundryExpense = true;
                this.RpSundryExpenseProcessType = sundryExpense.SundryExpenseProcessType.ToReactivePropertySlimAsSynchronized(x => x.Value).AddTo(this.Disposable);
            }

            this.RpInputUnitPrice.Subscribe(this.SetUnitPriceColor).AddTo(this.Disposable);
            this.RpNotationCode.Subscribe(this.ChangedDisplayCode).AddTo(this.Disposable);
            this.RpDisplayCode.Subscribe(this.ChangedDisplayCode).AddTo(this.Disposable);
            this.RpDisplaySubCode.Subscribe(this.ChangedDisplayCode).AddTo(this.Disposable);
        }

        /// <summary>
        /// 表示用の写しを作成する（エラー状態は写さない）
        /// </summary>
        /// <param name="source">写し元</param>
        public PriceTableDetailViewModel(PriceTableDetailViewModel source) : this()
        {
            this.BaseValue = source.BaseValue;
            this.ParentStackId = source.ParentStackId;
            this.PriceTableStackId = source.PriceTableStackId;
            this.BaseUnitPrice = source.BaseUnitPrice;
            this.IsSundryExpense = source.IsSundryExpense;
            this.HasRate = source.HasRate;
            this.RpStackIconType.Value = source.RpStackIconType.Value;
            this.RpPriceTableDisplayName.Value = source.RpPriceTableDisplayName.Value;
            this.RpHasChild.Value = source.RpHasChild.Value;
            this.RpStackType.Value = source.RpStackType.Value;
            this.RpIsHidden.Value = source.RpIsHidden.Value;
            this.RpNotationCode.Value = source.RpNotationCode.Value;
            this.RpDisplayCode.Value = source.RpDisplayCode.Value;
            this.RpDisplaySubCode.Value = source.RpDisplaySubCode.Value;
            this.RpUIScreenDisplayCode.Value = source.RpUIScreenDisplayCode.Value;
            this.RpName.Value = source.RpName.Value;
            this.RpStandardName.Value = source.RpStandardName.Value;
            this.RpSurveyUnitPrice.Value = source.RpSurveyUnitPrice.Value;
            this.RpSurveyQuantity.Value = source.RpSurveyQuantity.Value;
            this.RpTotalPrice.Value = source.RpTotalPrice.Value;
            this.RpUnitPrice.Value = source.RpUnitPrice.Value;
            this.RpUnitPriceColor.Value = source.RpUnitPriceColor.Value;
            this.RpQuantity.Value = source.RpQuantity.Value;
            this.RpUnit.Value = source.RpUnit.Value;
            this.RpPrice.Value = source.RpPrice.Value;
            this.RpSummary.Value = source.RpSummary.Value;
            this.RpRemarks.Value = source.RpRemarks.Value;
            this.RpInputUnitPrice.Value = source.RpInputUnitPrice.Value;
            this.RpSundryExpenseNumber.Value = source.RpSundryExpenseNumber.Value;
            this.RpSundryExpenseProcessType.Value = source.RpSundryExpenseProcessType.Value;
            this.RpRate.Value = source.RpRate.Value;
        }

        /// <summary>
        /// エラー有無の識別子プロパティ変更動作
        /// </summary>
        private void RpHasError_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Re-reads both flags on any change, so the result does not depend on which one fired;
            // Error outranks Warning, and RpHasErrorOrWarning matters only when RpHasError is
            // false.
            if (this.RpHasError.Value)
            {
                this.RpErrorType.Value = PriceTableErrorType.Error;
            }
            else if (this.RpHasErrorOrWarning.Value)
            {
                // Example: RpHasError false and RpHasErrorOrWarning true gives Warning.
                this.RpErrorType.Value = PriceTableErrorType.Warning;
            }
            else
            {
                // Both flags false clears the state to None.
                this.RpErrorType.Value = PriceTableErrorType.None;
            }
        }

        /// <summary>
        /// UI画面表示用コード更新
        /// </summary>
        /// <param name="value">表記コード</param>
        private void ChangedDisplayCode(string value)
        {
            // 入力支援画面で表示する表示コードを更新。
            this.RpUIScreenDisplayCode.Value = string.IsNullOrEmpty(this.RpNotationCode.Value)
            ? this.RpDisplayCode.Value + (string.IsNullOrEmpty(this.RpDisplaySubCode.Value) ? "" : " - " + this.RpDisplaySubCode.Value)
            : this.RpNotationCode.Value;
        }

        /// <summary>
        /// スタックのアイコン種別
        /// </summary>
        private StackIconType GetStackIconType()
        {
            // Maps a stack type to its icon. Yardstick, machine operation, construction package
            // and basic unit price types, with their special, original or registration forms, map
            // one-to-one; the four system rows below share one icon; any type with no case here
            // throws, so a new StackType value needs a case before its row can be shown.
            switch (this.RpStackType.Value)
            {
                // Each reference stack type maps to the icon of the same name, e.g.
                // StackType.SpecialYardstick gives StackIconType.SpecialYardstick.
                case StackType.Yardstick: return StackIconType.Yardstick;
                case StackType.SpecialYardstick: return StackIconType.SpecialYardstick;
                case StackType.OriginalYardstick: return StackIconType.OriginalYardstick;
                case StackType.MachineOperation: return StackIconType.MachineOperation;
                case StackType.SpecialMachineOperation: return StackIconType.SpecialMachineOperation;
                case StackType.OriginalMachineOperation: return StackIconType.OriginalMachineOperation;
                case StackType.ConstructionPackage: return StackIconType.ConstructionPackage;
                case StackType.SpecialConstructionPackage: return StackIconType.SpecialConstructionPackage;
                case StackType.OriginalConstructionPackage: return StackIconType.OriginalConstructionPackage;
                case StackType.BasicUnitPrice: return StackIconType.BasicUnitPrice;
                case StackType.SpecialBasicUnitPrice: return StackIconType.SpecialBasicUnitPrice;
                case StackType.OriginalBasicUnitPrice: return StackIconType.OriginalBasicUnitPrice;
                case StackType.RegistrationBasicUnitPrice: return StackIconType.RegistrationBasicUnitPrice;
                // Sundry expense, rate detail, memo and adjustment price rows all share the
                // SystemUnitPrice icon.
                case StackType.SundryExpense: return StackIconType.SystemUnitPrice;
                case StackType.RateDetail: return StackIconType.SystemUnitPrice;
                case StackType.Memo: return StackIconType.SystemUnitPrice;
                case StackType.AdjustmentPrice: return StackIconType.SystemUnitPrice;
                // None and Unknown have icons of their own and do not throw.
                case StackType.None: return StackIconType.None;
                case StackType.Unknown: return StackIconType.UnKnown;
                // Construction package detail rows are rejected explicitly with
                // NotSupportedException instead of getting an icon.
                case StackType.ConstructionPackageDetails: throw new NotSupportedException();
                // Any stack type not listed above also throws NotSupportedException.
                default: throw new NotSupportedException();
            }
        }

        /// <summary>
        /// 子孫の有無を取得する
        /// </summary>
        /// <returns>子孫有無</returns>
        private bool GetHasChild()
        {
            // Only the expandable kinds, yardstick, machine operation and construction package in
            // plain, special and original form, report children; basic unit prices, system rows
            // such as sundry expense, memo or adjustment, None, Unknown and construction package
            // details give false. Unlike GetStackIconType, this never throws.
            switch (this.RpStackType.Value)
            {
                // 展開式規準
                case StackType.Yardstick:
                case StackType.SpecialYardstick:
                case StackType.OriginalYardstick:

                // 機械運転
                case StackType.MachineOperation:
                case StackType.SpecialMachineOperation:
                case StackType.OriginalMachineOperation:

                // 複合単価X
                case StackType.ConstructionPackage:
                case StackType.SpecialConstructionPackage:
                case StackType.OriginalConstructionPackage:
                    // The nine cases above fall through to this shared return.
                    return true;

                // Example: StackType.BasicUnitPrice reaches here and returns false.
                default:
                    return false;

            }
        }

        /// <summary>
        /// 単価の書式
        /// </summary>
        /// <param name="value">値</param>
        private void SetUnitPriceColor(string value)
        {
            // 値がなければ
            if (value == default)
            {
                // 黒
                this.RpUnitPriceColor.Value = Brushes.Black;
            }
            // 値があれば
            else
            {
                // 赤
                this.RpUnitPriceColor.Value = Brushes.Red;
            }
        }

        #region IDisposable Support
        /// <summary>
        /// Set after the first Dispose so later calls skip the cleanup.
        /// </summary>
        private bool disposedValue = false;

        /// <summary>
        /// Virtual so a derived class can add cleanup; the public Dispose always passes true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Guards so a repeated Dispose does not dispose Disposable twice.
            if (!disposedValue)
            {
                if (disposing)
                {
                    // The same handler serves both flags and is removed from each; both properties
                    // must be non-null here or Dispose throws.
                    this.RpHasError.PropertyChanged -= this.RpHasError_PropertyChanged;
                    this.RpHasErrorOrWarning.PropertyChanged -= this.RpHasError_PropertyChanged;

                    // 子孫のDisposable
                    this.Disposable.Dispose();
                }

                // Set whatever disposing was, so the cleanup runs at most once.
                this.disposedValue = true;
            }
        }

        // このコードは、破棄可能なパターンを正しく実装できるように追加されました。
        public void Dispose()
        {
            // このコードを変更しないでください。クリーンアップ コードを上の Dispose(bool disposing) に記述します。
            Dispose(true);
        }
        #endregion

        /// <summary>
        /// 支給品フラグの結合動作
        /// </summary>
        private string OnMergedIsSuppliedGoods(string y)
        {
            // When RpIsSuppliedGoods is true the value is blanked, e.g. y "3,500" becomes "";
            // otherwise y is returned as is. RpIsSuppliedGoods must be assigned before this is
            // called.
            return this.RpIsSuppliedGoods.Value ? string.Empty : y;
        }
    }
}
