/*
 * An item that the searchers can match against a search word; the searcher looks in its texts.
 */
namespace Privizo.Core.Interfaces.SearchTargets
{
    public interface ISearchTarget
    {
    }
}
