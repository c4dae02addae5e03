/*
 * Base of every element: a value holder that notifies its changes through Prism's BindableBase
 * (SetProperty, RaisePropertyChanged, PropertyChanged). The parameterless constructor serves JSON.
 */
using Prism.Mvvm;

namespace Privizo.Core.Elements
{
    public abstract class BaseElement : BindableBase
    {
    }
}
