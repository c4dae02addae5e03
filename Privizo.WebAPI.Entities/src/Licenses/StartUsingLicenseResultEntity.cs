using System;
using Privizo.Types;

namespace Privizo.WebAPI.Entities.Licenses;

/// <summary>ライセンスの利用を開始した結果を表すエンティティ</summary>
public class StartUsingLicenseResultEntity
{
    /// <summary>商品キー</summary>
    public string ProductKey { get; set; } = null!;
    /// <summary>利用を開始したライセンスの種別</summary>
    public LicenseKind LicenseKind { get; set; }
    /// <summary>利用を開始したライセンスの状態</summary>
    public LicenseStatus Status { get; set; }
    /// <summary>ライセンスの有効開始日</summary>
    public DateTime ValidStartDate { get; set; }
    /// <summary>ライセンスの有効終了日</summary>
    public DateTime? ValidEndDate { get; set; }
}
