/*
 * Builds on DaikaJyoukenViewModelBase for the condition screen. After the base reacts to new
 * RpContent, it builds a formal title from the condition manager's price table node, derives a
 * separate dummy title from it, and shows the formal one. The SetFormalTitle and SetDummyTitle
 * overrides swap RpCurrentNode between these two objects, and the matching test button tests the
 * stack type of whichever title is current.
 */
using ActiproSoftware.Windows.Controls.Navigation;
using Reactive.Bindings;
using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Core.Interfaces.Stack;
using Privizo.Function.DaikaHyouSentaku.Model.Entities;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Nodes;
using Privizo.Function.DaikaHyouSentaku.Model.Managers;
using Privizo.Function.DaikaHyouSentaku.Model.Types;
using Privizo.Function.DaikaHyouSentaku.View;
using Privizo.Function.DaikaHyouSentaku.ViewModel.Bases;
using Privizo.Function.DaikaHyouSentaku.ViewModel.Details;
using Privizo.Model.Notifiers;
using Privizo.Model.Notifiers.Singletons;
using Privizo.Types;
using System;
using System.ComponentModel;
using System.Windows;

namespace Privizo.Function.DaikaHyouSentaku.ViewModel
{
    public class DaikaJyoukenViewModel : DaikaJyoukenViewModelBase
    {
        private bool disposedValue;
        #region プライベートプロパティ
        private PriceTableDetailViewModel FormalTitle { get; set; }
        private PriceTableDetailViewModel DummyTitle { get; set; }
        #endregion
        #region 初期化
        public DaikaJyoukenViewModel()
        {
            // In the designer nothing is attached, so RpContent changes and the matching test
            // command have no effect there.
            if (!DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                RpContent.PropertyChanged += RpContent_PropertyChanged;
                RcMatchingTestButton.Subscribe(RcMatchingTestButton_PropertyChanged);
            }
        }
        protected override void RpContent_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The base handler runs before the titles are rebuilt, and both titles are recreated
            // on every RpContent change.
            base.RpContent_PropertyChanged(sender, e);
            //子単価表と実際にやり取りするタイトルは違うので作り直しをする
            FormalTitle?.Dispose();
            DummyTitle?.Dispose();
            FormalTitle = new PriceTableDetailViewModel(RpConditionManager.Value.PriceTable.GetNode());
            // DummyTitle is a new object built from FormalTitle rather than from the node, so the
            // two start out describing the same table but can be swapped in independently.
            DummyTitle = new PriceTableDetailViewModel(FormalTitle);
            RpCurrentNode.Value = FormalTitle;
        }
        private void RcMatchingTestButton_PropertyChanged()
        {
            // Because only the current title's stack type reaches MatchingTest, the result depends
            // on whether the formal or the dummy title is showing.
            var stackType = RpCurrentNode.Value.RpStackType.Value;
            //テストにかけるのはタイトルの要素のみ
            MatchingTest(stackType);
        }
        protected override void SetFormalTitle()
        {
            RpCurrentNode.Value = FormalTitle;
        }
        protected override void SetDummyTitle()
        {
            RpCurrentNode.Value = DummyTitle;
        }

        #endregion
        #region 破棄
        protected override void Dispose(bool disposing)
        {
            // The disposedValue flag makes repeat calls skip this cleanup, while base.Dispose
            // still runs on every call.
            if (!disposedValue)
            {
                if (disposing)
                {
                    // The handler is detached before RpContent is cleared, so setting it to null
                    // does not rerun RpContent_PropertyChanged against a null manager.
                    RpContent.PropertyChanged -= RpContent_PropertyChanged;
                    RcMatchingTestButton.Dispose();
                    RpContent.Value = null;
                    // Both titles belong to this class because RpContent_PropertyChanged created
                    // them.
                    FormalTitle?.Dispose();
                    DummyTitle?.Dispose();
                }

                disposedValue = true;
            }

            base.Dispose(disposing);
        }
        #endregion
    }
}
