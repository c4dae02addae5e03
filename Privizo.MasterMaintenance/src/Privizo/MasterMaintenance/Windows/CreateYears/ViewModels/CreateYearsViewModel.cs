/*
 * Builds the year and month choices for a picker and preselects the current year and month. The
 * constructor reads the clock once and passes that same value to both helpers, so the year and the
 * month come from a single instant.
 */
using Reactive.Bindings;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Privizo.MasterMaintenance.Windows.CreateYears.ViewModels
{
    class CreateYearsViewModel
    {
        #region プロパティ

        /// <summary>
        /// 年リスト
        /// </summary>
        public ReactiveProperty<List<string>> Years { get; set; } = new ReactiveProperty<List<string>>();

        /// <summary>
        /// 年選択値
        /// </summary>
        public ReactiveProperty<string> SelectedYear { get; set; } = new ReactiveProperty<string>();

        /// <summary>
        /// 月リスト
        /// </summary>
        public ReactiveProperty<List<string>> Months { get; set; } = new ReactiveProperty<List<string>>();

        /// <summary>
        /// 月選択値
        /// </summary>
        public ReactiveProperty<string> SelectedMonth { get; set; } = new ReactiveProperty<string>();

        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CreateYearsViewModel()
        {
            var currentDate = System.DateTime.Now;

            GetYears(currentDate);
            GetMonths(currentDate);
        }

        /// <summary>
        /// 年リスト取得
        /// </summary>
        private void GetYears(System.DateTime currentDate)
        {
            var years = new List<string>();
            for (int i = 0; i <= 9; i++)
            {
                // AddYears(-(i - 1)) runs from one year ahead (i = 0) down to eight years back (i
                // = 9). That gives ten four-digit years in descending order, with the current year
                // second. Because i = 1 always yields the current year, the Find that follows
                // always matches.
                years.Add(currentDate.AddYears(-(i - 1)).Year.ToString("0000"));
            }

            // リスト設定
            Years.Value = years;

            // 現在年を選択する
            SelectedYear.Value = Years.Value.Find(delegate (string x) { return x.ToString() == currentDate.Year.ToString("0000"); });
        }

        /// <summary>
        /// 月リスト取得
        /// </summary>
        private void GetMonths(System.DateTime currentDate)
        {
            var months = new List<string>();
            for (int i = 0; i <= 11; i++)
            {
                // i = 0..11 becomes "01" to "12", the two-digit form the current month is compared
                // against when it is selected.
                months.Add((i + 1).ToString("00"));
            }

            // リスト設定
            Months.Value = months;

            // 現在月を選択する
            SelectedMonth.Value = Months.Value.Find(delegate (string x) { return x.ToString() == currentDate.Month.ToString("00"); });
        }
    }
}
