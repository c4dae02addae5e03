/*
 * Base of the managers: they notify property changes like the view models that watch them.
 */
using Prism.Mvvm;

namespace Privizo.Core.Managers
{
    public abstract class BaseManager : BindableBase
    {
    }
}
