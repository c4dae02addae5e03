/*
 * Yardstick rounding screen for one price-table type that adds a detail-quantity rule, with only a
 * position and a method, to the five branch price categories. GetRoundSetting picks the settings
 * by the node's DaikaType before the base constructor runs. The constructor then loads every group
 * through SetValues. ReflectRoundSetting hands the groups the branch setting first, then each
 * matching yardstick stack for the items it has not set individually.
 */
using Privizo.Common;
using Privizo.Core.Entities.RoundSetting;
using Privizo.Core.Entities.StackRoundSetting;
using Privizo.Core.Interfaces.RoundSetting;
using Privizo.Function.HasuuSettei.Model;
using Reactive.Bindings;
using Privizo.Core.Interfaces.Stack;
using System.Linq;

namespace Privizo.Function.HasuuSettei.ViewModel
{
    /// <summary>
    /// 端数取得歩掛Viewmodelクラス
    /// </summary>
    class HasuuBugakariViewModel : HasuuBranchViewModelBase
    {
        #region Property

        #region 明細数量

        /// <summary>
        /// 明細数量円まるめ-位置
        /// </summary>
        public ReactiveProperty<int> RpMeisaiSuuryoMarumeRoundPosition { get; } = new ReactiveProperty<int>();
        /// <summary>
        /// 明細数量円まるめ-端数
        /// </summary>
        public ReactiveProperty<HasuuSuuryoMarumeType> RpMeisaiSuuryoMarumeRoundType { get; } = new ReactiveProperty<HasuuSuuryoMarumeType>();

        /// <summary>
        /// 明細数量
        /// </summary>
        private ReferenceQuantityGroup DetailsQuantityReference { get; }
        #endregion

        /// <summary>
        /// 端数設定値情報(歩掛)
        /// </summary>
        private YardstickRoundSettingEntity YardstickRoundSetting =>
            RoundSettings as YardstickRoundSettingEntity ??
            throw new System.InvalidCastException();


        #endregion

        #region Constructor

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="node">ノードオブジェクト</param>
        public HasuuBugakariViewModel(HasuuBunruiNode node) : base(node, GetRoundSetting(node))
        {
            // Assigned in the constructor body, which runs after the base constructor, so
            // SetValues can only be called after this line; calling it earlier would reach a null
            // group.
            DetailsQuantityReference = new ReferenceQuantityGroup(RpMeisaiSuuryoMarumeRoundPosition,
                RpMeisaiSuuryoMarumeRoundType);

            //　以下のメソッドはこのコンストラクタ内で必ず呼ばれる必要があります
            SetValues();
        }

        /// <summary>
        /// 端数設定を取得
        /// </summary>
        /// <remarks>基底クラスのコンストラクタ内で呼び出すため、メソッド化</remarks>
        /// <param name="node">分類ノード</param>
        /// <returns>端数設定</returns>
        private static ICommonBranchRoundSetting GetRoundSetting(HasuuBunruiNode node)
        {
            // 対応する歩掛設定を取る
            ICommonBranchRoundSetting roundSetting =
                App.RpConstructionManager.Value.Construction.RoundSetting.Yardsticks.FirstOrDefault(x =>
                    x.PriceTableType == node.DaikaType);

            // FirstOrDefault gives null when the construction has no yardstick setting for this
            // DaikaType, and the first match wins if there are several; null makes construction
            // fail here. The method is static because it is evaluated in the base constructor
            // call, where instance members cannot be used.
            return roundSetting ?? throw new System.Exception("歩掛端数設定取得不可");
        }

        #endregion

        #region Method

        /// <summary>
        /// 値を設定
        /// </summary>
        protected override void SetValues()
        {
            // Loads the five price groups first, then the quantity group, which the base does not
            // know about.
            base.SetValues();
            // YardstickRoundSetting casts RoundSettings on every access and throws
            // InvalidCastException if it is not a YardstickRoundSettingEntity.
            DetailsQuantityReference.SetValues(YardstickRoundSetting.DetailsQuantityRoundSetting);
        }


        /// <summary>
        /// 保存確認画面から端数設定を画面(もしくは分類構成)に反映する
        /// </summary>
        /// <remarks>Viewが生成された後に実行です</remarks>
        public override void ReflectRoundSetting()
        {
            // 画面から値を設定
            ReflectBranchRoundSetting();
            // Quantity needs its own call because ReflectBranchRoundSetting covers only the price
            // groups; the branch setting is handled before the stacks.
            DetailsQuantityReference.ReflectQuantityRoundSetting(YardstickRoundSetting.DetailsQuantityRoundSetting);

            // 支所単価組から値を設定
            this.ReflectValues<IYardstickStackCore>(
                stack => stack.PriceTableType.Value == HasuuBunruiNode.DaikaType, target =>
                {
                    YardstickStackRoundSettingEntity ssrs = target.RoundSetting;
                    ReflectBranchStackRoundSetting(ssrs);

                    // 個別設定されていない項目はグループ設定値を適用
                    if (ssrs.IsIndividualRoundSettingDetailsQuantity.Value == false)
                    {
                        // Only a stack that did not set its detail quantity individually takes the
                        // group value.
                        DetailsQuantityReference.ReflectQuantityRoundSetting(ssrs.DetailsQuantityRoundSetting);
                    }
                });
        }

        /// <summary>
        /// 保存確認画面から端数設定が変更されているならtrue
        /// </summary>
        public override bool IsChanged() =>
            base.IsChanged() ||
            DetailsQuantityReference.IsChanged(YardstickRoundSetting.DetailsQuantityRoundSetting);
        #endregion
    }
}
