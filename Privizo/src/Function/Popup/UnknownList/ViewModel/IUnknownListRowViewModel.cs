/*
 * A candidate row of the unknown-item list, which gives the stack it stands for.
 */
using Privizo.Core.Interfaces.Stack;

namespace Privizo.Function.Popup.UnknownList.ViewModel
{
    public interface IUnknownListRowViewModel
    {
        IStack GetStack();
    }
}
