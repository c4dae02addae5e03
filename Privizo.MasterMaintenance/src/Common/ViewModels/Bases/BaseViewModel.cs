/*
 * Abstract base for page view models. It gives subclasses property-change notification through
 * BindableBase, the injected region manager for navigation, and a KeepAlive flag that Prism reads
 * to decide whether the page stays in its region.
 */
using Prism.Mvvm;
using Prism.Regions;

namespace Privizo.MasterMaintenance.Pages.Common.ViewModels.Bases
{
    /// <summary>
    /// ページの基底ViewModelです。
    /// </summary>
    public abstract class BaseViewModel : BindableBase, IRegionMemberLifetime
    {
        protected BaseViewModel(IRegionManager regionManager)
        {
            RegionManager = regionManager;
        }

        /// <summary>
        /// リージョンマネージャー
        /// </summary>
        protected IRegionManager RegionManager { get; }

        /// <summary>
        /// ページを保持するかどうか（戻るときにfalse）
        /// </summary>
        public bool KeepAlive { get; set; } = true;
    }
}
