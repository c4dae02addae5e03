namespace Privizo.Core.Managers
{
    public sealed partial class StackManager : BaseManager
    {
    }
}
