/*
 * The base layer for download categories that offer a list of conditions. LoadCondition replaces
 * Conditions with what the subclass's GetCondition returns. The sealed Execute walks the selected,
 * visible conditions of type T in list order, marks each one as executing, and hands it to the
 * typed Execute overload. DynamicParse turns period entities of any type into
 * YearsConditionViewModel items by reading properties named from a prefix.
 */
using Reactive.Bindings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using Privizo.Common.Utility;

namespace Privizo.Function.DataDownload.ViewModel
{
    /// <summary>
    /// アップデート実行単位モデル（条件付き）。
    /// </summary>
    public abstract class ConditionExecuteItemViewModel : ExecuteItemViewModel
    {
        /// <summary>
        /// アップデート実行単位モデルの新しいインスタンスを生成します。
        /// </summary>
        /// <param name="name">名称。</param>
        public ConditionExecuteItemViewModel(string name) : base(name)
        {
            // Enabling collection synchronisation lets WPF bindings accept changes to Conditions
            // made on a thread other than the UI thread, such as the continuation in
            // LoadCondition.
            System.Windows.Data.BindingOperations.EnableCollectionSynchronization(Conditions, new object());
        }

        /// <summary>
        /// 抽出条件を読み込みます。
        /// </summary>
        /// <returns>なし。</returns>
        public async Task LoadCondition()
        {
            // Old conditions are disposed before removal, so their reactive properties do not
            // outlive the list.
            foreach (var cond in Conditions)
            {
                cond.Dispose();
            }
            // If GetCondition then throws, the list stays empty instead of keeping the old
            // entries.
            Conditions.Clear();
            Conditions.AddRange(await GetCondition());
        }

        /// <summary>
        /// ターゲット全選択/全解除コマンド。
        /// </summary>
        public ReactiveCommand<bool> ToggleConditionSelectedCommand { get; } = new ReactiveCommand<bool>();

        /// <summary>
        /// 抽出条件一覧
        /// </summary>
        public ObservableCollection<ExecuteConditionViewModel> Conditions { get; } = new ObservableCollection<ExecuteConditionViewModel>();

        /// <summary>
        /// アップデート抽出条件を非同期的に取得します。
        /// </summary>
        /// <returns>アップデート抽出条件。</returns>
        public abstract Task<IList<ExecuteConditionViewModel>> GetCondition();
    }

    /// <summary>
    /// アップデート実行単位モデル（条件付き） 型付
    /// </summary>
    public abstract class ConditionExecuteItemViewModel<T> : ConditionExecuteItemViewModel
        where T : ExecuteConditionViewModel
    {
        /// <summary>
        /// アップデート実行単位モデルの新しいインスタンスを生成します。
        /// </summary>
        /// <param name="name">名称。</param>
        public ConditionExecuteItemViewModel(string name) : base(name)
        {
        }

        /// <summary>
        /// アップデートを非同期的に実行します。
        /// </summary>
        /// <param name="cancelToken">中断通知。</param>
        /// <param name="progress">進捗通知。</param>
        /// <returns>なし。</returns>
        public sealed override async Task Execute(CancellationToken cancelToken, IProgress<string> progress)
        {
            // Selection and visibility must both be true. OfType drops conditions that are not T,
            // so they never reach the typed Execute.
            var tcs = Conditions
                // 選択状態
                .Where(x => x.IsSelected.Value)
                // 表示可能状態
                .Where(x => x.IsVisible.Value)
                // 型
                .OfType<T>();
            // The query is enumerated during this loop, so replacing Conditions while a run is in
            // progress would make the enumeration throw.
            foreach (var cond in tcs)
            {
                // The flag is set before the cancellation check and cleared in finally, so it is
                // reset after success, cancellation or failure.
                cond.IsExecuting.Value = true;
                try
                {
                    // 中断
                    cancelToken.ThrowIfCancellationRequested();
                    // Cancellation is checked before each condition starts, and the token is
                    // passed on for the updaters inside.
                    await Execute(cancelToken, cond);
                    // Progress is reported only after a condition completes. An exception skips
                    // the report and stops the remaining conditions.
                    progress.Report(cond.Name);
                }
                finally
                {
                    cond.IsExecuting.Value = false;
                }
            }
        }

        /// <summary>
        /// アップデートを非同期的に実行します。
        /// </summary>
        /// <param name="cancelToken">中断通知。</param>
        /// <param name="condition">アップデートの条件。</param>
        /// <returns>なし。</returns>
        public abstract Task Execute(CancellationToken cancelToken, T condition);

        /// <summary>
        /// 年度条件の動的解析を実行します。
        /// </summary>
        /// <typeparam name="TP">年度条件パラメタ型。</typeparam>
        /// <param name="prefix">パラメタ型のプロパティのプレフィックス。</param>
        /// <param name="list">年度条件パラメタリスト。</param>
        /// <returns>アップデート抽出条件一覧。</returns>
        public async static Task<IList<ExecuteConditionViewModel>> DynamicParse<TP>(string prefix, Task<IList<TP>> list)
        {
            // With no entities, the result is an empty list.
            var results = new System.Collections.Generic.List<ExecuteConditionViewModel>();
            // Awaiting here means the API call's failure surfaces from this method.
            foreach (var parameter in await list)
            {
                // 動的解析
                var yearProperty = parameter.GetType().GetProperty(prefix + "Year");
                // The entity must have prefix+Year and prefix+Month as string properties and
                // prefix+Revision as short. A missing property or a different type makes this loop
                // throw.
                var monthProperty = parameter.GetType().GetProperty(prefix + "Month");
                var revisionProperty = parameter.GetType().GetProperty(prefix + "Revision");
                // Entities are converted in the order the server returned them, which sets the
                // order of the list.
                results.Add(new YearsConditionViewModel(
                    (string)yearProperty.GetValue(parameter),
                    (string)monthProperty.GetValue(parameter),
                    (short)revisionProperty.GetValue(parameter)
                    ));
            }
            return results;
        }
    }
}
