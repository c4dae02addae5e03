/*
 * One page of the estimate settings dialog. The page loads its values the first time it is shown
 * (Initialize, once), and on save the dialog asks it whether anything changed, checks it and
 * saves it.
 */
using Prism.Mvvm;

namespace Privizo.Function.StackSetting.ViewModel
{
	public abstract class AbstractSettingViewModel : BindableBase
	{
		public abstract string Title { get; }

		public bool IsInitialized { get; private set; }

		public void Initialize()
		{
			InitializeInternal();
			IsInitialized = true;
		}

		protected abstract void InitializeInternal();

		public abstract bool Validate();

		public abstract bool IsUpdateTarget();

		public abstract void Save();
	}
}
