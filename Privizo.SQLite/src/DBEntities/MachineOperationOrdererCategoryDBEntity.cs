/*
 * Holds one orderer category for machine operation prices: its code, its display name and its
 * position in display order.
 */
namespace Privizo.SQLite.DBEntities
{
    using Privizo.SQLite.DBEntities.Bases;

    /// <summary>
    /// 機械運転発注者区分データベースエンティティです。
    /// </summary>
    public sealed class MachineOperationOrdererCategoryDBEntity : BaseDBEntity
    {
        /// <summary>
        /// 機械運転発注者区分コードを取得または設定します。
        /// </summary>
        /// <returns>機械運転発注者区分コード</returns>
        public string MachineOperationOrdererCategoryCode { get; set; }
        /// <summary>
        /// 機械運転発注者区分名称を取得または設定します。
        /// </summary>
        /// <returns>機械運転発注者区分名称</returns>
        public string MachineOperationOrdererCategoryName { get; set; }
        /// <summary>
        /// 表示順序を取得または設定します。
        /// </summary>
        /// <returns>表示順序</returns>
        public long DisplayOrder { get; set; }

        /// <summary>
        /// 機械運転発注者区分データベースエンティティを初期化します。
        /// </summary>
        public MachineOperationOrdererCategoryDBEntity()
        {
        }

        /// <summary>
        /// 【機械運転発注者区分コード】【機械運転発注者区分名称】【表示順序】から値をセットした機械運転発注者区分データベースエンティティを初期化します。
        /// </summary>
        /// <param name="machineOperationOrdererCategoryCode">機械運転発注者区分コード</param>
        /// <param name="machineOperationOrdererCategoryName">機械運転発注者区分名称</param>
        /// <param name="displayOrder">表示順序</param>
        public MachineOperationOrdererCategoryDBEntity(string machineOperationOrdererCategoryCode, string machineOperationOrdererCategoryName, long displayOrder)
        {
            // The three arguments are copied into the properties unchanged, so an empty or null
            // code is stored as given. A DisplayOrder of 1 places this category before one with 2
            // wherever entries are sorted by that value. A record made with the parameterless
            // constructor starts with null strings and order 0.
            this.MachineOperationOrdererCategoryCode = machineOperationOrdererCategoryCode;
            this.MachineOperationOrdererCategoryName = machineOperationOrdererCategoryName;
            this.DisplayOrder = displayOrder;
        }
    }
}
