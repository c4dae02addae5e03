// Stand-in for Prism.Wpf's Prism.Interactivity.InteractionRequest.InteractionRequestTrigger (Prism is
// not served here): an EventTrigger on the Raised event of the InteractionRequest bound to SourceObject.
using System.Windows.Interactivity;

namespace Prism.Interactivity.InteractionRequest
{
    public class InteractionRequestTrigger : EventTrigger
    {
        public InteractionRequestTrigger()
            : base("Raised")
        {
        }
    }
}
