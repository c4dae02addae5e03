/*
 * Keeps the condition view for a construction package in step with the shared screen content,
 * switching its displayed node between a real heading and a placeholder heading. Each time the
 * content changes, the base handler runs first, then a fresh formal heading is built from the
 * condition manager's price table node, and a placeholder heading is derived from it. The formal
 * heading is always shown first. The matching test always uses the stack type of whichever heading
 * is currently shown.
 */
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Function.DaikaHyouSentaku.Model.Managers;
using Privizo.Function.DaikaHyouSentaku.ViewModel.Bases;
using Privizo.Function.DaikaHyouSentaku.ViewModel.Details;
using System.ComponentModel;
using System.Windows;

namespace Privizo.Function.DaikaHyouSentaku.ViewModel
{
    public class DaikaSekopaJyoukenViewModel : DaikaJyoukenViewModelBase
    {
        private bool disposedValue;

        private PriceTableConstructionPackageViewModel FormalTitle { get; set; }
        private PriceTableConstructionPackageViewModel DummyTitle { get; set; }
        public ReactivePropertySlim<PriceTableConstructionPackageViewModel> RpCurrentNode { get; private set; } = new ReactivePropertySlim<PriceTableConstructionPackageViewModel>();

        public DaikaSekopaJyoukenViewModel()
        {
            // In the designer no content exists, so the handlers are left unwired and the view
            // renders empty.
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
                return;

            RpContent.PropertyChanged += RpContent_PropertyChanged;
            RcMatchingTestButton.Subscribe(RcMatchingTestButton_PropertyChanged);
        }

        protected override void RpContent_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.RpContent_PropertyChanged(sender, e);

            // The placeholder is constructed from the new formal heading, so the formal one must
            // exist first.
            var oldFormalTitle = FormalTitle;
            var oldDummyTitle = DummyTitle;
            FormalTitle = new PriceTableConstructionPackageViewModel(RpConditionManager.Value.PriceTable.GetNode());
            DummyTitle = new PriceTableConstructionPackageViewModel(FormalTitle);
            RpCurrentNode.Value = FormalTitle;
            oldDummyTitle?.Dispose();
            oldFormalTitle?.Dispose();
        }

        private void RcMatchingTestButton_PropertyChanged()
        {
            MatchingTest(RpCurrentNode.Value.RpStackType.Value);
        }

        protected override void SetFormalTitle()
        {
            RpCurrentNode.Value = FormalTitle;
        }

        protected override void SetDummyTitle()
        {
            RpCurrentNode.Value = DummyTitle;
        }

        #region IDisposable Support

        protected override void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls harmless, while base.Dispose still runs every
            // time.
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Unsubscribing before clearing the value stops the null assignment from
                    // re-entering the handler, which would dereference a missing condition
                    // manager.
                    RpContent.PropertyChanged -= RpContent_PropertyChanged;
                    RpContent.Value = null;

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
