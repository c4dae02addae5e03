/*
 * Holds one standard category for machine operation prices: its code, its display name and its
 * position in display order.
 */
namespace Privizo.SQLite.DBEntities
{
    using Privizo.SQLite.DBEntities.Bases;

    /// <summary>
    /// 機械運転標準区分データベースエンティティです。
    /// </summary>
    public sealed class MachineOperationStandardCategoryDBEntity : BaseDBEntity
    {
        /// <summary>
        /// 機械運転標準区分コードを取得または設定します。
        /// </summary>
        /// <returns>機械運転標準区分コード</returns>
        public string MachineOperationStandardCategoryCode { get; set; }
        /// <summary>
        /// 機械運転標準区分名称を取得または設定します。
        /// </summary>
        /// <returns>機械運転標準区分名称</returns>
        public string MachineOperationStandardCategoryName { get; set; }
        /// <summary>
        /// 表示順序を取得または設定します。
        /// </summary>
        /// <returns>表示順序</returns>
        public long DisplayOrder { get; set; }

        /// <summary>
        /// 機械運転標準区分データベースエンティティを初期化します。
        /// </summary>
        public MachineOperationStandardCategoryDBEntity()
        {
        }

        /// <summary>
        /// 【機械運転標準区分コード】【機械運転標準区分名称】【表示順序】で値をセットした機械運転標準区分データベースエンティティを初期化します。
        /// </summary>
        /// <param name="machineOperationStandardCategoryCode">機械運転標準区分コード</param>
        /// <param name="machineOperationStandardCategoryName">機械運転標準区分名称</param>
        /// <param name="displayOrder">表示順序</param>
        public MachineOperationStandardCategoryDBEntity(string machineOperationStandardCategoryCode, string machineOperationStandardCategoryName, long displayOrder)
        {
            // The three arguments are copied into the properties unchanged, so an empty or null
            // code is stored as given. A DisplayOrder of 5 places this category after one with 4
            // wherever entries are sorted by that value. A record made with the parameterless
            // constructor starts with null strings and order 0.
            this.MachineOperationStandardCategoryCode = machineOperationStandardCategoryCode;
            this.MachineOperationStandardCategoryName = machineOperationStandardCategoryName;
            this.DisplayOrder = displayOrder;
        }
    }
}
