/*
 * Reads one valuation formula of a free-loan machine in a construction package and converts it
 * into a formula row. The constructor rejects a missing entity, item key, formula or rounding
 * formula, and derives the placeholder from the formula type. ToFormulaEntity numbers the row by
 * the stored formula sequence. It replaces an empty rounding formula, or one that is exactly
 * "{1}", with "{0}".
 */
using System;
using Privizo.Entities;
using Privizo.SQLite.DBEntities;
using Privizo.Types;

namespace Privizo.Function.DaikaHyouSentaku.Model.Calculator.CalculationEntities.ConstructionPackages
{
	/// <summary>
	/// 構成表内情報（無償貸付機械費）から計算に必要な情報を抽出する
	/// </summary>
	public class FreeLoanMachineValuationEntity
	{
		/// <summary>
		/// 構成SEQ
		/// </summary>
		public long ConstitutionSequence { get; private set; }

		/// <summary>
		/// 構成アイテム分類区分
		/// </summary>
		public ConstructionPackageDetailType ConstitutionItemKey { get; private set; }

		/// <summary>
		/// 無償貸付機械計算式種別
		/// </summary>
		public ConstructionPackageFreeLoanMachineFormulaType FormulaType { get; private set; }

		/// <summary>
		/// 無償貸付機械査定計算式連番
		/// </summary>
		public long FormulaSequence { get; private set; }

		/// <summary>
		/// 査定基礎式
		/// </summary>
		public string Formula { get; private set; }

		/// <summary>
		/// 査定基礎丸め式
		/// </summary>
		public string RoundFormula { get; private set; }

		/// <summary>
		/// 穴埋め
		/// </summary>
		public string PlaceHolder { get; private set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="dbEntity">構成表無償貸付機械費</param>
		public FreeLoanMachineValuationEntity(ConstructionPackageFreeLoanMachineValuationDBEntity dbEntity)
		{
			if (dbEntity == null)
			{
				throw new ArgumentNullException();
			}

			this.ConstitutionSequence = dbEntity.ConstitutionSequence;
			// A null item key throws before conversion.
			this.ConstitutionItemKey = (dbEntity.ConstitutionItemKey ?? throw new ArgumentNullException()).ToConstructionPackageDetailType();
			// The stored number is cast straight to the formula type, and the placeholder below is
			// derived from it.
			this.FormulaType = (ConstructionPackageFreeLoanMachineFormulaType)dbEntity.FormulaType;
			// Later becomes the row number of the formula, after a cast to int.
			this.FormulaSequence = dbEntity.FormulaSequence;
			this.Formula = dbEntity.Formula ?? throw new ArgumentNullException();
			this.RoundFormula = dbEntity.RoundFormula ?? throw new ArgumentNullException();
			// Computed once here from the formula type, after FormulaType is set.
			this.PlaceHolder = this.FormulaType.GetPlaceHolderValue();
		}

		/// <summary>
		/// 計算に利用するフォーミュラを変換する
		/// </summary>
		/// <returns>計算に利用するフォーミュラ</returns>
		public FormulaEntity ToFormulaEntity()
		{
			// Unlike the selection entities, the row number comes from FormulaSequence, not from
			// the caller.
			return new FormulaEntity((int)this.FormulaSequence, this.Formula, GetRoundForumlaString(this.RoundFormula));

			/*
			 * 丸め式が未設定（空文字列）の場合、又は「{1}」のみの場合は、
			 * 値をそのまま渡す「{0}」を設定します。
			 */
			string GetRoundForumlaString(string value)
			{
				// 丸め式が未設定、又は「{1}」のみの場合
				if (string.IsNullOrEmpty(value) || value == "{1}")
				{
					// For example, "" and "{1}" both become "{0}". Any other text, including one
					// that merely contains "{1}", is returned unchanged.
					return "{0}";
				}

				return value;
			}
		}
	}
}
