/*
 * Holds the bindable state for one first-level detail line of a construction package: codes,
 * names, unit prices, error state, hidden flag and a child marker. Depending on the kind of detail
 * entity, one of two initialisers binds the hidden, error and warning flags two-way to the
 * entity's own reactive values and registers those bindings in Disposable, so Disposable must
 * exist before either runs. The error handler folds the two flags into a single RpErrorType, and
 * the display-code method builds the on-screen code from the notation, display and sub codes.
 * Dispose detaches the error handler from both flags and then disposes everything collected in
 * Disposable.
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
    /// 複合単価（1階層目） ビューモデル
    /// </summary>
    public class PriceTableConstructionPackageDetailViewModel : BindableBase, IDisposable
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
        /// スタックID
        /// </summary>
        public StackIdElement StackId { get; }

        /// <summary>
        /// スタックアイコン
        /// </summary>
        public ReactivePropertySlim<StackIconType> RpStackIconType { get; private set; }

        /// <summary>
        /// 子有無
        /// </summary>
        public ReactivePropertySlim<bool> RpHasChild { get; private set; }

        /// <summary>
        /// スタック種別
        /// </summary>
        public ReactivePropertySlim<StackType> RpStackType { get; private set; }

        /// <summary>
        /// エラー有無
        /// </summary>
        public ReactiveProperty<bool> RpHasError { get; private set; }

        /// <summary>
        /// エラーか警告の有無
        /// </summary>
        public ReactiveProperty<bool> RpHasErrorOrWarning { get; private set; }

        /// <summary>
        /// エラー種別
        /// </summary>
        public ReactiveProperty<PriceTableErrorType> RpErrorType { get; private set; }

        /// <summary>
        /// 非表示かどうか
        /// </summary>
        public ReactivePropertySlim<bool> RpIsHidden { get; private set; }

        /// <summary>
        /// 表示コード
        /// </summary>
        public ReactivePropertySlim<string> RpDisplayCode { get; private set; }

        /// <summary>
        /// 表示コード枝番
        /// </summary>
        public ReactivePropertySlim<string> RpDisplaySubCode { get; private set; }

        /// <summary>
        /// 表記コード
        /// </summary>
        public ReactivePropertySlim<string> RpNotationCode { get; private set; }

        /// <summary>
        /// 表記コード有無
        /// </summary>
        public ReadOnlyReactivePropertySlim<bool> RpHasNotationCode { get; private set; }

        /// <summary>
        /// UI画面表示用コード
        /// </summary>
        public ReactivePropertySlim<string> RpUIScreenDisplayCode { get; }

        /// <summary>
        /// 名称
        /// </summary>
        public ReactivePropertySlim<string> RpName { get; private set; }

        /// <summary>
        /// 規格
        /// </summary>
        public ReactivePropertySlim<string> RpStandardName { get; private set; }

        /// <summary>
        /// 単位
        /// </summary>
        public ReactivePropertySlim<string> RpUnit { get; private set; }

        /// <summary>
        /// 摘要
        /// </summary>
        public ReactivePropertySlim<string> RpSummary { get; private set; }

        /// <summary>
        /// 備考
        /// </summary>
        public ReactivePropertySlim<string> RpRemarks { get; private set; }

        /// <summary>
        /// 工事費明細区分キー
        /// </summary>
        public ReactiveProperty<string> RpConstitutionItemKey { get; private set; }

        /// <summary>
        /// 機械・労務・材料構成比
        /// </summary>
        public ReactiveProperty<string> RpConstitutionRate { get; private set; }

        /// <summary>
        /// 標準単価
        /// </summary>
        public ReactiveProperty<string> RpStandardUnitPrice { get; private set; }

        /// <summary>
        /// 想定単価
        /// </summary>
        public ReactiveProperty<string> RpEstimateUnitPrice { get; private set; }

        /// <summary>
        /// 単価の書式
        /// </summary>
        public ReactivePropertySlim<Brush> RpUnitPriceColor { get; }

        /// <summary>
        /// 入力単価
        /// </summary>
        public ReactivePropertySlim<string> RpInputUnitPrice { get; private set; }

        /// <summary>
        /// スタック
        /// </summary>
        IStackNode _StackNode { get; }

        /// <summary>
        /// 複合単価の明細ノードから作成する
        /// </summary>
        /// <param name="node">明細ノード</param>
        public PriceTableConstructionPackageDetailViewModel(IStackNode node)
        {
            this.Disposable = new CompositeDisposable();
            this._StackNode = node;
            this.ParentStackId = node.ParentStackId;
            this.StackId = node.Stack.StackId;
            this.RpStackType = new ReactivePropertySlim<StackType>(node.Stack.StackType.Value);
            this.RpStackIconType = new ReactivePropertySlim<StackIconType>();
            this.RpHasChild = new ReactivePropertySlim<bool>();
            this.RpErrorType = new ReactiveProperty<PriceTableErrorType>();
            this.RpDisplayCode = new ReactivePropertySlim<string>();
            this.RpDisplaySubCode = new ReactivePropertySlim<string>();
            this.RpNotationCode = new ReactivePropertySlim<string>();
            this.RpHasNotationCode = this.RpNotationCode.Select(x => !string.IsNullOrEmpty(x)).ToReadOnlyReactivePropertySlim().AddTo(this.Disposable);
            this.RpUIScreenDisplayCode = new ReactivePropertySlim<string>();
            this.RpName = new ReactivePropertySlim<string>();
            this.RpStandardName = new ReactivePropertySlim<string>();
            this.RpUnit = new ReactivePropertySlim<string>();
            this.RpSummary = new ReactivePropertySlim<string>();
            this.RpRemarks = new ReactivePropertySlim<string>();
            this.RpConstitutionItemKey = new ReactiveProperty<string>();
            this.RpConstitutionRate = new ReactiveProperty<string>();
            this.RpStandardUnitPrice = new ReactiveProperty<string>();
            this.RpEstimateUnitPrice = new ReactiveProperty<string>();
            this.RpUnitPriceColor = new ReactivePropertySlim<Brush>(Brushes.Black);
            this.RpInputUnitPrice = new ReactivePropertySlim<string>();

            switch (node.Stack)
            {
                case ConstructionPackageDetailStandardUnitPricePriceTableSelectionEntity standard:
                    this.InitAsStandardUnitPrice(standard);
                    this.RpRemarks.Value = standard.Remarks.Value;
                    break;
                case ConstructionPackageDetailRatePriceTableSelectionEntity rate:
                    this.InitAsRate(rate);
                    break;
                case ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity estimate:
                    this.RpIsHidden = estimate.IsHidden.ToReactivePropertySlimAsSynchronized(x => x.Value).AddTo(this.Disposable);
                    this.RpHasError = estimate.HasError.ToReactivePropertyAsSynchronized(x => x.Value).AddTo(this.Disposable);
                    this.RpHasErrorOrWarning = estimate.HasErrorOrWarning.ToReactivePropertyAsSynchronized(x => x.Value).AddTo(this.Disposable);
                    this.RpConstitutionItemKey.Value = estimate.ConstructionPackageDetailType.Value.ToString();
                    this.RpConstitutionRate = estimate.ConstitutionRate.ToReactivePropertyAsSynchronized(x => x.Value).AddTo(this.Disposable);
                    this.RpStandardUnitPrice = estimate.StandardAreaUnitPrice.ToReactivePropertyAsSynchronized(x => x.Value).AddTo(this.Disposable);
                    this.RpEstimateUnitPrice = estimate.EstimateAreaUnitPrice.ToReactivePropertyAsSynchronized(x => x.Value).AddTo(this.Disposable);
                    this.RpHasChild.Value = this.GetHasChild(estimate);
                    this.RpDisplayCode.Value = estimate.DisplayCode.Value;
                    this.RpNotationCode.Value = estimate.ContitutionRateItem.ConstitutionNotationCode;

                    // 見積地区の単価表（参照先）の名称等
                    if (estimate.EstimateArea is PriceTableSelectionEntity area)
                    {
                        this.RpStackIconType.Value = Enum.TryParse(area.StackType.Value.ToString(), out StackIconType icon) ? icon : StackIconType.None;
                        this.RpDisplaySubCode.Value = area.DisplaySubCode.Value;
                        this.RpName.Value = area.Name.Value;
                        this.RpStandardName.Value = area.StandardName.Value;
                        this.RpUnit.Value = area.Unit.Value;
                        this.RpSummary.Value = area.Summary.Value;
                        this.RpRemarks.Value = area.Remarks.Value;
                        this.RpInputUnitPrice.Value = (area as IBasicUnitPriceStack)?.InputUnitPrice.Value;
                    }
                    break;
                default:
                    throw new NotSupportedException();
            }

            this.RpHasError.PropertyChanged += this.RpHasError_PropertyChanged;
            this.RpHasErrorOrWarning.PropertyChanged += this.RpHasError_PropertyChanged;
            this.RpHasError_PropertyChanged(this, null);
            this.RpInputUnitPrice.Subscribe(this.SetUnitPriceColor).AddTo(this.Disposable);
            this.RpNotationCode.Subscribe(this.ChangedDisplayCode).AddTo(this.Disposable);
            this.RpDisplayCode.Subscribe(this.ChangedDisplayCode).AddTo(this.Disposable);
            this.RpDisplaySubCode.Subscribe(this.ChangedDisplayCode).AddTo(this.Disposable);
        }

        /// <summary>
        /// エラー有無の識別子プロパティ変更動作
        /// </summary>
        private void RpHasError_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Re-reads both flags whichever property raised the event, so the same handler can
            // serve both; Error takes precedence, and RpHasErrorOrWarning is checked only when
            // RpHasError is false, so with both true the result is Error.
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
                // Reached only when both flags are false, which clears any earlier Error or
                // Warning state.
                this.RpErrorType.Value = PriceTableErrorType.None;
            }
        }

        /// <summary>
        /// ビューモデルの初期化
        /// ※複合単価・基準単価用初期化
        /// </summary>
        private void InitAsStandardUnitPrice(ConstructionPackageDetailStandardUnitPricePriceTableSelectionEntity standard)
        {
            // 非表示
            this.RpIsHidden = standard.IsHidden.ToReactivePropertySlimAsSynchronized(x => x.Value).AddTo(this.Disposable);

            // エラー有無
            this.RpHasError = standard.HasError.ToReactivePropertyAsSynchronized(x => x.Value).AddTo(this.Disposable);

            // エラーまたは警告有無
            this.RpHasErrorOrWarning = standard.HasErrorOrWarning.ToReactivePropertyAsSynchronized(x => x.Value).AddTo(this.Disposable);

            // 工事費明細区分キー
            this.RpConstitutionItemKey.Value = standard.ConstructionPackageDetailType.Value.ToString();

            // 標準単価
            if (standard.StandardUnitPrice != default)
            {
                // Replaced only when the entity carries a standard unit price; when it is default
                // the view model keeps its existing RpStandardUnitPrice. The binding is two-way,
                // so edits flow back into the entity until Disposable is disposed.
                this.RpStandardUnitPrice
                    = standard.StandardUnitPrice.ToReactivePropertyAsSynchronized(x => x.Value).AddTo(this.Disposable);
            }
        }

        /// <summary>
        /// ビューモデルの初期化
        /// ※複合単価・率・計画学習法用初期化
        /// </summary>
        private void InitAsRate(ConstructionPackageDetailRatePriceTableSelectionEntity rate)
        {
            // 非表示
            this.RpIsHidden = rate.IsHidden.ToReactivePropertySlimAsSynchronized(x => x.Value).AddTo(this.Disposable);

            // エラー有無
            this.RpHasError = rate.HasError.ToReactivePropertyAsSynchronized(x => x.Value).AddTo(this.Disposable);

            // エラーまたは警告有無
            this.RpHasErrorOrWarning = rate.HasErrorOrWarning.ToReactivePropertyAsSynchronized(x => x.Value).AddTo(this.Disposable);

            // 工事費明細区分キー
            this.RpConstitutionItemKey.Value = rate.ConstructionPackageDetailType.Value.ToString();

            // 機械設備（機械・労務・材料の内部訳）
            this.RpConstitutionRate.Value = rate.ContitutionRateItem.MachineLaborMaterialConstitutionRate;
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
        /// 子孫の有無を取得する
        /// </summary>
        /// <param name="entity">表示料金表選択情報</param>
        /// <returns>子孫有無</returns>
        private bool GetHasChild(ConstructionPackageDetailEstimateAreaUnitPricePriceTableSelectionEntity entity)
        {
            // Decides the child marker from the entity's reference type rather than from a stack
            // type: the nine reference categories below, yardstick, machine operation and
            // construction package in plain, special and original form, can have children, and
            // every other reference type gives false.
            switch (entity.ContitutionRateItem.ReferenceType)
            {
                case UnitPriceTableReferenceType.Yardstick:                 // 参照元分類：規準
                case UnitPriceTableReferenceType.MachineOperation:          // 参照元分類：機械
                case UnitPriceTableReferenceType.ConstructionPackage:       // 参照元分類：複合
                case UnitPriceTableReferenceType.SpecialYardstick:          // 参照元分類：特別
                case UnitPriceTableReferenceType.SpecialMachineOperation:   // 参照元分類：特別
                case UnitPriceTableReferenceType.SpecialConstructionPackage:// 参照元分類：特別
                case UnitPriceTableReferenceType.OriginalYardstick:         // 参照元分類：独自
                case UnitPriceTableReferenceType.OriginalMachineOperation:  // 参照元分類：独自
                case UnitPriceTableReferenceType.OriginalConstructionPackage:// 参照元分類：独自
                    // All nine listed cases fall through to this single return.
                    return true;
            }

            // Any reference type not listed above ends here with no child marker.
            return false;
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
        /// Set by the first Dispose and never reset, so later calls do nothing.
        /// </summary>
        private bool disposedValue = false;

        /// <summary>
        /// Virtual so a derived class can add its own cleanup and call this base; managed cleanup
        /// runs only when disposing is true, which is what the public Dispose passes.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Guards against disposing Disposable twice and detaching the handler again on a
            // repeated call.
            if (!disposedValue)
            {
                if (disposing)
                {
                    // The same handler is attached to both flags, so it is detached from each
                    // separately; both properties must be assigned by now or Dispose throws.
                    this.RpHasError.PropertyChanged -= this.RpHasError_PropertyChanged;
                    this.RpHasErrorOrWarning.PropertyChanged -= this.RpHasError_PropertyChanged;

                    // 子孫のDisposable
                    this.Disposable.Dispose();
                }

                // Marked even when disposing is false, so a second call with either argument never
                // runs the cleanup again.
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
    }
}
