using Privizo.Types;

namespace Privizo.WebAPI.Entities.Licenses;

/// <summary>ライセンスの有効化の検査結果を表すエンティティ</summary>
/// <param name="LicenseKind">検査を行ったライセンスの種別</param>
/// <param name="IsSuccess">成功したかどうか</param>
/// <param name="Message">失敗した場合はその理由を示すメッセージ</param>
public record ActivateLicenseResultEntity(LicenseKind LicenseKind, bool IsSuccess, string Message);
