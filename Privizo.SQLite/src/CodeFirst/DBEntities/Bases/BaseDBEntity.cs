/*
 * Base of the rows of the Entity Framework user stores.
 */
namespace Privizo.SQLite.CodeFirst.DBEntities.Bases
{
    public abstract class BaseDBEntity
    {
    }
}
