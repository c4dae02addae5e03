// Stand-in for Prism's Prism.Mvvm.ViewModelLocationProvider (Prism is not served here): finds the
// view model of a view, from an explicit mapping or by naming convention, and builds it with the
// factory the bootstrapper sets.
using System;
using System.Collections.Generic;

namespace Prism.Mvvm
{
    public static class ViewModelLocationProvider
    {
        private static readonly Dictionary<string, Type> mappings = new Dictionary<string, Type>();

        private static Func<Type, object> defaultViewModelFactory = Activator.CreateInstance;

        public static void SetDefaultViewModelFactory(Func<Type, object> viewModelFactory)
        {
            defaultViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
        }

        /// <summary>Maps a view type to its view model type, ahead of the naming convention.</summary>
        public static void Register<TView, TViewModel>()
        {
            mappings[typeof(TView).ToString()] = typeof(TViewModel);
        }

        /// <summary>
        /// Builds the view model of the view and hands both to setDataContext. Without a mapping,
        /// "N.Views.XView" gives "N.ViewModels.XViewModel" (and "N.Views.X" gives
        /// "N.ViewModels.XViewModel") in the view's assembly; nothing is set when no such type exists.
        /// </summary>
        public static void AutoWireViewModelChanged(object view, Action<object, object> setDataContext)
        {
            var viewType = view.GetType();
            if (!mappings.TryGetValue(viewType.ToString(), out var viewModelType))
            {
                var name = viewType.FullName.Replace(".Views.", ".ViewModels.");
                name += name.EndsWith("View") ? "Model" : "ViewModel";
                viewModelType = viewType.Assembly.GetType(name);
            }
            if (viewModelType == null)
            {
                return;
            }
            setDataContext(view, defaultViewModelFactory(viewModelType));
        }
    }
}
