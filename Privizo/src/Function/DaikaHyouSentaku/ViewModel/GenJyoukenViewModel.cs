/*
 * Keeps a list of item view models in step with the current condition manager. The list is built
 * from the manager's current conditions, or is empty when there is no manager. The change handler
 * disposes the old items before it replaces them. Dispose releases whatever items the list holds
 * at that time.
 */
using Reactive.Bindings;
using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Mvvm;
using System.ComponentModel;
using Privizo.Function.DaikaHyouSentaku.Model.Managers;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.Conditions;
using Privizo.Function.DaikaHyouSentaku.Model.Managers.Conditions;
using Privizo.Function.DaikaHyouSentaku.ViewModel.CurrentConditions;

namespace Privizo.Function.DaikaHyouSentaku.ViewModel
{
    class GenJyoukenViewModel : BindableBase, IDisposable
    {
        public ReactiveProperty<CurrentConditionManager> RpContent { get; }
        public ReactiveProperty<IEnumerable<CurrentConditionListItemViewModel>> RpItems { get; }

        public GenJyoukenViewModel()
        {
            RpContent = new ReactiveProperty<CurrentConditionManager>();
            RpItems = new ReactiveProperty<IEnumerable<CurrentConditionListItemViewModel>>(Enumerable.Empty<CurrentConditionListItemViewModel>());
            RpContent.PropertyChanged += OnContentPropertyChanged;
        }

        private void DisposeItems()
        {
            foreach (var item in RpItems.Value)
            {
                item.Dispose();
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeItems();
            }
        }

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        private void OnContentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The old items must be released first, because the assignments below drop the only
            // reference to them.
            DisposeItems();

            if (RpContent.Value != null)
            {
                // ToArray builds each item once. A lazy query would make new instances on every
                // enumeration, so DisposeItems would dispose copies instead of the items that were
                // bound.
                RpItems.Value = RpContent.Value.CurrentConditions.Select(x => new CurrentConditionListItemViewModel(x)).ToArray();
            }
            else
            {
                RpItems.Value = Enumerable.Empty<CurrentConditionListItemViewModel>();
            }
        }
    }
}
