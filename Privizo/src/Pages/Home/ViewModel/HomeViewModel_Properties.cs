/*
 * Shared state for the home view model. It holds the root row taken from
 * DocumentManager.RowHolder, the selected row, a request used to scroll the selection into view,
 * and a CompositeDisposable that collects the observers. The construction is read from
 * CoreContext.
 */
using Prism.Interactivity.InteractionRequest;
using Reactive.Bindings;
using Privizo.Common;
using Privizo.Core;
using Privizo.Core.Entities.Construction;
using Privizo.Core.UndoRedo;
using Privizo.Function.Common.ViewModel;
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.Types;
using System.Reactive.Disposables;
using Reactive.Bindings.Extensions;
using Microsoft.Practices.Unity;
using Privizo.Model.Notifiers.Singletons;
using System.Reactive.Subjects;

namespace Privizo.Pages.Home.ViewModel {
	partial class HomeViewModel {

		public ReadOnlyReactivePropertySlim<RootStackNodeViewModel> RpRootStackNode => DocumentManager.RowHolder.RpHomeRoot;
		/// <summary>
		/// Mode None turns off distinct-until-changed checks, so setting the same row again still
		/// raises PropertyChanged and runs the sync handler.
		/// </summary>
		public ReactivePropertySlim<BaseStackNodeViewModel> RpSelectedStackNode { get; } = new ReactivePropertySlim<BaseStackNodeViewModel>(null, ReactivePropertyMode.None);
		public InteractionRequest<Confirmation> ScrollToSelectedStackNodeRequest { get; private set; } = new InteractionRequest<Confirmation>();
        protected CompositeDisposable Disposable { get; } = new CompositeDisposable();

		/// <summary>
		/// Read on every access, so it follows whichever construction CoreContext currently holds.
		/// </summary>
		private ConstructionEntity Construction => CoreContext.Construction;
	}
}
