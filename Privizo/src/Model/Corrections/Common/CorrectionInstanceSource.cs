/*
 * Gathers a correction's master data and the default state from its intermediation record for one
 * price code into one object, along with the caller's input value, selection order and cell.
 * Everything is read once in the constructor and exposed through get-only properties, so an
 * instance does not change after it is built. IsSelected and DefaultSetting start equal because
 * both are copied from the same intermediation field, and so do IsInvalid and
 * DefaultInvalidSetting.
 */
using System;

using Privizo.SQLite.DBEntities;
using Privizo.Core.Entities.Master.Corrections;
using Privizo.Types;

namespace Privizo.Model.Corrections.Common
{
	/// <summary>
	/// 補正の状態を表すクラス
	/// </summary>
	public class CorrectionInstanceSource
	{
		/// <summary>
		/// 補正種別
		/// </summary>
		public CorrectionType CorrectionType { get; }

		/// <summary>
		/// 選択
		/// </summary>
		public bool IsSelected { get; }

		/// <summary>
		/// 補正コード
		/// </summary>
		public string CorrectionCode { get; }
		/// <summary>
		/// 適用対象
		/// </summary>
		public CorrectionTargetType CorrectionTargetType { get; }

		/// <summary>
		/// 入力値
		/// </summary>
		public decimal InputValue { get; }

		/// <summary>
		/// 該当条件によるフラグ
		/// </summary>
		public bool IsFixedByContext { get; }

		/// <summary>
		/// 親によるフラグ
		/// </summary>
		public bool IsFixedByParent { get; }

		/// <summary>
		/// 該当無し
		/// </summary>
		public bool IsInvalid { get; }

		/// <summary>
		/// 入力選択時の選択順序
		/// </summary>
		public short SelectionSequence { get; }

		/// <summary>
		/// 手入力時の選択順序
		/// </summary>
		public short? InputSelectionSequence { get; }

		/// <summary>
		/// 補正区分
		/// </summary>
		public string Cell { get; }

		/// <summary>
		/// コード
		/// </summary>
		public string Code { get; }

		/// <summary>
		/// 補正名
		/// </summary>
		public string CorrectionName { get; }

		/// <summary>
		/// 補正アイコンファイル名
		/// </summary>
		public string CorrectionIconFileName { get; }

		/// <summary>
		/// 備考
		/// </summary>
		public string Remarks { get; }

		/// <summary>
		/// 優先順位
		/// </summary>
		public long Priority { get; }

		/// <summary>
		/// 表示順
		/// </summary>
		public long DisplayOrder { get; }

		/// <summary>
		/// 規定によるチェック状態
		/// </summary>
		public bool DefaultSetting { get; }

		/// <summary>
		/// 規定による備考
		/// </summary>
		public string DefaultSettingValue { get; }

		/// <summary>
		/// 規定による該当無し状態
		/// </summary>
		public bool DefaultInvalidSetting { get; }

		/// <summary>
		/// 補正内容
		/// </summary>
		public CorrectionOriginType CorrectionOrigin { get; }

		/// <summary>
		/// 代替の補正か
		/// </summary>
		public bool IsAlternativeCorrection { get; }

		/// <summary>
		/// 特性補正か
		/// </summary>
		public bool IsCharacteristicCorrection { get; }

		/// <summary>
		/// コンストラクター
		/// </summary>
		/// <param name="correction">補正</param>
		/// <param name="intermediation">補正せり上げ情報</param>
		/// <param name="inputValue">入力値</param>
		/// <param name="isFixedByContext">該当条件によるフラグ</param>
		/// <param name="isFixedByParent">親による該当無し状態</param>
		/// <param name="selectionSequence">選択順序</param>
		/// <param name="inputSelectionSequence">入力選択順序</param>
		/// <param name="cell">補正項目. 補正区分に応じた補正項目</param>
		public CorrectionInstanceSource(Correction correction, CorrectionIntermediation intermediation, decimal inputValue
									, bool isFixedByContext, bool isFixedByParent, short selectionSequence, short? inputSelectionSequence, string cell)
		{
			// Both sources are required. If either is null, the constructor throws
			// ArgumentNullException with no parameter name before any property is set.
			if (correction == null || intermediation == null)
			{
				throw new ArgumentNullException();
			}

			// The enum values are taken as they are stored, so a number with no matching member
			// is kept without an error. The same holds for CorrectionTargetType and
			// CorrectionOrigin below.
			this.CorrectionType = correction.CorrectionType.Value;
			this.IsSelected = intermediation.DefaultSetting;
			this.CorrectionCode = correction.CorrectionCode.Value;
			this.CorrectionTargetType = correction.CorrectionTarget.Value;
			this.InputValue = inputValue;
			this.IsFixedByContext = isFixedByContext;
			this.IsFixedByParent = isFixedByParent;
			this.IsInvalid = intermediation.DefaultInvalidSetting;
			this.SelectionSequence = selectionSequence;
			this.InputSelectionSequence = inputSelectionSequence;
			this.Cell = cell;
			// Code is null when the intermediation was built from a correction or from a
			// correction code alone, because only the database-entity constructor of
			// CorrectionIntermediation fills it.
			this.Code = intermediation.Code;
			// Every correction field is read through .Value, so each of the correction's value
			// holders must be non-null or this constructor throws.
			this.CorrectionName = correction.CorrectionName.Value;
			this.CorrectionIconFileName = correction.CorrectionIconFileName.Value;
			this.Remarks = correction.Remarks.Value;
			this.Priority = correction.Priority.Value;
			this.DisplayOrder = correction.DisplayOrder.Value;
			this.DefaultSetting = intermediation.DefaultSetting;
			this.DefaultSettingValue = intermediation.DefaultSettingValue;
			this.DefaultInvalidSetting = intermediation.DefaultInvalidSetting;
			this.CorrectionOrigin = correction.CorrectionOrigin.Value;
			this.IsAlternativeCorrection = correction.IsAlternativeCorrection.Value;
			// The characteristic-correction flag comes from the intermediation, not the
			// correction, so the same correction can carry different flags for different price
			// codes.
			this.IsCharacteristicCorrection = intermediation.CharacteristicCorrectionFlg;
		}
	}
}
