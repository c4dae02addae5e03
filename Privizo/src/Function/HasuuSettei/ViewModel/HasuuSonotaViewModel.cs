/*
 * Section view model for the remaining round options held in the construction's RoundSetting.Other
 * entity: four flags, one of which is stored as a RoundDirectionType. The constructor loads them
 * through SetValues, IsChanged compares them with the entity, and ReflectRoundSetting writes them
 * back as one undoable step. The two private static methods convert between that flag and the
 * direction.
 */
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Core.Entities.RoundSetting;
using Privizo.Function.HasuuSettei.Model;
using Privizo.Types;
using System;
using System.Runtime.CompilerServices;

namespace Privizo.Function.HasuuSettei.ViewModel
{
    class HasuuSonotaViewModel : HasuuSetteiChildViewModelBase
    {
        #region // プロパティ

        public ReactiveProperty<Boolean> RpIsZeroIsRoundedUpTo1 { get; } = new ReactiveProperty<Boolean>();

        public ReactiveProperty<Boolean> RpIsRateOrRoundOnly { get; } = new ReactiveProperty<Boolean>();

        public ReactivePropertySlim<Boolean> RpIsEnableMultiSundryExpenseRound { get; } = new ReactivePropertySlim<Boolean>();

        public ReactiveProperty<Boolean> RpIsRoundToZero { get; } = new ReactiveProperty<Boolean>();

        /// <summary>
        /// Looked up again on every access, so each lambda below resolves the entity of whichever
        /// construction is current when it runs; throws if Other is null.
        /// </summary>
        private OtherRoundSettingEntity OtherRoundSetting => App.RpConstructionManager.Value.Construction.RoundSetting.Other ?? throw new Exception("その他端数設定取得不可");

        #endregion

        public HasuuSonotaViewModel(HasuuBunruiNode node) : base(node)
        {
            // Loading here means the properties hold the stored values as soon as the section is
            // created.
            SetValues();
        }

        /// <summary>
        /// 保存されている値からVMの値をセットする。
        /// </summary>
        protected override void SetValues()
        {
            RpIsZeroIsRoundedUpTo1.Value = OtherRoundSetting.IsAddUp1Yen.Value;
            RpIsRateOrRoundOnly.Value = OtherRoundSetting.IsRateOnlyCalculation.Value;
            RpIsEnableMultiSundryExpenseRound.Value = OtherRoundSetting.IsEnableMultiSundryExpenseRound.Value;
            // The direction is shown as a flag: PlusDirection gives true, MinusDirection gives
            // false.
            RpIsRoundToZero.Value = RoundDirectionTypeToBool(OtherRoundSetting.MinusRoundDirection.Value);
        }

        /// <summary>
        /// ラウンド設定をエンティティに反映
        /// </summary>
        public override void ReflectRoundSetting()
        {
            // Before values are captured ahead of AddUndo so undo restores the state at this call.
            var beforeIsAddUp1Yenalue = OtherRoundSetting.IsAddUp1Yen.Clone().Value;
            var beforeIsRateOnlyCalculationValue = OtherRoundSetting.IsRateOnlyCalculation.Clone().Value;
            var beforeIsEnableMultiSundryExpenseRoundValue = OtherRoundSetting.IsEnableMultiSundryExpenseRound.Clone().Value;
            var beforeMinusRoundDirectionValue = OtherRoundSetting.MinusRoundDirection.Clone().Value;

            Core.UndoRedo.UndoRedo.AddUndo(
                () =>
                {
                    // Reads the properties when the action runs, so redo applies the dialog's
                    // current values.
                    OtherRoundSetting.IsAddUp1Yen.Value = RpIsZeroIsRoundedUpTo1.Value;
                    OtherRoundSetting.IsRateOnlyCalculation.Value = RpIsRateOrRoundOnly.Value;
                    OtherRoundSetting.IsEnableMultiSundryExpenseRound.Value = RpIsEnableMultiSundryExpenseRound.Value;
                    // For example, RpIsRoundToZero true stores PlusDirection and false stores
                    // MinusDirection.
                    OtherRoundSetting.MinusRoundDirection.Value = BoolToRoundDirectionType(RpIsRoundToZero.Value);
                },
                () =>
                {
                    OtherRoundSetting.IsAddUp1Yen.Value = beforeIsAddUp1Yenalue;
                    OtherRoundSetting.IsRateOnlyCalculation.Value = beforeIsRateOnlyCalculationValue;
                    OtherRoundSetting.IsEnableMultiSundryExpenseRound.Value = beforeIsEnableMultiSundryExpenseRoundValue;
                    OtherRoundSetting.MinusRoundDirection.Value = beforeMinusRoundDirectionValue;
                });
        }

        /// <summary>
        /// 対象のビューモデルが変更されているか
        /// </summary>
        public override bool IsChanged()
        {
            // The direction is compared in flag form, after converting the entity value with
            // RoundDirectionTypeToBool.
            return
            RpIsZeroIsRoundedUpTo1.Value != OtherRoundSetting.IsAddUp1Yen.Value ||
            RpIsRateOrRoundOnly.Value != OtherRoundSetting.IsRateOnlyCalculation.Value ||
            RpIsEnableMultiSundryExpenseRound.Value != OtherRoundSetting.IsEnableMultiSundryExpenseRound.Value ||
            RpIsRoundToZero.Value != RoundDirectionTypeToBool(OtherRoundSetting.MinusRoundDirection.Value)
            ;
        }
        /// <summary>
        /// 指定したbool値を対応した列挙体の値に変換する。
        /// </summary>
        /// <param name="value">変換するbool値</param>
        /// <returns>戻り値は指定したbool値に対応する列挙体</returns>
        private static RoundDirectionType BoolToRoundDirectionType(bool value)
        {
            return value ? RoundDirectionType.PlusDirection : RoundDirectionType.MinusDirection;
        }
        /// <summary>
        /// 指定した丸め方向を対応したbool値に変換する。
        /// </summary>
        /// <param name="value">変換する丸め方向</param>
        /// <returns>戻り値は指定した丸め方向に対応するbool値</returns>
        private static bool RoundDirectionTypeToBool(RoundDirectionType value)
        {
            switch (value)
            {
                case RoundDirectionType.PlusDirection: return true;
                case RoundDirectionType.MinusDirection: return false;
                // Any other value maps to true, the same as PlusDirection, so IsChanged treats it
                // like PlusDirection.
                default: return true;
            }
        }
    }
}
