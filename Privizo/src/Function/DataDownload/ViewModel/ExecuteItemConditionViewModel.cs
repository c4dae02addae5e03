/*
 * These are the items in each download category's list of choices. Each has a display name, a
 * selection flag (selected by default), an executing flag and a visibility flag. The base class
 * reads IsSelected and IsVisible to decide what runs, and sets IsExecuting while a condition runs.
 * The subclasses add what Execute needs: a year, month and revision, or a unit-price district
 * code.
 */
using Reactive.Bindings;
using Privizo.WebAPI.Entities.UnitPriceKinds;

namespace Privizo.Function.DataDownload.ViewModel
{
    /// <summary>
    /// アップデートの条件。
    /// </summary>
    public class ExecuteConditionViewModel : System.IDisposable
    {
        /// <summary>
        /// アップデートの条件の新しいインスタンスを生成します。
        /// </summary>
        /// <param name="name">名称。</param>
        public ExecuteConditionViewModel(string name)
        {
            // Name is both the label shown to the user and the text passed to progress reporting
            // after a successful run.
            Name = name;
        }

        /// <summary>
        /// 名称。
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// 実行対象可否。
        /// </summary>
        public ReactiveProperty<bool> IsSelected { get; } = new ReactiveProperty<bool>(true, ReactivePropertyMode.None);

        /// <summary>
        /// 実行中可否。
        /// </summary>
        public ReactiveProperty<bool> IsExecuting { get; } = new ReactiveProperty<bool>(false);

        /// <summary>
        /// 表示可能可否。
        /// </summary>
        public ReactiveProperty<bool> IsVisible { get; } = new ReactiveProperty<bool>(true);

        /// <summary>
        /// Disposing releases the three reactive properties. LoadCondition calls this on every
        /// current condition before clearing the list.
        /// </summary>
        public void Dispose()
        {
            IsSelected.Dispose();
            IsExecuting.Dispose();
            IsVisible.Dispose();
        }
    }

    /// <summary>
    /// アップデートの条件（年度）。
    /// </summary>
    public class YearsConditionViewModel : ExecuteConditionViewModel
    {
        /// <summary>
        /// アップデートの条件（年度）の新しいインスタンスを生成します。
        /// </summary>
        public YearsConditionViewModel(string year, string month, short revision)
            : base(string.Format("{0}/{1} R{2}", year, month, revision))
        {
            // The display name is built from the same values, with Year and Month inserted as
            // given. For example, revision 2 gives "Year/Month R2".
            Year = year;
            Month = month;
            Revision = revision;
        }

        /// <summary>
        /// 年。
        /// </summary>
        public string Year { get; }

        /// <summary>
        /// 月。
        /// </summary>
        public string Month { get; }

        /// <summary>
        /// 改訂回数。
        /// </summary>
        public short Revision { get; }
    }

    /// <summary>
    /// アップデートの条件（地域）。
    /// </summary>
    public class UnitPriceDistrictConditionViewModel : ExecuteConditionViewModel
    {
        /// <summary>
        /// アップデートの条件（地域）の新しいインスタンスを生成します。
        /// </summary>
        public UnitPriceDistrictConditionViewModel(UnitPriceDistrictEntity model) : base(model.UnitPriceDistrictName)
        {
            // The district name becomes the display text. The code is kept because
            // UnitPriceKindExecuteItemViewModel.Execute looks up that district's periods by code.
            UnitPriceDistrictCode = model.UnitPriceDistrictCode;
        }

        /// <summary>
        /// 単価地区コード。
        /// </summary>
        public string UnitPriceDistrictCode { get; }
    }
}
