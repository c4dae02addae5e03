/*
 * Holds the three audit columns (enabled flag, updating user code and update time) for table
 * entities that derive from it, filled either by the three-argument constructor or by setting the
 * properties one by one.
 */
using System;

namespace Privizo.MariaDB.DBEntities.Bases
{
  public abstract class CommonColumnDBEntity: BaseDBEntity
  {
    /// <summary>
    /// Leaves Enabled false, UpdateUserCode 0 and UpdateTimestamp at default(DateTime) until the
    /// properties are set, so a caller using this constructor must assign all three itself.
    /// </summary>
    public CommonColumnDBEntity()
    {
      //nop
    }

    public CommonColumnDBEntity(bool enabled, int updateUserCode, DateTime updateTimestamp)
    {
      Enabled = enabled;
      UpdateUserCode = updateUserCode;
      UpdateTimestamp = updateTimestamp;
    }

    /// <summary>
    /// 有効フラグ
    /// </summary>
    public bool Enabled { get; set; }

    /// <summary>
    /// 更新者
    /// </summary>
    public int UpdateUserCode { get; set; }

    /// <summary>
    /// 更新日時
    /// </summary>
    public DateTime UpdateTimestamp { get; set; }
  }
}
