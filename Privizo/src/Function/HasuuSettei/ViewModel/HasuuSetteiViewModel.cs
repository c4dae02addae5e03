/*
 * Top-level view model of the dialog: it holds the tree of setting categories and the selected
 * node, and hands work to actions the view assigns. A change of RpSelectTreeItem is routed to
 * SwitchSetteiView, the remove button to SetNonIndividualRoundSetting, and OK and cancel to Close
 * with true or false. Dispose detaches the selection handler.
 */
using Prism.Mvvm;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Privizo.Core.Entities;
using Privizo.Function.HasuuSettei.Model;
using Privizo.Function.HasuuSettei.View;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;


namespace Privizo.Function.HasuuSettei.ViewModel
{
    public class HasuuSetteiViewModel : BindableBase, IDisposable
    {
        #region // プロパティ

        /// <summary>
        /// 個別設定削除ボタンコマンド
        /// </summary>
        public ReactiveCommand RcRemoveIndividualSettingsButton { get; }

        /// <summary>
        /// OKボタンコマンド
        /// </summary>
        public ReactiveCommand RcOKButton { get; }

        /// <summary>
        /// キャンセルボタンコマンド
        /// </summary>
        public ReactiveCommand RcCancelButton { get; }

        /// <summary>
        /// 選択された設定分類
        /// </summary>
        public ReactiveProperty<HasuuBunruiNode> RpSelectTreeItem { get; }

        /// <summary>
        /// 設定分類のツリーリスト。
        /// </summary>
        public List<HasuuBunruiNode> SetteiBunruiTreeNodeList
        {
            get;
            private set;
        }

        #endregion

        /// <summary>
        /// Builds the tree of sections from the open estimate: one node per yardstick and machine
        /// operation price-table type it has round settings for, and one node for each other
        /// section.
        /// </summary>
        public HasuuSetteiViewModel()
        {
            RcRemoveIndividualSettingsButton = new ReactiveCommand().WithSubscribe(OnRemoveIndividualSettingsButton);
            RcOKButton = new ReactiveCommand().WithSubscribe(OnOKButton);
            RcCancelButton = new ReactiveCommand().WithSubscribe(OnCancelButton);
            RpSelectTreeItem = new ReactiveProperty<HasuuBunruiNode>();
            RpSelectTreeItem.PropertyChanged += SetteiBunruiTreeNode_PropertyChanged;

            var roundSetting = App.RpConstructionManager.Value.Construction.RoundSetting;
            SetteiBunruiTreeNodeList = new List<HasuuBunruiNode>
            {
                new HasuuBunruiNode("内訳", HasuuSetteiViewType.Uchiwake),
                new HasuuBunruiNode("歩掛", HasuuSetteiViewType.Bugakari,
                    roundSetting.Yardsticks.Select(x => new HasuuBunruiNode(HasuuSetteiViewType.Bugakari, x.PriceTableType)).ToList()),
                new HasuuBunruiNode("機械運転", HasuuSetteiViewType.Kikai,
                    roundSetting.MachineOperations.Select(x => new HasuuBunruiNode(HasuuSetteiViewType.Kikai, x.PriceTableType)).ToList()),
                new HasuuBunruiNode("施工パッケージ", HasuuSetteiViewType.Sekopa),
                new HasuuBunruiNode("市場単価", HasuuSetteiViewType.MarketUnitPrice),
                new HasuuBunruiNode("単価補正", HasuuSetteiViewType.UnitPriceCorrection),
                new HasuuBunruiNode("その他", HasuuSetteiViewType.Sonota),
            };
        }

        #region // アクション

        /// <summary>
        /// ウィンドウを閉じるアクション
        /// </summary>
        public Action<Boolean> Close { get; set; }

        /// <summary>
        /// 設定ビューを切り替えるアクション
        /// </summary>
        public Action<HasuuBunruiNode> SwitchSetteiView { get; set; }

        /// <summary>
        /// 個別ラウンド設定を非個別ラウンド設定に戻すアクション
        /// </summary>
        public Action SetNonIndividualRoundSetting { get; set; }

        #endregion

        /// <summary>
        /// Handles PropertyChanged of RpSelectTreeItem and passes the selected node to
        /// SwitchSetteiView so the view can show the section for it; the event arguments are not
        /// inspected, so any property change reported by RpSelectTreeItem triggers a switch.
        /// </summary>
        public void SetteiBunruiTreeNode_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // データ切り替え処理を呼び出す
            SwitchSetteiView(RpSelectTreeItem.Value);
        }
        /// <summary>
        /// ツリーから個別設定を削除したときの処理
        /// </summary>
        private void OnRemoveIndividualSettingsButton()
        {
            // Delegates entirely to the action set by the view; this view model keeps no state of
            // its own for it.
            SetNonIndividualRoundSetting();
        }

        /// <summary>
        /// OKボタンを押したときの処理
        /// </summary>
        public void OnOKButton()
        {
            // ウィンドウを閉じる
            Close(true);
        }

        /// <summary>
        /// キャンセルボタンを押したときの処理
        /// </summary>
        public void OnCancelButton()
        {
            // ウィンドウを閉じる
            Close(false);
        }

        #region IDisposable Support

        bool disposedValue = false; // 重複する呼び出しを検出するには

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Detaching the handler stops later selection changes from calling
                    // SwitchSetteiView after the dialog is disposed.
                    RpSelectTreeItem.PropertyChanged
                        -= SetteiBunruiTreeNode_PropertyChanged;

                }

                // Set even when disposing is false, so a second call does nothing.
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
