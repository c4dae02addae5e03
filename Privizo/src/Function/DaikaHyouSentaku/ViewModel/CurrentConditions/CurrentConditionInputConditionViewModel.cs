/*
 * Wraps one input condition as a read-only row: the constructor copies the recommend flag, the
 * applied-learning flag and the condition text from a current-condition layer, and none of them
 * change afterwards.
 */
using Prism.Mvvm;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Privizo.Core.Elements;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.Conditions;
using Privizo.Function.DaikaHyouSentaku.Model.Types;
using Privizo.Types;
using System;

namespace Privizo.Function.DaikaHyouSentaku.ViewModel.CurrentConditions
{
    /// <summary>
    /// 施設単価入力条件ビューモデルクラス
    /// </summary>
    public class CurrentConditionInputConditionViewModel : BindableBase
    {
        /// <summary>
        /// 推奨フラグ
        /// </summary>
        public bool Recommend { get; }

        /// <summary>
        /// 去年値が反映されているかどうか
        /// </summary>
        public bool IsAppliedLearning { get; }

        /// <summary>
        /// 条件文字列
        /// </summary>
        public string ConditionString { get; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="condition">工事価格表複合単価X条件タイプ単価明細情報</param>
        public CurrentConditionInputConditionViewModel(PriceTableCurrentConditionLayer condition)
        {
            // A null condition is rejected up front so the copies below never dereference null;
            // the exception carries no parameter name.
            if (condition == default)
            {
                throw new ArgumentNullException();
            }

            // Copied once in the constructor; later changes to the layer are not reflected in
            // these get-only properties.
            this.Recommend = condition.Recommend;
            this.IsAppliedLearning = condition.IsAppliedLearning;
            this.ConditionString = condition.ConditionString;
        }
    }
}
