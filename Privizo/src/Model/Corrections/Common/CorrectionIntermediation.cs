/*
 * Carries the defaults that link a correction to a basic unit price: the check state, the written
 * value, the not-applicable state, the price code and the characteristic flag. Three constructors
 * fill it from a database row, from a correction, or from a bare correction code. The last two
 * leave every default false or null, except that the correction constructor can set the
 * not-applicable state.
 */
using System;

using Privizo.SQLite.DBEntities;
using Privizo.Core.Entities.Master.Corrections;

namespace Privizo.Model.Corrections.Common
{
	/// <summary>
	/// 補正のせり上げ情報を表すクラス
	/// </summary>
	public class CorrectionIntermediation
	{
		/// <summary>
		/// 補正コード
		/// </summary>
		public string CorrectionCode { get; }

		/// <summary>
		/// 規定によるチェック状態
		/// </summary>
		public bool DefaultSetting { get; }

		/// <summary>
		/// 規定による記載値
		/// </summary>
		public string DefaultSettingValue { get; }

		/// <summary>
		/// 規定による該当無し状態
		/// </summary>
		public bool DefaultInvalidSetting { get; }

		/// <summary>
		/// 単価コード
		/// </summary>
		public string Code { get; }

		/// <summary>
		/// 特性補正フラグ
		/// </summary>
		public bool CharacteristicCorrectionFlg { get; }

		/// <summary>
		/// コンストラクタ（単価から補正への中間テーブルから生成する場合）
		/// </summary>
		/// <param name="dbEntity">BasicUnitPriceToCorrectionDBEntity</param>
		public CorrectionIntermediation(BasicUnitPriceToCorrectionDBEntity dbEntity)
		{
			if (dbEntity == null) { throw new ArgumentNullException(); }

			this.CorrectionCode = dbEntity.CorrectionCode;
			// Numeric flags become booleans by comparing with 1, so 1 gives true and any other
			// number, such as 0 or 2, gives false.
			this.DefaultSetting = (dbEntity.DefaultSetting == 1);
			this.DefaultSettingValue = dbEntity.DefaultSettingValue;
			this.DefaultInvalidSetting = (dbEntity.DefaultInvalidSetting == 1);
			this.Code = dbEntity.BasicUnitPriceCode;
			this.CharacteristicCorrectionFlg = dbEntity.CharacteristicCorrectionFlg;
		}

		/// <summary>
		/// コンストラクタ（補正から作る場合）
		/// </summary>
		/// <param name="correction">補正</param>
		/// <param name="defaultInvalidSetting">規定による該当無し状態</param>
		public CorrectionIntermediation(Correction correction, bool defaultInvalidSetting = false)
		{
			// Only the correction code is taken from the correction. The caller can still mark it
			// as not applicable through defaultInvalidSetting.
			if (correction == null) { throw new ArgumentNullException(); }

			this.CorrectionCode = correction.CorrectionCode.Value;
			this.DefaultSetting = false;
			this.DefaultSettingValue = null;
			this.DefaultInvalidSetting = defaultInvalidSetting;
			this.Code = null;
			this.CharacteristicCorrectionFlg = false;
		}

		/// <summary>
		/// コンストラクタ（補正コードのみで作る場合）
		/// </summary>
		/// <param name="correctionCode">補正コード</param>
		public CorrectionIntermediation(string correctionCode)
		{
			// An empty code is rejected in the same way as null, with ArgumentNullException.
			if (String.IsNullOrEmpty(correctionCode)) { throw new ArgumentNullException(); }

			this.CorrectionCode = correctionCode;
			this.DefaultSetting = false;
			this.DefaultSettingValue = null;
			this.DefaultInvalidSetting = false;
			this.Code = null;
			this.CharacteristicCorrectionFlg = false;
		}
	}
}
