/*
 * Common abstract base, and the protected constructor permits construction only through
 * subclasses.
 */
namespace Privizo.SQLite.DBEntities.Bases
{
    public abstract class BaseDBEntity
    {
        protected BaseDBEntity()
        {
        }
    }
}
