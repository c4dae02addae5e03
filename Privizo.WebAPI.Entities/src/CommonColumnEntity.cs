/*
 * Abstract base that gives derived records three shared audit properties: an enabled flag, the
 * updating user's code and the update timestamp; either constructor may build it and all stay
 * settable afterward.
 */
using MessagePack;
using System;

namespace Privizo.WebAPI.Entities
{
    /// <summary>
    /// 共通性保持エンティティ
    /// </summary>
    public abstract class CommonColumnEntity
    {
        /// <summary>
        /// Leaves language defaults: Enabled false, UpdateUserCode 0, UpdateTimestamp
        /// DateTime.MinValue, so such a record reads as disabled until set.
        /// </summary>
        public CommonColumnEntity()
        {
        }

        /// <summary>
        /// 共通性保持エンティティのコンストラクタ
        /// </summary>
        /// <param name="enabled">有効フラグ、無効の場合はfalseを指定</param>
        /// <param name="updateUserCode">最終更新ユーザ</param>
        /// <param name="updateTimestamp">最終更新日時</param>
        public CommonColumnEntity(
            bool enabled,
            int updateUserCode,
            DateTime updateTimestamp
        )
        {
            // Copies each argument unchecked into its property.
            this.Enabled = enabled;
            this.UpdateUserCode = updateUserCode;
            this.UpdateTimestamp = updateTimestamp;
        }

        #region 共通項目

        /// <summary>
        ///無効（false）または有効（true）フラグ
        /// </summary>
        [IgnoreMember]
        public bool Enabled { get; set; }
        /// <summary>
        /// 更新ユーザＩＤ
        /// </summary>
        [IgnoreMember]
        public int UpdateUserCode { get; set; }
        /// <summary>
        /// 更新日付
        /// </summary>
        [IgnoreMember]
        public DateTime UpdateTimestamp { get; set; }

        #endregion
    }
}
