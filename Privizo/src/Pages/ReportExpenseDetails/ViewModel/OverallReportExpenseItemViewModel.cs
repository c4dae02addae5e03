/*
 * Holds one report row: a reactive name, a fixed construction cost constitution type, and an
 * observable list of per-area expense items. The view indexes this list by column, so entry i must
 * belong to area i.
 */
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Entities.Expenses;
using Privizo.Pages.ExpenseDetails.ViewModel;
using Privizo.Types;
using System.Collections.ObjectModel;

namespace Privizo.Pages.ReportExpenseDetails.ViewModel
{
    /// <summary>
    ///   すべての費用一覧帳票の種類の行要素のデータバインディングクラス
    /// </summary>
    public class OverallReportExpenseItemViewModel : BindableBase
    {
        /************************** プロパティ ******************************/

        /// <summary>
        ///   行名 プロパティ
        /// </summary>
        public ReactiveProperty<string> RpName { get; } = new ReactiveProperty<string>();

        /// <summary>
        ///   すべての費用一覧帳票の種類の行要素のアイテムリスト プロパティ
        /// </summary>
        public ObservableCollection<ExpenseItemViewModel> ExpenseItems { get; } = new ObservableCollection<ExpenseItemViewModel>();

        /// <summary>
        /// Set only through the constructor and read-only afterwards, so a row keeps the same
        /// constitution type for its whole lifetime.
        /// </summary>
        public ConstructionCostConstitutionType ConstructionCostConstitutionType { get; }

        /// <summary>
        ///   コンストラクタ
        /// </summary>
        public OverallReportExpenseItemViewModel(ConstructionCostConstitutionType constructionCostConstitutionType)
        {
            ConstructionCostConstitutionType = constructionCostConstitutionType;
		}
    }
}
