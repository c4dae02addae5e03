/*
 * Base for the dialog's section view models, each tied to one HasuuBunruiNode. A subclass
 * implements SetValues to fill its reactive properties from the stored round settings, IsChanged
 * to compare them with the entities, and ReflectRoundSetting to write them back through
 * UndoRedo.AddUndo. The nested ReferencePriceGroup and ReferenceQuantityGroup bundle reactive
 * properties owned by a subclass, so the same load, compare and write logic serves every price or
 * quantity round setting entity. ReflectValues lets a subclass apply an action to every matching
 * item in the current construction's stack nodes.
 */
using Reactive.Bindings;
using Privizo.Common;
using Privizo.Core.Entities;
using Privizo.Core.UndoRedo;
using Privizo.Function.HasuuSettei.Model;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Privizo.Function.HasuuSettei.ViewModel
{
    /// <summary>
    /// 端数ビューの基底クラス
    /// </summary>
    abstract class HasuuSetteiChildViewModelBase : Prism.Mvvm.BindableBase, IDisposable
    {
        #region // プロパティ

        /// <summary>
        /// Tree node this section was created for; set once in the constructor and never replaced.
        /// </summary>
        public HasuuBunruiNode HasuuBunruiNode { get; }

        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public HasuuSetteiChildViewModelBase(HasuuBunruiNode node)
        {
            this.HasuuBunruiNode = node;
        }

        #region // メソッド

        /// <summary>
        /// 反映
        /// </summary>
        protected void ReflectValues<T>(Predicate<T> isReflectTarget, Action<T> reflect)
        {
            //公式設定を取得
            var targets = App.RpConstructionManager.Value.Construction.StackNodes // 公式全件
                .Select(x => x.Stack) // 公式を取得
                .OfType<T>() // 指定の型でフィルター
                .Where(x => isReflectTarget(x)); // 反映対象でフィルター

            // 値を更新
            foreach (var target in targets)
            {
                // ReflectValues walks every StackNodes entry of the construction currently held by
                // App.RpConstructionManager, takes its Stack, keeps only items of type T (OfType
                // also drops nulls) for which isReflectTarget returns true, and calls reflect on
                // each. The query is deferred, so the predicate runs during this loop against the
                // stacks as they are now; with no match nothing happens.
                reflect(target);
            }
        }

        /// <summary>
        /// 対象のビューモデルが変更されているか
        /// </summary>
        public abstract bool IsChanged();

        /// <summary>
        /// ラウンド設定をエンティティに反映
        /// </summary>
        public abstract void ReflectRoundSetting();

        /// <summary>
        /// 保存されている値からVMの値をセットする。
        /// </summary>
        protected abstract void SetValues();

        #endregion

        #region // クラス

        /// <summary>
        /// Groups the eight reactive properties of a price round setting without creating them: the
        /// constructor stores the instances the subclass passes in, so values written by SetValues
        /// appear in the subclass's bound properties, and edits in the view are what IsChanged and
        /// ReflectPriceRoundSetting read.
        /// </summary>
        protected class ReferencePriceGroup
        {
            #region // プロパティ

            /// <summary>
            /// The three Endome properties pair with the entity's IsYenStop, YenStopLength and
            /// YenStopMethod; the two enums are converted in both directions with the To...
            /// extension methods.
            /// </summary>
            public ReactiveProperty<Boolean> RpIsEnableEndome { get; }

            public ReactiveProperty<HasuuEndomeType> RpEndomeRoundPosition { get; }

            public ReactiveProperty<HasuuMarumeType> RpEndomeRoundType { get; }



            /// <summary>
            /// Paired with IsSignificantDigits, SignificantDigitsLength and
            /// SignificantDigitsMethod; the Int32 position is stored without conversion.
            /// </summary>
            public ReactiveProperty<Boolean> RpIsEnableYuukouketa { get; }

            public ReactiveProperty<Int32> RpYuukouketaRoundPosition { get; }

            public ReactiveProperty<HasuuMarumeType> RpYuukouketaRoundType { get; }



            public ReactiveProperty<Int32> RpMarumeRoundPosition { get; }

            public ReactiveProperty<HasuuMarumeType> RpMarumeRoundType { get; }

            #endregion

            public ReferencePriceGroup(
                ReactiveProperty<Boolean> isEnableEndome,
                ReactiveProperty<HasuuEndomeType> endomeRoundPosition,
                ReactiveProperty<HasuuMarumeType> endomeRoundType,
                ReactiveProperty<Boolean> isEnableYuukouketa,
                ReactiveProperty<Int32> yuukouketaRoundPosition,
                ReactiveProperty<HasuuMarumeType> yuukouketaRoundType,
                ReactiveProperty<Int32> marumeRoundPosition,
                ReactiveProperty<HasuuMarumeType> marumeRoundType)
            {
                this.RpIsEnableEndome = isEnableEndome;
                this.RpEndomeRoundPosition = endomeRoundPosition;
                this.RpEndomeRoundType = endomeRoundType;

                this.RpIsEnableYuukouketa = isEnableYuukouketa;
                this.RpYuukouketaRoundPosition = yuukouketaRoundPosition;
                this.RpYuukouketaRoundType = yuukouketaRoundType;

                this.RpMarumeRoundPosition = marumeRoundPosition;
                this.RpMarumeRoundType = marumeRoundType;

            }

            /// <summary>
            /// Loads every property from source, converting the entity's stored types into the view
            /// enums, so the section starts from the saved state.
            /// </summary>
            public void SetValues(PriceRoundSettingEntity source)
            {
                RpIsEnableEndome.Value = source.IsYenStop.Value;
                RpEndomeRoundPosition.Value = source.YenStopLength.Value.ToHasuuEndomeType();
                RpEndomeRoundType.Value = source.YenStopMethod.Value.ToHasuuMarumeType();

                RpIsEnableYuukouketa.Value = source.IsSignificantDigits.Value;
                RpYuukouketaRoundPosition.Value = source.SignificantDigitsLength.Value;
                RpYuukouketaRoundType.Value = source.SignificantDigitsMethod.Value.ToHasuuMarumeType();

                RpMarumeRoundPosition.Value = source.RoundLength.Value;
                RpMarumeRoundType.Value = source.RoundMethod.Value.ToHasuuMarumeType();
            }

            public void ReflectPriceRoundSetting(PriceRoundSettingEntity target)
            {

                // The previous values are read before AddUndo is called, so the undo action
                // restores what the entity held at this moment; reading them inside the lambda
                // would restore the new values instead.
                var beforeIsYenStopValue = target.IsYenStop.Clone().Value;
                var beforeYenStopLengthValue = target.YenStopLength.Clone().Value;
                var beforeYenStopMethodValue = target.YenStopMethod.Clone().Value;

                var beforeIsSignificantDigitsValue = target.IsSignificantDigits.Clone().Value;
                var beforeSignificantDigitsLengthValue = target.SignificantDigitsLength.Clone().Value;
                var beforeSignificantDigitsMethodValue = target.SignificantDigitsMethod.Clone().Value;

                var beforeRoundLengthValue = target.RoundLength.Clone().Value;
                var beforeRoundMethodValue = target.RoundMethod.Clone().Value;


                // The first action reads the reactive properties when it runs, not when it is
                // registered, so it applies whatever the dialog holds at that time; the second
                // puts back the eight captured values in the same argument order as the first.
                Core.UndoRedo.UndoRedo.AddUndo(
                    () =>
                    {
                        target.SetValues(
                           RpIsEnableEndome.Value,
                           RpEndomeRoundPosition.Value.ToYenStopLengthType(),
                           RpEndomeRoundType.Value.ToRoundMethodType(),
                           RpIsEnableYuukouketa.Value,
                           RpYuukouketaRoundPosition.Value,
                           RpYuukouketaRoundType.Value.ToRoundMethodType(),
                           RpMarumeRoundPosition.Value,
                           RpMarumeRoundType.Value.ToRoundMethodType()
                           );
                    },
                    () =>
                    {
                        target.SetValues(
                           beforeIsYenStopValue,
                           beforeYenStopLengthValue,
                           beforeYenStopMethodValue,
                           beforeIsSignificantDigitsValue,
                           beforeSignificantDigitsLengthValue,
                           beforeSignificantDigitsMethodValue,
                           beforeRoundLengthValue,
                           beforeRoundMethodValue
                           );
                    });
            }

            /// <summary>
            /// Evaluated left to right and stops at the first pair that differs; the view enums are
            /// converted to the entity's types first so both sides are compared in stored form. For
            /// example, if only RpMarumeRoundPosition was set to 2 while RoundLength is still 0,
            /// the seventh comparison returns true.
            /// </summary>
            public bool IsChanged(PriceRoundSettingEntity target)
            {
                return
                RpIsEnableEndome.Value != target.IsYenStop.Value ||
                RpEndomeRoundPosition.Value.ToYenStopLengthType() != target.YenStopLength.Value ||
                RpEndomeRoundType.Value.ToRoundMethodType() != target.YenStopMethod.Value ||

                RpIsEnableYuukouketa.Value != target.IsSignificantDigits.Value ||
                RpYuukouketaRoundPosition.Value != target.SignificantDigitsLength.Value ||
                RpYuukouketaRoundType.Value.ToRoundMethodType() != target.SignificantDigitsMethod.Value ||

                RpMarumeRoundPosition.Value != target.RoundLength.Value ||
                RpMarumeRoundType.Value.ToRoundMethodType() != target.RoundMethod.Value
                ;
            }
        }


        /// <summary>
        /// Same pattern as ReferencePriceGroup for a quantity setting, with only a round position
        /// and a round type, the type using HasuuSuuryoMarumeType instead of HasuuMarumeType.
        /// </summary>
        protected class ReferenceQuantityGroup
        {
            #region // プロパティ

            public ReactiveProperty<Int32> RpMarumeRoundPosition { get; }

            public ReactiveProperty<HasuuSuuryoMarumeType> RpMarumeRoundType { get; }



            #endregion

            public ReferenceQuantityGroup(
                ReactiveProperty<Int32> marumeRoundPosition,
                ReactiveProperty<HasuuSuuryoMarumeType> marumeRoundType)
            {
                this.RpMarumeRoundPosition = marumeRoundPosition;
                this.RpMarumeRoundType = marumeRoundType;
            }

            /// <summary>
            /// Loads both properties from source, converting RoundMethod to the quantity view enum.
            /// </summary>
            public void SetValues(QuantityRoundSettingEntity source)
            {
                RpMarumeRoundPosition.Value = source.RoundLength.Value;
                RpMarumeRoundType.Value = source.RoundMethod.Value.ToHasuuSuuryoMarumeType();
            }

            public void ReflectQuantityRoundSetting(QuantityRoundSettingEntity target)
            {
                // Captured before registering so that undo restores the values held at this point.
                var beforeRoundLengthValue = target.RoundLength.Clone().Value;
                var beforeRoundMethodValue = target.RoundMethod.Clone().Value;

                // Redo reapplies the current reactive property values; undo writes the two
                // captured values back through the entity's SetValues.
                UndoRedo.AddUndo(() =>
                {
                    target.SetValues(
                        RpMarumeRoundPosition.Value,
                        RpMarumeRoundType.Value.ToRoundMethodType()
                        );
                }, () =>
                {
                    target.SetValues(
                        beforeRoundLengthValue,
                        beforeRoundMethodValue
                        );
                }
                );
            }

            /// <summary>
            /// True if either the position or the converted round type differs from the entity.
            /// </summary>
            public bool IsChanged(QuantityRoundSettingEntity target)
            {
                return
                RpMarumeRoundPosition.Value != target.RoundLength.Value ||
                RpMarumeRoundType.Value.ToRoundMethodType() != target.RoundMethod.Value;


            }
        }

        

        #endregion


        #region IDisposable Support

        /// <summary>
        /// Set on the first Dispose call so later calls skip the body.
        /// </summary>
        bool disposedValue = false; // 重複する呼び出しを検出するには

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);

        }
        #endregion
    }
}
