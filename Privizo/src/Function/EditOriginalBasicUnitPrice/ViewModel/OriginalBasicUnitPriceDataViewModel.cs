/*
 * Represents one editable basic unit price row, loaded either from a list entity or from an
 * original-price entity, with each field exposed as a reactive property for binding. Each public
 * constructor fills the fields and then snapshots itself into InitialValue through the private
 * copy constructor, and that copy has no snapshot of its own. The snapshot drives the edited
 * check, the category-change check and the reset. UpdateCurrentStatus combines the input check and
 * the edited check into Error, Edited or None. ResetPropertyAsInitialValue stamps today's date on
 * rows marked Edited, clears the status and takes a new snapshot.
 */
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Function.EditOriginalBasicUnitPrice.Model;
using Privizo.SQLite.DBEntities;
using System;

namespace Privizo.Function.EditOriginalBasicUnitPrice.ViewModel
{
    public class OriginalBasicUnitPriceDataViewModel : BindableBase
    {
        /// <summary>初期値(コピー時はnull)</summary>
        private OriginalBasicUnitPriceDataViewModel InitialValue           { get; set; }
        /// <summary>削除対象判別</summary>
        public  bool                                IsDeleteTarget          { get; set; } = false;
        /// <summary>新規ロード判別</summary>
        public  bool                                IsNewLoad               { get; private set; } = false;
        /// <summary>基本単価CD</summary>
        public  string                              BasicUnitPriceCode      { get; }
        /// <summary>現場閉じ補正対象外判別</summary>
        public  bool                                IsNotSiteClosingCorrectionTarget { get; set; }
        /// <summary>編集ステータス種類</summary>
        public  ReactiveProperty<OriginalBasicUnitPriceEditStatusType> RpStatusType { get; }
            = new ReactiveProperty<OriginalBasicUnitPriceEditStatusType>();
        /// <summary>表示コード</summary>
        public ReactiveProperty<string> RpBasicUnitPriceDisplayCode { get; }
            = new ReactiveProperty<string>();
            
        /// <summary>名称</summary>
        public ReactiveProperty<string> RpBasicUnitPriceName { get; }
            = new ReactiveProperty<string>();
        /// <summary>名称</summary>
        public ReactiveProperty<string> RpBasicUnitPriceStandardName { get; }
            = new ReactiveProperty<string>();
        /// <summary>集計分類CD</summary>
        public ReactiveProperty<OriginalBasicUnitPriceCategoryViewModel> RpAggregateCategoryCode { get; }
            = new ReactiveProperty<OriginalBasicUnitPriceCategoryViewModel>();
        /// <summary>現在の集計分類CD</summary>
        public  string                                  CurrentAggregateCategoryCode { get; private set; }
        /// <summary>単位</summary>
        public ReactiveProperty<string> RpUnit { get; }
            = new ReactiveProperty<string>();
        /// <summary>単価(建設物価)</summary>
        public ReactiveProperty<string> RpUnitPrice { get; }
            = new ReactiveProperty<string>();
        /// <summary>備考</summary>
        public ReactiveProperty<string> RpRemarks { get; }
            = new ReactiveProperty<string>();
        /// <summary>更新日</summary>
        public ReactiveProperty<string> RpUpdateDate { get; }
            = new ReactiveProperty<string>();
        /// <summary>表示順</summary>
        public long DisplayOrder { get; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="value">基本単価一覧データベースエンティティ</param>
        /// <param name="aggregateCategory">集計分類CD</param>
        /// <param name="isNewItem">新規追加判別</param>
        public OriginalBasicUnitPriceDataViewModel(
            BasicUnitPriceListDBEntity    value,
            OriginalBasicUnitPriceCategoryViewModel aggregateCategory,
            bool isNewItem)
        {
            // A null entity is rejected before any field is read; aggregateCategory must also be
            // non-null, because its CategoryCode is read below.
            if (value == null)
            {
                // 引数例外
                throw new ArgumentException();
            }

            // 初期値セット
            IsNewLoad = isNewItem;
            // A new row keeps IsNewLoad true, so UpdateCurrentStatus reports it as Edited until
            // ResetPropertyAsInitialValue clears the flag.
            RpStatusType.Value = isNewItem ? OriginalBasicUnitPriceEditStatusType.New : OriginalBasicUnitPriceEditStatusType.None;

            // プロパティセット
            BasicUnitPriceCode              = value.BasicUnitPriceCode;
            // A null display code is stored as an empty string, so the edited check sees an empty
            // value rather than null.
            RpBasicUnitPriceDisplayCode.Value = value.BasicUnitPriceDisplayCode ?? string.Empty;
            RpBasicUnitPriceName.Value      = value.BasicUnitPriceName;
            RpBasicUnitPriceStandardName.Value = value.BasicUnitPriceStandardName;
            // CurrentAggregateCategoryCode starts as the loaded code and later changes only
            // through UpdateCurrentAggregateCategory or ResetToInitialValue, even when the bound
            // category selection changes.
            CurrentAggregateCategoryCode    = aggregateCategory.CategoryCode;
            RpAggregateCategoryCode.Value   = aggregateCategory;
            RpUnit.Value                    = value.Unit;
            // The list entity's price is assigned as is; it is checked as a number only by
            // IsCheckError.
            RpUnitPrice.Value                = value.UnitPrice;
            RpRemarks.Value                 = value.Remarks;
            // The stored date text is parsed using the current culture's rules; text that
            // DateTime.Parse cannot read makes the constructor throw a FormatException, and a null
            // date stays null.
            RpUpdateDate.Value              = value.UpdateDate == null ? null : DateTime.Parse(value.UpdateDate).ToString("yyyy年MM月dd日");
            // DisplayOrder cannot change after construction and is the first sort key in the
            // comparer.
            DisplayOrder                    = value.DisplayOrder;
            IsNotSiteClosingCorrectionTarget = value.IsNotSiteClosingCorrectionTarget;

            // 初期プロパティセット
            InitialValue = new OriginalBasicUnitPriceDataViewModel(this);

        }

        /// <summary>
        /// コンストラクタ2
        /// </summary>
        /// <param name="value">基本単価一覧データベースエンティティ</param>
        /// <param name="aggregateCategory">集計分類CD</param>
        /// <param name="isNewItem">新規追加判別</param>
        public OriginalBasicUnitPriceDataViewModel(
            OriginalBasicUnitPriceDBEntity    value,
            OriginalBasicUnitPriceCategoryViewModel aggregateCategory, 
            bool isNewItem)
        {
            // As in the first constructor, both the entity and aggregateCategory must be non-null.
            if (value == null)
            {
                // 引数例外
                throw new ArgumentException();
            }

            // 初期値セット
            IsNewLoad = isNewItem;
            RpStatusType.Value = isNewItem ? OriginalBasicUnitPriceEditStatusType.New : OriginalBasicUnitPriceEditStatusType.None;

            // プロパティセット
            BasicUnitPriceCode              = value.BasicUnitPriceCode;
            RpBasicUnitPriceDisplayCode.Value = value.BasicUnitPriceDisplayCode ?? string.Empty;
            RpBasicUnitPriceName.Value      = value.BasicUnitPriceName;
            RpBasicUnitPriceStandardName.Value = value.BasicUnitPriceStandardName;
            CurrentAggregateCategoryCode    = aggregateCategory.CategoryCode;
            RpAggregateCategoryCode.Value   = aggregateCategory;
            RpUnit.Value                    = value.Unit;
            // This entity's price is converted to text with ToString, and IsCheckError later
            // parses that same text back with decimal.TryParse.
            RpUnitPrice.Value               = value.UnitPrice.ToString();
            RpRemarks.Value                 = value.Remarks;
            // This entity's date is formatted directly, without parsing any text first.
            RpUpdateDate.Value              = value.UpdateDate == null ? null : value.UpdateDate.ToString("yyyy年MM月dd日");
            DisplayOrder                    = value.DisplayOrder;
            IsNotSiteClosingCorrectionTarget = value.IsNotSiteClosingCorrectionTarget;

            // 初期プロパティセット
            InitialValue = new OriginalBasicUnitPriceDataViewModel(this);
        }

        /// <summary>
        /// viewModel情報をコピーして、コンストラクタ（初期プロパティセットに使用）
        /// </summary>
        /// <param name="value">コピー元</param>
        private OriginalBasicUnitPriceDataViewModel(OriginalBasicUnitPriceDataViewModel value)
        {
            if (value == null)
            {
                // 引数例外
                throw new ArgumentException();
            }

            // The snapshot also records IsNewLoad and the status, so a reset restores them along
            // with the field values.
            IsNewLoad = value.IsNewLoad;
            RpStatusType.Value = value.RpStatusType.Value;
            BasicUnitPriceCode = value.BasicUnitPriceCode;
            RpBasicUnitPriceDisplayCode.Value = value.RpBasicUnitPriceDisplayCode.Value;
            RpBasicUnitPriceName.Value = value.RpBasicUnitPriceName.Value;
            RpBasicUnitPriceStandardName.Value = value.RpBasicUnitPriceStandardName.Value;
            CurrentAggregateCategoryCode = value.CurrentAggregateCategoryCode;
            // Only the reference is copied, so the row and its snapshot point to the same category
            // object.
            RpAggregateCategoryCode.Value = value.RpAggregateCategoryCode.Value;
            RpUnit.Value = value.RpUnit.Value;
            RpUnitPrice.Value = value.RpUnitPrice.Value;
            RpRemarks.Value = value.RpRemarks.Value;
            RpUpdateDate.Value = value.RpUpdateDate.Value;
            DisplayOrder                    = value.DisplayOrder;
            IsNotSiteClosingCorrectionTarget = value.IsNotSiteClosingCorrectionTarget;

            // 初期プロパティセット
            InitialValue = null;

        }

        /// <summary>
        /// 現在の集計分類コードと現在値が異なるかのチェック
        /// </summary>
        /// <returns></returns>
        public bool IsChangeAggregateCategory()
        {
            // For an object without a snapshot the left side is null and the result is true;
            // otherwise only the codes are compared, so loaded A01 against current B02 gives true.
            // Choosing a different object that has the same code gives false. The current category
            // must be set, or reading its CategoryCode throws.
            return InitialValue?.RpAggregateCategoryCode.Value.CategoryCode != RpAggregateCategoryCode.Value.CategoryCode;
        }

        /// <summary>
        /// 現在の集計分類の初期値コードを取得
        /// </summary>
        /// <returns></returns>
        public string GetInitialValueOfCategoryCode()
        {
            // InitialValue is null only on snapshot objects, which are kept private, so callers
            // receive the code that was loaded or last saved.
            return InitialValue?.RpAggregateCategoryCode.Value.CategoryCode;
        }

        /// <summary>
        /// プロパティリセット
        /// </summary>
        public void ResetToInitialValue()
        {
            // Must not be called on a snapshot object, whose InitialValue is null.
            // BasicUnitPriceCode and DisplayOrder are read-only, and IsDeleteTarget is not part of
            // the snapshot, so a reset leaves all three unchanged.
            IsNewLoad = InitialValue.IsNewLoad;
            RpStatusType.Value = InitialValue.RpStatusType.Value;
            RpBasicUnitPriceDisplayCode.Value = InitialValue.RpBasicUnitPriceDisplayCode.Value;
            RpBasicUnitPriceName.Value = InitialValue.RpBasicUnitPriceName.Value;
            RpBasicUnitPriceStandardName.Value = InitialValue.RpBasicUnitPriceStandardName.Value;
            CurrentAggregateCategoryCode = InitialValue.CurrentAggregateCategoryCode;
            // Puts back the category reference held in the snapshot, which is the same object that
            // was loaded or last saved.
            RpAggregateCategoryCode.Value = InitialValue.RpAggregateCategoryCode.Value;
            RpUnit.Value = InitialValue.RpUnit.Value;
            RpUnitPrice.Value = InitialValue.RpUnitPrice.Value;
            RpRemarks.Value = InitialValue.RpRemarks.Value;
            RpUpdateDate.Value = InitialValue.RpUpdateDate.Value;
            IsNotSiteClosingCorrectionTarget = InitialValue.IsNotSiteClosingCorrectionTarget;
        }

        /// <summary>
        /// プロパティ初期値再セット
        /// </summary>
        public void ResetPropertyAsInitialValue()
        {
            // Does nothing on snapshot objects, which have no InitialValue.
            if (InitialValue != null)
            {
                // 更新日
                if (RpStatusType.Value == OriginalBasicUnitPriceEditStatusType.Edited)
                {
                    // Only rows whose status is Edited receive today's date. A row still marked
                    // New or Error keeps its old date, so the date is stamped only if
                    // UpdateCurrentStatus ran after the last edit.
                    RpUpdateDate.Value = DateTime.Today.ToString("yyyy年MM月dd日");
                }

                // プロパティ更新
                IsNewLoad = false;
                // After this, the row reports None until it differs from the new snapshot.
                RpStatusType.Value = OriginalBasicUnitPriceEditStatusType.None;
                // The snapshot is taken after the date and status changes, so a later reset
                // returns to this saved state and not to the loaded one.
                InitialValue       = new OriginalBasicUnitPriceDataViewModel(this);
            }
        }

        /// <summary>
        /// 現在の集計分類をセット
        /// </summary>
        public void UpdateCurrentAggregateCategory()
        {
            // Until this runs, CurrentAggregateCategoryCode keeps the previous code even after the
            // selection changes; it throws if no category is selected.
            CurrentAggregateCategoryCode = RpAggregateCategoryCode.Value.CategoryCode;
        }

        /// <summary>
        /// ステータスを更新する
        /// </summary>
        public void UpdateCurrentStatus()
        {

            // Errors take priority: a row that fails the input check is marked Error even if it is
            // new or edited.
            if (IsCheckError())
            {
                // エラー
                RpStatusType.Value = OriginalBasicUnitPriceEditStatusType.Error;
            }
            else
            {
                // A new row stays Edited even when every field matches its loaded value, because
                // IsNewLoad is cleared only by ResetPropertyAsInitialValue.
                if (IsNewLoad || IsCheckEdited())
                {
                    // 編集
                    RpStatusType.Value = OriginalBasicUnitPriceEditStatusType.Edited;
                }
                else
                {
                    // 変更無し
                    RpStatusType.Value = OriginalBasicUnitPriceEditStatusType.None;
                }
            }
        }

        /// <summary>
        /// エラーチェック
        /// </summary>
        /// <returns></returns>
        public bool IsCheckError()
        {
            // Name and unit must not be null or empty, though text made only of whitespace passes
            // this check.
            if (string.IsNullOrEmpty(this.RpBasicUnitPriceName.Value)
               || string.IsNullOrEmpty(this.RpUnit.Value))
            {
                return true;
            }

            // The price must parse as a decimal under the current culture's rules, and a null
            // price fails. The parsed value is thrown away, so zero and negative prices pass. With
            // comma grouping, "1,200" parses while "12a" does not.
            if (!decimal.TryParse(this.RpUnitPrice.Value, out _))
            {
                // 単価数値変換エラー
                return true;
            }
            return false;
        }

        /// <summary>
        /// 編集チェック
        /// </summary>
        /// <remarks>
        /// 単価情報画面側の編集トリガー
        /// （ステータスの編集と未編集トリガー）
        /// </remarks>
        /// <returns></returns>
        public bool IsCheckEdited()
        {
            // Snapshot objects have no InitialValue, so they always report that nothing was
            // edited.
            if (InitialValue != null)
            {
                // Strings are compared by value, but the category is compared by reference, so
                // choosing another object with the same code counts as an edit here, unlike in
                // IsChangeAggregateCategory. The update date and IsNotSiteClosingCorrectionTarget
                // are not compared, so changing only that flag leaves the status None.
                if ((RpBasicUnitPriceDisplayCode.Value          != InitialValue.RpBasicUnitPriceDisplayCode.Value)
                    || (RpBasicUnitPriceName.Value              != InitialValue.RpBasicUnitPriceName.Value)
                    || (RpBasicUnitPriceStandardName.Value      != InitialValue.RpBasicUnitPriceStandardName.Value)
                    || (RpAggregateCategoryCode.Value           != InitialValue.RpAggregateCategoryCode.Value)
                    || (RpUnit.Value                            != InitialValue.RpUnit.Value)
                    || (RpUnitPrice.Value                       != InitialValue.RpUnitPrice.Value)
                    || (RpRemarks.Value                         != InitialValue.RpRemarks.Value))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
