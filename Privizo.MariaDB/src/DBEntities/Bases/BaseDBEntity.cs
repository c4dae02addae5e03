namespace Privizo.MariaDB.DBEntities.Bases
{
  public abstract class BaseDBEntity
  {
    /// <summary>
    /// abstract削除対策
    /// </summary>
    protected BaseDBEntity()
    {
      //nop
    }
  }
}
