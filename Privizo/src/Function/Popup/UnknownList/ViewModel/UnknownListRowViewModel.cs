/*
 * Turns one candidate stack item, taken from an UnknownListItemAdapter, into the display values of
 * a single list row. The constructor does all the work once. It copies the item's fields into
 * reactive properties and chooses per-column text by testing the item's concrete type or
 * interface. It also subscribes to the price-difference flag so the price brush follows it. After
 * construction, only RpIsInputUnitPrice drives further change: toggling it recolours
 * RpUnitPriceColor. GetStack hands the same item back to callers unchanged.
 */
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Common.Converter;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.StackData;
using Privizo.Function.Common.Model;
using Privizo.Function.Popup.UnknownList.Model;
using Privizo.Model.DocumentRegistration;
using Privizo.Types;
using System;
using System.Reactive.Linq;
using System.Windows.Media;

namespace Privizo.Function.Popup.UnknownList.ViewModel
{
    /// <summary>
    /// 登録候補行 ビューモデル
    /// </summary>
    public class UnknownListRowViewModel : BindableBase, IUnknownListRowViewModel
    {
        /// <summary>
        /// Set only in the constructor, from adapter.Item; a null item throws ArgumentNullException
        /// carrying the adapter's parameter name. The columns are derived from it as follows. The
        /// sub-code is kept only for RegistrationBasicUnitPrice items. Price table type text
        /// appears only for YardstickStackEntity or MachineOperationStackEntity whose
        /// PriceTableType is not NONE. Document and year-month show "-" unless the item is a
        /// PriceTableHeaderEntity or BasicUnitPriceHeaderEntity, where the latter fills the
        /// year-month column from SelectionUnitPrice. The unit price is non-null only for
        /// basic-unit-price kinds. An item implementing none of the three price stack interfaces
        /// makes the update-date switch throw NotSupportedException.
        /// </summary>
        public IStack CandidateStack { get; }

        /// <summary>
        /// コード
        /// </summary>
        public DisplayCodeDataModel DisplayCodeData { get; private set; }

        /// <summary>
        /// 優先種別
        /// </summary>
        public PriceTableStandardPriorityType PriorityType { get; }

        /// <summary>
        /// 種別
        /// </summary>
        public ReactivePropertySlim<KeywordComplementItemKindType> RpKind { get; } =
                   new ReactivePropertySlim<KeywordComplementItemKindType>(KeywordComplementItemKindType.DEFAULT, ReactivePropertyMode.Default);

        /// <summary>
        /// 価格表種別
        /// </summary>
        public ReactivePropertySlim<string> RpPriceTableTypeText { get; } =
                   new ReactivePropertySlim<string>(string.Empty, ReactivePropertyMode.Default);

        /// <summary>
        /// 品名
        /// </summary>
        public ReactivePropertySlim<string> RpName { get; } =
                   new ReactivePropertySlim<string>(default(string), ReactivePropertyMode.Default);

        /// <summary>
        /// 規格
        /// </summary>
        public ReactivePropertySlim<string> RpStandardName { get; } =
                   new ReactivePropertySlim<string>(default(string), ReactivePropertyMode.Default);

        /// <summary>
        /// 単位
        /// </summary>
        public ReactivePropertySlim<string> RpUnit { get; } =
                   new ReactivePropertySlim<string>(default(string), ReactivePropertyMode.Default);

        #region 基礎単価専用ItemView

        /// <summary>
        /// 単価
        /// </summary>
        public ReactivePropertySlim<decimal?> RpUnitPrice { get; } =
                   new ReactivePropertySlim<decimal?>(default, ReactivePropertyMode.Default);

        /// <summary>
        /// 出典
        /// </summary>
        public ReactivePropertySlim<string> RpDocument { get; } =
                   new ReactivePropertySlim<string>(default(string), ReactivePropertyMode.Default);

        /// <summary>
        /// 積算年月
        /// </summary>
        public ReactivePropertySlim<string> RpStatementYearMonth { get; } =
                   new ReactivePropertySlim<string>(default(string), ReactivePropertyMode.Default);

        /// <summary>
        /// 更新日
        /// </summary>
        public ReactivePropertySlim<string> RpUpdateDate { get; } =
                   new ReactivePropertySlim<string>(default(string), ReactivePropertyMode.Default);

        /// <summary>
        /// 備考
        /// </summary>
        public ReactivePropertySlim<string> RpRemarks { get; } =
                   new ReactivePropertySlim<string>(default(string), ReactivePropertyMode.Default);

        /// <summary>
        /// 単価背景色
        /// </summary>
        public ReactivePropertySlim<Brush> RpUnitPriceColor { get; } =
                   new ReactivePropertySlim<Brush>(Brushes.Black, ReactivePropertyMode.Default);

        /// <summary>
        /// 単価入力内容異なり
        /// </summary>
        public ReactivePropertySlim<bool> RpIsInputUnitPrice { get; } =
                   new ReactivePropertySlim<bool>(default, ReactivePropertyMode.Default);

        /// <summary>
        /// 積算使用歴
        /// </summary>
        public ReactivePropertySlim<bool> RpIsRecentStacked { get; } =
                   new ReactivePropertySlim<bool>(default, ReactivePropertyMode.Default);

        /// <summary>
        /// 積算記録なし
        /// </summary>
        public ReactivePropertySlim<bool> RpIsUnusedRegistrationBasicUnitPrice { get; } =
                   new ReactivePropertySlim<bool>(default, ReactivePropertyMode.Default);
        #endregion


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public UnknownListRowViewModel( UnknownListItemAdapter adapter )
        {
            // コンテンツ用の文字列成形
            string GetDateString(DateTime dateTime) => dateTime.ToString("yyyy年MM月dd日");


            // 引数確認
            _ = adapter ?? throw new ArgumentNullException(nameof(adapter));

            // 積算項目
            this.CandidateStack = adapter.Item ?? throw new ArgumentNullException(nameof(adapter));


            // 種別
            this.RpKind.Value = this.CandidateStack.GetKeywordComplementItemKind();

            // 価格表種別
            this.RpPriceTableTypeText.Value = this.CandidateStack is YardstickStackEntity yardstick && yardstick.PriceTableType.Value != PriceTableType.NONE
                  ? yardstick.PriceTableType.Value.GetDisplayName()
                  : this.CandidateStack is MachineOperationStackEntity machineOperation && machineOperation.PriceTableType.Value != PriceTableType.NONE
                  ? machineOperation.PriceTableType.Value.GetDisplayName()
                  : string.Empty;

            // コード
            this.DisplayCodeData = new DisplayCodeDataModel()
            {
                  DisplayCode = this.CandidateStack.DisplayCode.Value,
                  DisplaySubCode = this.CandidateStack.StackType.Value == StackType.RegistrationBasicUnitPrice ? this.CandidateStack.DisplaySubCode.Value : string.Empty,
            };

            // 品名
            this.RpName.Value = this.CandidateStack.Name.Value;
            // 規格
            this.RpStandardName.Value = this.CandidateStack.StandardName.Value;
            // 単位
            this.RpUnit.Value = this.CandidateStack.Unit.Value;



            // 登録基礎単価
            //      IStackの時点ではstring型なっているので、基礎単価に型変換
            //      再計算後にはdecimal型に変わる
            this.RpUnitPrice.Value = this.RpKind.Value.IsBasicUnitPrice()
                                        ? this.CandidateStack.UnitPrice.ToDecimal()
                                        : default(decimal?);

            // 基礎単価ビューで使用するSCaLD用コンテンツ
            {
                // 出典
                this.RpDocument.Value = this.CandidateStack switch
                {
                      PriceTableHeaderEntity x => x.Document,
                      BasicUnitPriceHeaderEntity x => x.Document,
                      _ => "-",
                };


                // 積算年月
                this.RpStatementYearMonth.Value = this.CandidateStack switch
                {
                      PriceTableHeaderEntity x => FormatConverter.GetDisplayJapaneseCalendarYear(x.StatementYearMonth),
                      BasicUnitPriceHeaderEntity x => x.SelectionUnitPrice,
                      _ => "-",
                };


                // 更新日
                this.RpUpdateDate.Value = this.CandidateStack switch
                {
                      IBasicUnitPriceStack x => GetDateString(x.UpdateDate.Value),
                      ISystemUnitPriceStack x => GetDateString(x.UpdateDate.Value),
                      IPriceTableStack x => GetDateString(x.UpdateDate.Value),
                      _ => throw new NotSupportedException(),
                };

                // 備考
                this.RpRemarks.Value = this.CandidateStack.Remarks.Value;
            }

            // 基礎単価ビューのITEM背景色（フラグを前画面から受け取る）
            this.RpIsRecentStacked.Value = adapter.LatestStackedDateTime != DateTime.MinValue;

            // 基礎単価入力内容異なり
            this.RpIsInputUnitPrice.PropertyChanged += RpIsInputUnitPrice_PropertyChanged;
            // The handler attached just above runs only on later changes, so the starting colour
            // must be set here explicitly. With RpIsInputUnitPrice still at its default false, the
            // brush stays Black. Subscribing first and then setting means every value the flag
            // takes from now on, including one set right after construction, reaches
            // RpUnitPriceColor.
            this.SetUnitPriceColor();
        }

        /// <summary>
        /// 登録候補項目を取得。
        /// </summary>
        /// <returns></returns>
        public IStack GetStack() => this.CandidateStack;


        /// <summary>
        /// 基礎単価の色枠変更
        /// </summary>
        private void RpIsInputUnitPrice_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Ignores sender and event arguments and simply recomputes from the current flag
            // value. Any PropertyChanged raised by RpIsInputUnitPrice therefore leaves the brush
            // consistent with the flag, whatever property name the event carries.
            this.SetUnitPriceColor();
        }

        /// <summary>
        /// 単価（基礎単価）の枠変更
        /// </summary>
        private void SetUnitPriceColor()
        {
            // Only two brushes are ever assigned: a true flag gives Red and false gives Black,
            // which matches the property's initial value. For example, setting
            // RpIsInputUnitPrice.Value to true raises PropertyChanged, the handler calls here, and
            // the row's price brush becomes Red. Setting it back to false restores Black.
            this.RpUnitPriceColor.Value = this.RpIsInputUnitPrice.Value ? Brushes.Red : Brushes.Black;
        }
    }
}
