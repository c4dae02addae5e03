/*
 * Wraps one level-0 condition entity for display and holds its visible, enabled, error and
 * recommend-apply flags as reactive properties. The error flag is not kept current on its own:
 * HasError asks ConditionManager on every read, and only UpdateLevel0ItemErrorVisible copies that
 * answer into RpIsErrorVisible. Callers must therefore invoke UpdateLevel0ItemErrorVisible after
 * any change that can affect the condition's error.
 */
using Reactive.Bindings.Extensions;
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.Conditions;
using Privizo.Function.DaikaHyouSentaku.Model.Managers.Conditions;

namespace Privizo.Function.DaikaHyouSentaku.ViewModel.Conditions
{
    /// <summary>
    /// 級 0 条件リスト項目のViewModel.
    /// </summary>
    public class PriceTableConditionLevel0ListItemViewModel : BindableBase, System.IDisposable
    {
        #region プロパティ

        /// <summary>
        /// 条件管理者.
        /// </summary>
        public ConditionManager ConditionManager { get; }

        /// <summary>
        /// 値.
        /// </summary>
        public PriceTableConditionEntity Value { get; }

        /// <summary>
        /// エラー表示状態.
        /// </summary>
        public ReactiveProperty<bool> RpIsErrorVisible { get; }

        /// <summary>
        /// 表示状態.
        /// </summary>
        public ReactiveProperty<bool> RpIsVisible { get; }

        /// <summary>
        /// 有効状態.
        /// </summary>
        public ReactiveProperty<bool> RpIsEnabled { get; }

        /// <summary>
        /// 推奨条件適用非表示フラグ.
        /// </summary>
        public ReactiveProperty<bool> RpIsIgnoreRecommendAppling { get; }

        /// <summary>
        /// エラーがあるか.
        /// </summary>
        public bool HasError => ConditionManager.Level0ConditionHasError(Value);

        #endregion

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <param name="conditionManager">条件管理者.</param>
        /// <param name="value">級0の条件.</param>
        public PriceTableConditionLevel0ListItemViewModel(ConditionManager conditionManager, PriceTableConditionEntity value)
        {
            this.ConditionManager = conditionManager;
            this.Value = value;
            this.RpIsErrorVisible = new ReactiveProperty<bool>();
            this.RpIsVisible = value.IsVisible.ToReactivePropertyAsSynchronized(x => x.Value);
            this.RpIsEnabled = value.IsEnabled.ToReactivePropertyAsSynchronized(x => x.Value);
            this.RpIsIgnoreRecommendAppling = new ReactiveProperty<bool>();
        }

        /// <summary>
        /// 級0条件のエラー状態を更新する.
        /// </summary>
        public void UpdateLevel0ItemErrorVisible()
        {
            // HasError is read once here, so the bound flag reflects the ConditionManager state at
            // the moment of this call.
            RpIsErrorVisible.Value = HasError;
        }

        #region IDisposable メソッド

        /// <summary>
        /// IDisposable.Disposeメソッド.
        /// </summary>
        public void Dispose()
        {
            // Releases the visible, enabled, error and recommend-apply flags.
            RpIsVisible.Dispose();
            RpIsEnabled.Dispose();
            RpIsErrorVisible.Dispose();
            RpIsIgnoreRecommendAppling.Dispose();
        }

        #endregion
    }
}
