/*
 * Base of the property panel's view models: bindable and disposable. It holds nothing to release;
 * the derived classes hide Dispose with their own.
 */
using System;
using Prism.Mvvm;

namespace Privizo.Function.PropertyPanel.Common.ViewModel
{
    public class PropertyPanelViewModelBase : BindableBase, IDisposable
    {
        public void Dispose()
        {
        }
    }
}
