/*
 * Holds the bindable state for one construction package row on the price-table screen: codes,
 * names, survey and unit prices, quantity, amount, supplied-goods flag and error state, plus
 * display formulas keyed by formula type. RpHasError and RpHasErrorOrWarning are folded into
 * RpErrorType by one shared handler, the on-screen code is built from the notation, display and
 * sub codes, and the child marker depends only on RpStackType. Dispose detaches the error handler
 * and disposes every subscription registered in Disposable.
 */
using Prism.Mvvm;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Privizo.Core.Elements;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Nodes;
using Privizo.Function.DaikaHyouSentaku.Model.Types;
using Privizo.SQLite.DBEntities;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Privizo.Function.DaikaHyouSentaku.ViewModel.Details
{
    /// <summary>
    /// 複合単価ビューモデル
    /// </summary>
    public class PriceTableConstructionPackageViewModel : BindableBase, IDisposable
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
        public ReactivePropertySlim<StackIconType> RpStackIconType { get; set; }

        /// <summary>
        /// 子有無
        /// </summary>
        public ReactivePropertySlim<bool> RpHasChild { get; set; }

        /// <summary>
        /// スタック種別
        /// </summary>
        public ReactivePropertySlim<StackType> RpStackType { get; set; }

        /// <summary>
        /// エラー有無
        /// </summary>
        public ReactiveProperty<bool> RpHasError { get; set; }

        /// <summary>
        /// エラーか警告の有無
        /// </summary>
        public ReactiveProperty<bool> RpHasErrorOrWarning { get; }

        /// <summary>
        /// エラー種別
        /// </summary>
        public ReactiveProperty<PriceTableErrorType> RpErrorType { get; }

        /// <summary>
        /// 表記コード
        /// </summary>
        public ReactivePropertySlim<string> RpNotationCode { get; }

        /// <summary>
        /// 表示コード
        /// </summary>
        public ReactivePropertySlim<string> RpDisplayCode { get; set; }

        /// <summary>
        /// 表示コード枝番
        /// </summary>
        public ReactivePropertySlim<string> RpDisplaySubCode { get; }

        /// <summary>
        /// UI画面表示用コード
        /// </summary>
        public ReactivePropertySlim<string> RpUIScreenDisplayCode { get; }

        /// <summary>
        /// 名称
        /// </summary>
        public ReactivePropertySlim<string> RpName { get; set; }

        /// <summary>
        /// 規格
        /// </summary>
        public ReactivePropertySlim<string> RpStandardName { get; set; }

        /// <summary>
        /// 歩掛単価
        /// </summary>
        public ReactivePropertySlim<string> RpSurveyUnitPrice { get; set; }

        /// <summary>
        /// 単価
        /// </summary>
        public ReactivePropertySlim<string> RpUnitPrice { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public ReactivePropertySlim<string> RpQuantity { get; set; }

        /// <summary>
        /// 単位
        /// </summary>
        public ReactivePropertySlim<string> RpUnit { get; set; }

        /// <summary>
        /// 金額
        /// </summary>
        public ReactivePropertySlim<string> RpPrice { get; set; }

        /// <summary>
        /// 摘要
        /// </summary>
        public ReactivePropertySlim<string> RpSummary { get; set; }

        /// <summary>
        /// 支給品フラグ
        /// </summary>
        public ReadOnlyReactivePropertySlim<bool> RpIsSuppliedGoods { get; set; }

        /// <summary>
        /// 備考
        /// </summary>
        public ReactivePropertySlim<string> RpRemarks { get; set; }

        /// <summary>
        /// 複合単価Xから施設出力されるべき値の数式
        /// </summary>
        public Dictionary<ConstructionPackageFormulaType, ConstructionPackageFormulaTypeDBEntity> ConstructionPackageDisplayFormulas { get; private set; }

        /// <summary>
        /// デザイン用コンストラクタ
        /// </summary>
        public PriceTableConstructionPackageViewModel()
        {
            this.Disposable = new CompositeDisposable();
            this.RpStackIconType = new ReactivePropertySlim<StackIconType>();
            this.RpHasChild = new ReactivePropertySlim<bool>();
            this.RpStackType = new ReactivePropertySlim<StackType>();
            this.RpHasError = new ReactiveProperty<bool>();
            this.RpHasErrorOrWarning = new ReactiveProperty<bool>();
            this.RpErrorType = new ReactiveProperty<PriceTableErrorType>();
            this.RpNotationCode = new ReactivePropertySlim<string>();
            this.RpDisplayCode = new ReactivePropertySlim<string>();
            this.RpDisplaySubCode = new ReactivePropertySlim<string>();
            this.RpUIScreenDisplayCode = new ReactivePropertySlim<string>();
            this.RpName = new ReactivePropertySlim<string>();
            this.RpStandardName = new ReactivePropertySlim<string>();
            this.RpSurveyUnitPrice = new ReactivePropertySlim<string>();
            this.RpUnitPrice = new ReactivePropertySlim<string>();
            this.RpQuantity = new ReactivePropertySlim<string>();
            this.RpUnit = new ReactivePropertySlim<string>();
            this.RpPrice = new ReactivePropertySlim<string>();
            this.RpSummary = new ReactivePropertySlim<string>();
            this.RpIsSuppliedGoods = Observable.Return(false).ToReadOnlyReactivePropertySlim().AddTo(this.Disposable);
            this.RpRemarks = new ReactivePropertySlim<string>();
            this.ConstructionPackageDisplayFormulas = new Dictionary<ConstructionPackageFormulaType, ConstructionPackageFormulaTypeDBEntity>();
            this.RpHasError.PropertyChanged += this.RpHasError_PropertyChanged;
            this.RpHasErrorOrWarning.PropertyChanged += this.RpHasError_PropertyChanged;
            this.RpNotationCode.Subscribe(this.ChangedDisplayCode).AddTo(this.Disposable);
            this.RpDisplayCode.Subscribe(this.ChangedDisplayCode).AddTo(this.Disposable);
            this.RpDisplaySubCode.Subscribe(this.ChangedDisplayCode).AddTo(this.Disposable);
        }

        /// <summary>
        /// 複合単価のノードから作成する
        /// </summary>
        /// <param name="node">複合単価のノード</param>
        public PriceTableConstructionPackageViewModel(PriceTableDetailNodeEntity node) : this()
        {
            this.ParentStackId = node.ParentStackId;
            this.StackId = node.Stack.StackId;
            this.RpStackType.Value = node.Stack.StackType.Value;
            this.RpStackIconType.Value = Enum.TryParse(node.Stack.StackType.Value.ToString(), out StackIconType icon) ? icon : StackIconType.None;
            this.RpHasChild.Value = this.GetHasChild();

            if (node.Stack is ConstructionPackagePriceTableSelectionEntity package)
            {
                this.RpHasError.PropertyChanged -= this.RpHasError_PropertyChanged;
                this.RpHasError = package.HasError.ToReactivePropertyAsSynchronized(x => x.Value).AddTo(this.Disposable);
                this.RpHasError.PropertyChanged += this.RpHasError_PropertyChanged;
                this.RpHasErrorOrWarning.Value = package.HasErrorOrWarning.Value;
                package.HasErrorOrWarning.ObserveProperty(x => x.Value).Subscribe(x => this.RpHasErrorOrWarning.Value = x).AddTo(this.Disposable);
                this.RpNotationCode.Value = package.NotationCode.Value;
                this.RpDisplayCode.Value = package.DisplayCode.Value;
                this.RpDisplaySubCode.Value = package.DisplaySubCode.Value;
                this.RpName.Value = package.Name.Value;
                this.RpStandardName.Value = package.StandardName.Value;
                this.RpSurveyUnitPrice.Value = package.SurveyUnitPrice.Value;
                this.RpUnitPrice.Value = package.UnitPrice.Value;
                this.RpQuantity.Value = package.Quantity.Value;
                this.RpUnit.Value = package.Unit.Value;
                this.RpPrice.Value = package.Price.Value;
                this.RpSummary.Value = package.Summary.Value;
                this.RpRemarks.Value = package.Remarks.Value;
                this.RpIsSuppliedGoods = Observable.Return(package.IsSuppliedGoodsTarget).ToReadOnlyReactivePropertySlim().AddTo(this.Disposable);
                this.ConstructionPackageDisplayFormulas = package.DBConstructionPackageDisplayFormulas;
                this.RpHasError_PropertyChanged(this, null);
            }
        }

        /// <summary>
        /// 表示用の写しを作成する
        /// </summary>
        /// <param name="source">写し元</param>
        public PriceTableConstructionPackageViewModel(PriceTableConstructionPackageViewModel source) : this()
        {
            this.ParentStackId = source.ParentStackId;
            this.StackId = source.StackId;
            this.RpStackIconType.Value = source.RpStackIconType.Value;
            this.RpHasChild.Value = source.RpHasChild.Value;
            this.RpStackType.Value = source.RpStackType.Value;
            this.RpNotationCode.Value = source.RpNotationCode.Value;
            this.RpDisplayCode.Value = source.RpDisplayCode.Value;
            this.RpDisplaySubCode.Value = source.RpDisplaySubCode.Value;
            this.RpName.Value = source.RpName.Value;
            this.RpStandardName.Value = source.RpStandardName.Value;
            this.RpSurveyUnitPrice.Value = source.RpSurveyUnitPrice.Value;
            this.RpUnitPrice.Value = source.RpUnitPrice.Value;
            this.RpQuantity.Value = source.RpQuantity.Value;
            this.RpUnit.Value = source.RpUnit.Value;
            this.RpPrice.Value = source.RpPrice.Value;
            this.RpSummary.Value = source.RpSummary.Value;
            this.RpRemarks.Value = source.RpRemarks.Value;
            this.ConstructionPackageDisplayFormulas = source.ConstructionPackageDisplayFormulas;
        }

        /// <summary>
        /// エラー有無の識別子プロパティ変更動作
        /// </summary>
        private void RpHasError_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Re-reads both flags whatever property raised the event; Error wins, so RpHasError
            // true gives Error regardless of the second flag, and RpHasError false with
            // RpHasErrorOrWarning true gives Warning.
            if (this.RpHasError.Value)
            {
                this.RpErrorType.Value = PriceTableErrorType.Error;
            }
            else if (this.RpHasErrorOrWarning.Value)
            {
                this.RpErrorType.Value = PriceTableErrorType.Warning;
            }
            else
            {
                // Both flags false: clears any earlier state to None.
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
        /// 子孫の有無を取得する
        /// </summary>
        /// <returns>子孫有無</returns>
        private bool GetHasChild()
        {
            // Only the plain ConstructionPackage stack type reports children here; its special and
            // original variants and every other type return false, unlike
            // PriceTableDetailViewModel.GetHasChild, which accepts nine types. RpStackType must be
            // assigned before this is called.
            if (this.RpStackType.Value == StackType.ConstructionPackage)
            {
                return true;
            }

            return false;
        }

        #region IDisposable Support
        /// <summary>
        /// Set after the first Dispose so repeated calls do nothing.
        /// </summary>
        private bool disposedValue = false;

        /// <summary>
        /// Virtual so a derived class can extend the cleanup; the public Dispose always passes
        /// true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // The same handler is attached to both flags, so it is removed from each
                    // before Disposable is disposed; both properties must be assigned by then or
                    // Dispose throws.
                    this.RpHasError.PropertyChanged -= this.RpHasError_PropertyChanged;
                    this.RpHasErrorOrWarning.PropertyChanged -= this.RpHasError_PropertyChanged;

                    // 子孫のDisposable
                    this.Disposable.Dispose();
                }

                // Marked even when disposing is false, so the cleanup runs at most once.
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
            // Blanks a value for supplied goods: when RpIsSuppliedGoods is true the incoming text
            // becomes an empty string, otherwise y passes through unchanged; e.g. true with
            // "1,200" gives "", false gives "1,200". RpIsSuppliedGoods must be assigned before
            // this runs.
            return this.RpIsSuppliedGoods.Value ? string.Empty : y;
        }
    }
}
