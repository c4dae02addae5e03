/*
 * Represents one row of the original price table grid. It copies a database row into reactive
 * properties, keeps a snapshot of those values and derives an edit status by comparing the two.
 * The public constructor fills the properties and then takes the snapshot through the private copy
 * constructor, whose copies carry no snapshot of their own. UpdateCurrentStatus sets the status
 * from IsCheckError and IsCheckEdited. ResetToInitialValue restores the snapshot to undo edits.
 * ResetPropertyAsInitialValue commits edits by stamping today's date on edited rows and retaking
 * the snapshot.
 */
using Reactive.Bindings;
using Privizo.Common;
using Privizo.Function.EditOriginalPriceTable.Model;
using Privizo.SQLite.CodeFirst.DBEntities;
using Privizo.Types;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Privizo.Function.EditOriginalPriceTable.ViewModel
{
    /// <summary>
    /// [オリジナル代価の作成] データ表示用クラス
    /// DataGrid1列目用のViewModelです
    /// </summary>
	[SuppressMessage("Style", "IDE1006:命名スタイル")]
	public class OriginalPriceTableDataViewModel : Prism.Mvvm.BindableBase
    {
        /// <summary>
        /// 編集状態
        /// </summary>
        public ReactiveProperty<OriginalPriceTableEditStatusType> RpStatusType { get; } = new ReactiveProperty<OriginalPriceTableEditStatusType>();

        /// <summary>
        /// 代価CD
        /// </summary>
        public string PriceTableCode { get; }

        /// <summary>
        /// [表示用 代価CD]
        /// </summary>
        public ReactiveProperty<string> RpPriceTableDisplayCode { get; } = new ReactiveProperty<string>();

        /// <summary>
        /// [代価名称]
        /// </summary>
        public ReactiveProperty<string> RpPriceTableName { get; } = new ReactiveProperty<string>();

        /// <summary>
        /// [詳細説明]
        /// </summary>
        public ReactiveProperty<string> RpPriceTableStandardName { get; } = new ReactiveProperty<string>();

        /// <summary>
        /// [内訳表示区分]
        /// </summary>

        public ReactiveProperty<string> RpUnit { get; } = new ReactiveProperty<string>();

        /// <summary>
        /// [数量(歩掛り)/式]
        /// </summary>
        public ReactiveProperty<double> RpQuantitySurvey { get; } = new ReactiveProperty<double>();

        /// <summary>
        /// [代価種別]
        /// </summary>
        public ReactiveProperty<PriceTableTypeViewModel> RpPriceTableType { get; } = new ReactiveProperty<PriceTableTypeViewModel>();

        /// <summary>
        /// [位置(追加・掛け)]
        /// </summary>
        public ReactiveProperty<string> RpRemarks { get; } = new ReactiveProperty<string>();

        /// <summary>
        /// [-]
        /// </summary>
        public ReactiveProperty<string> RpUpdateDate { get; } = new ReactiveProperty<string>();

        /// <summary>
        /// 代価要素種別
        /// </summary>
		public PriceTableElementType ElementType { get; }


        /// <summary>
        /// 初期値
        /// </summary>
        private OriginalPriceTableDataViewModel InitialValue { get; set; }

        /// <summary>
        /// 削除対象か
        /// </summary>
        public bool IsDeleteTarget { get; set; } = false;

        /// <summary>
        /// 表示順
        /// </summary>
        public long DisplayOrder { get; }

        /// <summary>
        /// 表示用代価
        /// </summary>
        /// <param name="entity">オリジナル代価テーブルの行エンティティ</param>
        public OriginalPriceTableDataViewModel(OriginalPriceTableDBEntity entity, PriceTableTypeViewModel priceTableTypeView)
        {

            if (entity == null)
            {
                throw new ArgumentException();
            }

            RpStatusType.Value = OriginalPriceTableEditStatusType.None;
            ElementType = EnumExtension.ToEnum(entity.ElementType, PriceTableElementType.None);
            PriceTableCode = entity.PriceTableCode;
            // A null display code becomes an empty string, so the grid and IsCheckEdited see empty
            // text. The other strings are kept as they come, null included.
            RpPriceTableDisplayCode.Value = entity.PriceTableDisplayCode ?? string.Empty;
            RpPriceTableName.Value = entity.PriceTableName;
            RpPriceTableStandardName.Value = entity.PriceTableStandardName;
            RpUnit.Value = entity.Unit;
            // The stored formula text must parse as a number. double.Parse uses the current
            // culture and throws on null or non-numeric text, so no row can be built from such an
            // entity. For example "2" gives 2.0.
            RpQuantitySurvey.Value = double.Parse(entity.QuantitySurveyFormula);
            RpPriceTableType.Value = priceTableTypeView;
            RpRemarks.Value = entity.Remarks;
            // Only the formatted text is kept, so commits later overwrite it with text in the same
            // pattern.
            RpUpdateDate.Value = (entity.UpdateDate.ToString("yyyy年MM月dd日"));
            DisplayOrder = entity.DisplayOrder;

            // The snapshot is taken last so that it sees every value set above, including
            // RpStatusType set to None.
            InitialValue = new OriginalPriceTableDataViewModel(this);
        }

        /// <summary>
        /// 表示用単価のコピー生成
        /// </summary>
        /// <param name="value">コピー元の代価</param>
        private OriginalPriceTableDataViewModel(OriginalPriceTableDataViewModel value)
        {
            if (value == null)
            {
                throw new ArgumentException();
            }

            RpStatusType.Value = value.RpStatusType.Value;
            ElementType = value.ElementType;
            PriceTableCode = value.PriceTableCode;
            RpPriceTableDisplayCode.Value = value.RpPriceTableDisplayCode.Value;
            RpPriceTableName.Value = value.RpPriceTableName.Value;
            RpPriceTableStandardName.Value = value.RpPriceTableStandardName.Value;
            RpUnit.Value = value.RpUnit.Value;
            RpQuantitySurvey.Value = value.RpQuantitySurvey.Value;
            RpPriceTableType.Value = value.RpPriceTableType.Value;
            RpRemarks.Value = value.RpRemarks.Value;
            RpUpdateDate.Value = value.RpUpdateDate.Value;

            DisplayOrder = value.DisplayOrder;
            // With no snapshot, IsCheckEdited is always false for a copy and
            // ResetPropertyAsInitialValue does nothing on it.
            InitialValue = null;            // コピー生成時は初期値は不要
        }

        /// <summary>
        /// 詳細の表示用代価を初期値に戻す
        /// </summary>
        public void ResetToInitialValue()
        {
            // The status is restored too, so an undone row goes back to None, the status recorded
            // at construction or at the last commit. ElementType, PriceTableCode and DisplayOrder
            // are get-only and never change, so they need no restoring.
            RpStatusType.Value = InitialValue.RpStatusType.Value;
            RpPriceTableDisplayCode.Value = InitialValue.RpPriceTableDisplayCode.Value;
            RpPriceTableName.Value = InitialValue.RpPriceTableName.Value;
            RpPriceTableStandardName.Value = InitialValue.RpPriceTableStandardName.Value;
            RpUnit.Value = InitialValue.RpUnit.Value;
            RpQuantitySurvey.Value = InitialValue.RpQuantitySurvey.Value;
            RpPriceTableType.Value = InitialValue.RpPriceTableType.Value;
            RpRemarks.Value = InitialValue.RpRemarks.Value;
            RpUpdateDate.Value = InitialValue.RpUpdateDate.Value;
        }

        /// <summary>
        /// 変更した値を初期値に反映させる
        /// 編集が行われていた場合は日付を更新する
        /// </summary>
		public void ResetPropertyAsInitialValue()
        {
            // Only rows holding a snapshot commit; snapshot copies skip the whole step.
            if (InitialValue != null)
            {
                // The date is stamped only when the status is Edited, so UpdateCurrentStatus must
                // run before this call for edits to update the date. Rows in Error or None keep
                // their old date.
                if (RpStatusType.Value == OriginalPriceTableEditStatusType.Edited)
                {
                    RpUpdateDate.Value = DateTime.Today.ToString("yyyy年MM月dd日");
                }

                // Status is reset before the new snapshot is taken, so the snapshot records None
                // and a later undo restores None.
                RpStatusType.Value = OriginalPriceTableEditStatusType.None;

                // The new snapshot makes the current values, including any new date, the baseline
                // for IsCheckEdited.
                InitialValue = new OriginalPriceTableDataViewModel(this);
            }
        }

        /// <summary>
        /// RpStatusType の値を現在の状態から更新する
        /// </summary>
        public void UpdateCurrentStatus()
        {
            // Error is tested first, so a row that is both changed and invalid shows Error. For
            // example, a row whose unit was cleared is Error even though it also differs from the
            // snapshot.
            if (IsCheckError())
            {
                RpStatusType.Value = OriginalPriceTableEditStatusType.Error;
            }
            else if (IsCheckEdited())
            {
                RpStatusType.Value = OriginalPriceTableEditStatusType.Edited;
            }
            else
            {
                RpStatusType.Value = OriginalPriceTableEditStatusType.None;
            }
        }

        /// <summary>
        /// 不正値が無いかチェック
        /// </summary>
        /// <returns>不正の場合 true</returns>
        public bool IsCheckError()
        {
            // A quantity of exactly 0 is invalid, but negative values pass. Whitespace-only names
            // or units also pass, since only null or empty is tested.
            return string.IsNullOrEmpty(RpPriceTableName.Value) ||
                    string.IsNullOrEmpty(RpUnit.Value) ||
                    (RpQuantitySurvey.Value == 0);
        }

        /// <summary>
        /// 編集されているかチェック
        /// </summary>
        /// <returns>編集されている場合 true</returns>
        public bool IsCheckEdited()
        {
            // RpUpdateDate and RpStatusType are left out, so the date stamped on commit never
            // marks a row as edited. Quantities are compared as exact doubles, so any difference,
            // however small, counts as an edit.
            return (InitialValue != null) && (
                    (RpPriceTableDisplayCode.Value != InitialValue.RpPriceTableDisplayCode.Value) ||
                    (RpPriceTableName.Value != InitialValue.RpPriceTableName.Value) ||
                    (RpPriceTableStandardName.Value != InitialValue.RpPriceTableStandardName.Value) ||
                    (RpUnit.Value != InitialValue.RpUnit.Value) ||
                    (RpQuantitySurvey.Value != InitialValue.RpQuantitySurvey.Value) ||
                    (RpPriceTableType.Value != InitialValue.RpPriceTableType.Value) ||
                    (RpRemarks.Value != InitialValue.RpRemarks.Value));
        }
    }
}
