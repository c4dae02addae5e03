/*
 * Holds one year, month and revision entry for a list and exposes it as a first-of-month DateTime
 * and as two display strings that FormatConverter builds from the same three values.
 */
using System;
using Prism.Mvvm;
using Privizo.Common;

using Real = Reactive.Bindings;
using Reactive = System.Reactive;

namespace Privizo.Function.Common.ViewModel
{
    /// <summary>
    /// 年月リビジョンリストパーツ アイテム ViewModel
    /// </summary>
    public class YearMonthRevisionListItemViewModel : BindableBase
    {
        /// <summary>
        /// Year and Month stay strings and are parsed only when Years is read, so a non-numeric
        /// year or a month outside 1 to 12 throws there, not here.
        /// </summary>
        public YearMonthRevisionListItemViewModel(string year, string month, short revision)
        {
            this.Year = year;
            this.Month = month;
            this.Revision = revision;
        }

        public string Year { get; }

        public string Month { get; }

        public short Revision { get; }

        /// <summary>
        /// 年月（1日）
        /// </summary>
        public DateTime Years => new DateTime(int.Parse(this.Year), int.Parse(this.Month), 1);

        /// <summary>
        /// [ 表示用 ] リビジョン Xリビジョン
        /// </summary>
        public string DisplayYears => Privizo.Common.Converter.FormatConverter.GetDisplayYear(this.Year, this.Month, this.Revision);

        /// <summary>
        /// [ 表示用 ] リビジョン Xリビジョン（和暦）
        /// </summary>
        public string DisplayJapaneseCalendarYears => Privizo.Common.Converter.FormatConverter.GetDisplayJapaneseCalendarYear(this.Year, this.Month, this.Revision);
    }
}
