/*
 * Wraps one contents string, set once by the constructor and read-only afterward.
 */
namespace Privizo.MasterMaintenance.Excels.Notification.Entities
{
    public sealed class ContentsEntity
    {
        public string Contents { get; private set; }


        public ContentsEntity(string contents)
        {
            Contents = contents;
        }
    }
}
