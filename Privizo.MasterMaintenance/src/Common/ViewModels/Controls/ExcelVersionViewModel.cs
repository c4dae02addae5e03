/*
 * Builds a template object of type T on a background task and exposes its readiness and a status
 * text for binding. The constructor hooks RpValue_PropertyChanged to RpVersion and then starts the
 * task. When the task stores the new T, the handler copies HasError and DisplayString into
 * RpIsPrepared and RpDisplayString. GetVersion returns the object once it exists and throws until
 * then.
 */
using System;
using System.Threading.Tasks;
using Prism.Mvvm;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Reactive.Bindings.Notifiers;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Models;

namespace Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls
{
    /// <summary>
    /// テンプレートExcelバージョン用のViewModelです。
    /// </summary>
    public class ExcelVersionViewModel<T> : BindableBase
        where T : BaseExcelVersion, new()
    {
        #region プロパティ

        /// <summary>
        /// 状態を取得します。
        /// </summary>
        private ReactiveProperty<T> RpVersion { get; } = new ReactiveProperty<T>();

        #endregion

        #region メンバ

        /// <summary>
        /// Reading is shown from construction until T exists. Error is shown if constructing T
        /// throws.
        /// </summary>
        private const string Reading = "テンプレート読み込み中...";
        private const string Error = "エラー";

        #endregion

        #region リアクティブプロパティ

        /// <summary>
        /// テンプレート読み込みが完了しているかどうか
        /// </summary>
        public ReactiveProperty<bool> RpIsPrepared { get; } = new ReactiveProperty<bool>(false);

        /// <summary>
        /// 表示用文字列
        /// </summary>
        public ReactiveProperty<string> RpDisplayString { get; } = new ReactiveProperty<string>(Reading);

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public ExcelVersionViewModel()
        {
            // The handler is attached before the task starts, so the task's assignment of the new
            // T cannot go unobserved.
            RpVersion.PropertyChanged += RpValue_PropertyChanged;

            // Excelテンプレート初期化処理の非同期実行
            Task.Run(() =>
            {
                try
                {
                    RpVersion.Value = new T();
                }
                catch (Exception)
                {
                    // On failure RpVersion stays null, so RpIsPrepared stays false and GetVersion
                    // keeps throwing.
                    RpDisplayString.Value = Error;
                }
            });
        }

        #endregion

        #region 公開処理

        /// <summary>
        /// Excelテンプレートデータオブジェクトを返します。
        /// </summary>
        public T GetVersion()
        {
            T v = RpVersion.Value;
            // Null means the background construction has not finished yet or threw.
            if (v == null)
            {
                throw new Exception("Excelテンプレートデータオブジェクト作成未完了");
            }

            return v;
        }

        #endregion

        #region プロパティ変更時処理

        private void RpValue_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (RpVersion.Value == null)
            {
                RpIsPrepared.Value = false;
                RpDisplayString.Value = Reading;
            }
            else
            {
                // A template built with HasError set is still stored but reported as not prepared.
                // Its own DisplayString is shown either way.
                RpIsPrepared.Value = !RpVersion.Value.HasError;
                RpDisplayString.Value = RpVersion.Value.DisplayString;
            }
        }
        #endregion
    }
}
