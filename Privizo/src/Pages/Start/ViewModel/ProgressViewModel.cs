/*
 * Holds progress bar state: the maximum defaults to 100 and the value to 0, and the second
 * constructor sets a different maximum.
 */
using NLog;
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo;

namespace Privizo.Pages.Start.ViewModel
{
	public class ProgressViewModel : BindableBase
	{
		public ReactiveProperty<double> RpMaximum { get; } = new ReactiveProperty<double>(100);
		public ReactiveProperty<double> RpValue { get; } = new ReactiveProperty<double>(0);

		public ProgressViewModel()
		{
		}
		public ProgressViewModel(double maximum)
		{
			RpMaximum.Value = maximum;
		}
	}
}
