/*
 * Holds one file path, fixed at construction, plus an IsSelected flag that RemoveFile reads to
 * choose which entries to drop.
 */
using Prism.Mvvm;

namespace Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls
{
    public class PathListViewModel : BindableBase
    {
        public string Path { get; private set; }
        public bool IsSelected { get; set; }

        public PathListViewModel(string path)
        {
            this.Path = path;
        }
    }
}
