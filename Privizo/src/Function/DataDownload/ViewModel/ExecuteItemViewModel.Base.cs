/*
 * The common base for every download category. It holds a name, a selection flag, an executing
 * flag and the UpdaterConfiguration, which is shared with every updater the subclasses create. Api
 * creates web API connections through that configuration's factory.
 */
using Reactive.Bindings;
using Privizo.Updater;
using Privizo.WebClient;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.Function.DataDownload.ViewModel
{
    /// <summary>
    /// アップデート実行単位モデル。
    /// </summary>
    public abstract class ExecuteItemViewModel
    {
        /// <summary>
        /// アップデート実行単位モデルの新しいインスタンスを生成します。
        /// </summary>
        /// <param name="name">名称。</param>
        public ExecuteItemViewModel(string name)
        {
            // Name identifies the category, for example "機械損料".
            Name = name;
        }

        /// <summary>
        /// 名称。
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// 実行対象可否。
        /// </summary>
        public ReactiveProperty<bool> IsSelected { get; } = new ReactiveProperty<bool>(true, ReactivePropertyMode.None);

        /// <summary>
        /// アップデートを非同期的に実行します。
        /// </summary>
        /// <param name="cancelToken">中断通知。</param>
        /// <param name="progress">進捗通知。</param>
        /// <returns>なし。</returns>
        public abstract Task Execute(CancellationToken cancelToken, IProgress<string> progress);

        /// <summary>
        /// アップデート設定。
        /// </summary>
        public UpdaterConfiguration Config { get; set; }

        /// <summary>
        /// API接続オブジェクトを取得します。
        /// </summary>
        /// <typeparam name="T">API接続オブジェクトの型。</typeparam>
        /// <returns>API接続オブジェクト。</returns>
        protected T Api<T>() where T : ConnectionBase, new()
        {
            // Every call asks the factory for a connection. Config must be assigned before any
            // GetCondition or Execute call that uses Api, or this throws NullReferenceException.
            return Config.WebClientFactory.Create<T>();
        }

        /// <summary>
        /// 実行中可否。
        /// </summary>
        public ReactiveProperty<bool> IsExecuting { get; } = new ReactiveProperty<bool>(false);
    }
}
