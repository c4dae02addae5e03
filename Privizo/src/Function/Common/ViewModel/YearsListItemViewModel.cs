/*
 * Holds one year as a string for a list and formats it as a Western-calendar label and as a
 * Japanese-era label.
 */
using System;
using System.Globalization;
using Prism.Mvvm;

namespace Privizo.Function.Common.ViewModel
{
    /// <summary>
    /// 年リストパーツ アイテム ViewModel
    /// </summary>
    public class YearsListItemViewModel : BindableBase
    {
        public YearsListItemViewModel(string year)
        {
            this.Year = year;
        }

        /// <summary>
        /// 年
        /// </summary>
        public string Year { get; }

        /// <summary>
        /// [ 表示用 ] 年
        /// </summary>
        public string DisplayYear => $"{this.Year}年";

        /// <summary>
        /// [ 表示用 ] 年（和暦）
        /// </summary>
        public string DisplayJapaneseCalendarYear
        {
            get
            {
                //和暦表示用のカルチャ
                var culture = new CultureInfo("ja-JP", false);
                // A new ja-JP culture without user overrides is built on every read, and its
                // calendar is set to JapaneseCalendar so "gg" and "yy" give the era name and the
                // era year.
                culture.DateTimeFormat.Calendar = new JapaneseCalendar();

                // Only 1 January is formatted, so "2020" yields 令和02年 while "2019" yields 平成31年. A
                // non-numeric Year throws FormatException.
                return new DateTime(int.Parse(this.Year), 1, 1).ToString("ggyy", culture) + "年";
            }
        }
    }
}
