/*
 * Keeps the state of a list filter: whether to filter by unit and by date, one checkbox item per
 * unit name, and a date range taken from one of three preset periods or an explicit start and end.
 * Callers test each row with IsCheckShowUnit and IsCheckShowDate, which read the current checkbox
 * values and derive the range through TryGetFilterDateTime. SetCopySetting clones another instance
 * into this one with fresh checkbox items, giving a separate working copy. It also records the
 * copied dates as the backup that SetDefultSetting later restores. The unit checkboxes are enabled
 * only while unit filtering is on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Reactive.Bindings;
using Prism.Mvvm;

using Privizo.Common;

namespace Privizo.Function.Common.ViewModel
{
    /// <summary>
    /// 絞り込みを行う時の条件を持ったViewModel
    /// </summary>
    public class FilterSelectViewModel : BindableBase
    {
        /// <summary>
        /// １か月以内の月数 const
        /// </summary>
        private const int Month1 = 1;
        /// <summary>
        /// ３か月以内の月数 const
        /// </summary>
        private const int Month3 = 3;
        /// <summary>
        /// ６か月以内の月数 const
        /// </summary>
        private const int Month6 = 6;
        /// <summary>
        /// １年以内の年数 const
        /// </summary>
        private const int Year1 = 1;

        /// <summary>
        /// 絞り込みを行う時に単位を絞り込むか ReactiveProperty
        /// </summary>
        public ReactiveProperty<bool> IsFliterUnit { get; }

        /// <summary>
        /// 絞り込みを行う時に日付を絞り込むか ReactiveProperty
        /// </summary>
        public ReactiveProperty<bool> IsFliterDate { get; }

        /// <summary>
        /// 絞り込みを行うかどうか（常にオフかオンが選択される）
        /// </summary>
        public ReactiveProperty<bool> IsFiltering { get; }

        /// <summary>
        /// 単位名の絞り込み用項目リスト ReactiveProperty
        /// </summary>
        public ReactiveProperty<IEnumerable<CheckBoxItem>> UnitItems { get; }

        /// <summary>
        /// ３か月以内 ReactiveProperty
        /// </summary>
        public ReactiveProperty<bool> IsWithin3Month { get; }

        /// <summary>
        /// ６か月以内 ReactiveProperty
        /// </summary>
        public ReactiveProperty<bool> IsWithin6Month { get; }

        /// <summary>
        /// １年以内 ReactiveProperty
        /// </summary>
        public ReactiveProperty<bool> IsWithin1Year { get; }

        /// <summary>
        /// 期間選択 ReactiveProperty
        /// </summary>
        public ReactiveProperty<bool> IsWithinSelect { get; }

        /// <summary>
        /// 検索期間開始日付 固定ReactiveProperty
        /// </summary>
        public ReactiveProperty<DateTime> StartDate { get; }

        /// <summary>
        /// 検索期間終了日付 固定ReactiveProperty
        /// </summary>
        public ReactiveProperty<DateTime> EndDate { get; }

        /// <summary>
        /// 検索期間開始日付 バックアップ用
        /// </summary>
        private DateTime StartDateBackUp { get; set; }

        /// <summary>
        /// 検索期間終了日付 バックアップ用
        /// </summary>
        private DateTime EndDateBackUp { get; set; }

        /// <summary>
        /// フィルタリング一覧の単位のチェックボックス変更コマンド ReactiveCommand
        /// </summary>
        public ReactiveCommand RcUnitCheck { get; }

        /// <summary>
        /// Starts with no filter, no units and the explicit period of the last year up to today;
        /// switching unit filtering enables the unit boxes, and either switch refreshes IsFiltering.
        /// </summary>
        public FilterSelectViewModel()
        {
            this.EndDateBackUp = DateTime.Today;
            this.StartDateBackUp = DateTime.Today.AddYears(-Year1);
            this.IsFliterUnit = new ReactiveProperty<bool>(false);
            this.IsFliterDate = new ReactiveProperty<bool>(false);
            this.IsFiltering = new ReactiveProperty<bool>(false);
            this.UnitItems = new ReactiveProperty<IEnumerable<CheckBoxItem>>(new CheckBoxItem[0]);
            this.IsWithin3Month = new ReactiveProperty<bool>(false);
            this.IsWithin6Month = new ReactiveProperty<bool>(false);
            this.IsWithin1Year = new ReactiveProperty<bool>(false);
            this.IsWithinSelect = new ReactiveProperty<bool>(true);
            this.StartDate = new ReactiveProperty<DateTime>(this.StartDateBackUp);
            this.EndDate = new ReactiveProperty<DateTime>(this.EndDateBackUp);
            this.RcUnitCheck = new ReactiveCommand().WithSubscribe(this.SetEnableUnitCheckBox);

            this.IsFliterUnit.Subscribe(this.UpdateIsFiltering);
            this.IsFliterDate.Subscribe(this.UpdateIsFiltering);
        }

        //==============================================================================
        // 処理概要     絞り込みを行うかどうかの更新処理を行う
        // 引数　dummy  使用しない
        //==============================================================================
        private void UpdateIsFiltering(bool dummy)
        {
            // The value is recomputed from both flags, so the result does not depend on which flag
            // changed.
            this.IsFiltering.Value = this.IsFliterUnit.Value || this.IsFliterDate.Value;
        }

        /// <summary>
        /// デフォルトのフィルタリング設定を行う
        /// </summary>
        public void SetDefultSetting()
        {
            // Resets to no filtering with the explicit-period option selected. The dates return to
            // the backup values, which SetCopySetting records.
            this.IsFliterUnit.Value = false;
            this.IsFliterDate.Value = false;
            this.IsWithin3Month.Value = false;
            this.IsWithin6Month.Value = false;
            this.IsWithin1Year.Value = false;
            this.IsWithinSelect.Value = true;
            this.StartDate.Value = this.StartDateBackUp;
            this.EndDate.Value = this.EndDateBackUp;
            // Every unit is unchecked and disabled, consistent with unit filtering now being off.
            foreach (var item in this.UnitItems.Value)
            {
                item.IsCheck.Value = false;
                item.IsEnable.Value = false;
            }
        }

        /// <summary>
        /// 一時設定の設定をコピーする
        /// </summary>
        /// <param name="viewModel">コピー元のViewModel</param>
        public void SetCopySetting(FilterSelectViewModel viewModel)
        {
            // Only values are copied; the other instance's ReactiveProperty objects are not
            // shared.
            this.IsFliterUnit.Value = viewModel.IsFliterUnit.Value;
            this.IsFliterDate.Value = viewModel.IsFliterDate.Value;
            this.IsWithin3Month.Value = viewModel.IsWithin3Month.Value;
            this.IsWithin6Month.Value = viewModel.IsWithin6Month.Value;
            this.IsWithin1Year.Value = viewModel.IsWithin1Year.Value;
            this.IsWithinSelect.Value = viewModel.IsWithinSelect.Value;
            this.StartDate.Value = viewModel.StartDate.Value;
            this.EndDate.Value = viewModel.EndDate.Value;
            // The copied range becomes the backup, so a later SetDefultSetting on this instance
            // restores exactly these dates.
            this.StartDateBackUp = this.StartDate.Value;
            this.EndDateBackUp = this.EndDate.Value;
            // New CheckBoxItem objects are built from each name and check state, so ticking boxes
            // here leaves the source untouched. The enabled state is not copied; the next call
            // sets it from this instance's IsFliterUnit.
            this.UnitItems.Value = viewModel.UnitItems.Value.Select(x => new CheckBoxItem(x.Name, x.IsCheck.Value)).ToArray();
            this.SetEnableUnitCheckBox();
        }

        /// <summary>
        /// 絞り込みの単位の名称リストを設定する
        /// </summary>
        /// <param name="unitKindArray">単位名の配列</param>
        public void SetUnitNameList(IEnumerable<string> unitKindArray)
        {
            //チェックボックスの内容を変更したかどうか
            bool isChangeCheckBox = this.UnitItems.Value.Count() > 0;

            //チェックされているもののリストを得る
            var checkNameList = this.UnitItems.Value.Where(x => x.IsCheck.Value == true).Select(x => x.Name).ToList();

            //リストを更新する
            this.UnitItems.Value = unitKindArray.Select(x => new CheckBoxItem(x, checkNameList.Contains(x))).ToArray();

            // Check states carry over by name. Example: old items {A checked, B} and new names {A,
            // C} give A checked and C unchecked, and B's state is dropped. The enabled state is
            // refreshed only when the list already had items, so a first fill leaves every new
            // item disabled, as the CheckBoxItem constructor sets it.
            if (isChangeCheckBox == true)
            {
                this.SetEnableUnitCheckBox();
            }
        }
        /// <summary>
        /// 絞り込みの単位のチェックボックスの活性を設定する
        /// </summary>
        public void SetEnableUnitCheckBox()
        {
            // Copies the current IsFliterUnit into every item's IsEnable.
            foreach (var unit in this.UnitItems.Value)
            {
                unit.IsEnable.Value = this.IsFliterUnit.Value;
            }
        }

        /// <summary>
        /// 指定の単位を表示するかどうかを確認する
        /// </summary>
        /// <param name="unit">確認する単位</param>
        /// <returns>true:表示する false:表示しない</returns>
        public bool IsCheckShowUnit(string unit)
        {
            // Matches names exactly and case-sensitively, and returns the check state of the first
            // match.
            foreach (var item in this.UnitItems.Value)
            {
                if (item.Name == unit)
                {
                    return item.IsCheck.Value;
                }
            }

            //どれにもチェックなし
            return false;
        }

        /// <summary>
        /// 指定の更新日を表示するかどうかを確認する
        /// </summary>
        /// <param name="updateDate">更新日</param>
        /// <returns>true:表示する false:表示しない</returns>
        public bool IsCheckShowDate(string updateDate)
        {
            //更新日の解析
            if (!DateTime.TryParse(updateDate, out DateTime dt1))
            {
                // An update date that does not parse hides the row. DateTime.TryParse reads the
                // text with the current culture's formats.
                return false;
            }

            //期間を確認する
            if (!TryGetFilterDateTime(out DateTime startDate, out DateTime endDate))
            {
                // When no period option is selected, no row passes the date test.
                return false;
            }

            //表示する
            return startDate <= dt1 && dt1 <= endDate;
        }
        /// <summary>
        /// 指定の更新日を表示するかどうかを確認する
        /// </summary>
        /// <param name="updateDate">更新日</param>
        /// <returns>true:表示する false:表示しない</returns>
        public bool IsCheckShowDate(DateTime updateDate)
        {
            //期間を確認する
            if (!TryGetFilterDateTime(out DateTime startDate, out DateTime endDate))
            {
                // Same range test as the string overload, and both ends are inclusive. Preset
                // ranges end at the last moment of today, so any time today falls inside the range.
                // Example: three months gives three months ago 00:00 through the end of today.
                return false;
            }

            //表示する
            return startDate <= updateDate && updateDate <= endDate;
        }

        /// <summary>
        /// フィルターで県制している日時を返す
        /// </summary>
        /// <param name="startTime">開始時刻</param>
        /// <param name="endTime">終了時刻</param>
        /// <returns>true:取得できた false:取得できない</returns>
        public bool TryGetFilterDateTime(out DateTime startTime, out DateTime endTime)
        {
            // Options are checked in a fixed order: 3 months, 6 months, 1 year, then the explicit
            // StartDate and EndDate. If several are set, the first in that order wins.
            if (this.IsWithin3Month.Value == true)
            {
                // AddMonths clamps to the last day of a shorter month, so starting from the 31st
                // can give the 30th, or the 28th or 29th.
                startTime = DateTime.Today.AddMonths(0 - Month3);
                endTime = DateTime.Today.AddDays(1).AddTicks(-1);
            }
            else if (this.IsWithin6Month.Value == true)
            {
                startTime = DateTime.Today.AddMonths(0 - Month6);
                endTime = DateTime.Today.AddDays(1).AddTicks(-1);
            }
            else if (this.IsWithin1Year.Value == true)
            {
                startTime = DateTime.Today.AddYears(0 - Year1);
                endTime = DateTime.Today.AddDays(1).AddTicks(-1);
            }
            else if (this.IsWithinSelect.Value == true)
            {
                // The explicit range runs from the start date 00:00 to the end of the end date. A
                // start later than the end makes the inclusive test match nothing.
                startTime = this.StartDate.Value;
                endTime = this.EndDate.Value.AddDays(1).AddTicks(-1);
            }
            else
            {
                //取得できない
                startTime = DateTime.Today;
                // The out parameters still need values, but callers treat false as showing
                // nothing.
                endTime = startTime;
                return false;
            }

            //取得できた
            return true;
        }

        /// <summary>
        /// コンボボックスのアイテム
        /// </summary>
        public class CheckBoxItem : BindableBase
        {
            /// <summary>
            /// 名前
            /// </summary>
            public string Name { get; set; }
            /// <summary>
            /// チェックしているかどうか ReactiveProperty
            /// </summary>
            public ReactiveProperty<bool> IsCheck { get; } = new ReactiveProperty<bool>();
            /// <summary>
            /// 有効かどうか ReactiveProperty
            /// </summary>
            public ReactiveProperty<bool> IsEnable { get; } = new ReactiveProperty<bool>();
            /// <summary>
            /// New items always start disabled; SetEnableUnitCheckBox is what enables them.
            /// </summary>
            public CheckBoxItem(string name, bool isCheck)
            {
                this.Name = name;
                this.IsCheck.Value = isCheck;
                this.IsEnable.Value = false;
            }
        }
    }
}
