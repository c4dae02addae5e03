/*
 * Shows the PDF source of the selected stack node by hosting one detail view in PDFSourceShowGrid.
 * Initialize reads the node's stack type, casts the node to the matching view model and passes its
 * PDFSource to ShowPDFSource. ShowPDFSource clears the grid and adds a new detail view chosen by
 * the runtime type of the source entity. The grid is the only shared state: AllPDFSourceClear
 * disposes any IDisposable children and empties it, and it runs for a null stack, for stack types
 * without a case, before each new view and on Dispose.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Privizo.Core.Interfaces.PDFSource;
using Privizo.Core.Entities.PDFSource;
using Privizo.Pages.Stack.Common.ViewModels;

namespace Privizo.Function.PropertyPanel.Common.View
{
    /// <summary>
    /// PDF解析取り込みの共通ビュー
    /// </summary>
    public partial class PDFImportCommon : UserControl,IDisposable
    {
        /// <summary>
        /// 本クラスのメインで利用するコンストラクタ
        /// </summary>
        public PDFImportCommon()
        {
            //初期化
            this.InitializeComponent();
        }

        /// <summary>
        /// 生成したビューを初期化します
        /// </summary>
        /// <param name="stack"></param>
        public void Initialize(BaseStackNodeViewModel stack)
        {
            // stackがnullの場合は全てクリアした後、終了
            if (stack == null)
            {
                // PDF解析テキストをクリア
                this.AllPDFSourceClear();
                // A null stack leaves the grid empty, and RpStackType is never read in that case.
                return;
            }

            // スタック種別ごとに処理を分岐
            switch (stack.RpStackType.Value)
            {
                // Each case casts with as to the view model class that the stack type implies, so
                // it relies on that pairing: a node of another class would give null, and reading
                // PDFSource would then throw.
                case Types.StackType.Classification:
                    // 種別に応じた型へキャスト
                    var classificationSockNodeVM = stack as ClassificationStackNodeViewModel;

                    // PDF解析テキストがnullの場合は終了
                    if (classificationSockNodeVM.PDFSource == null)
                    {
                        break;
                    }

                    // PDF解析テキスト表示
                    this.ShowPDFSource(classificationSockNodeVM.PDFSource);
                    break;

                // These three types share PriceTableStackNodeViewModel, so one branch serves them
                // all; any type added to this group must use that class.
                case Types.StackType.Yardstick:             // 物量
                case Types.StackType.MachineOperation:      // 機械運転
                case Types.StackType.ConstructionPackage:   // 施工パッケージ
                    // 種別に応じた型へキャスト
                    var priceTableStackNodeVM = stack as PriceTableStackNodeViewModel;

                    // PDF解析テキストがnullの場合は終了
                    if (priceTableStackNodeVM.PDFSource == null)
                    {
                        break;
                    }

                    // PDF解析テキスト表示
                    this.ShowPDFSource(priceTableStackNodeVM.PDFSource);
                    break;

                // The special types take their own branches because each one is cast to a separate
                // view model class.
                case Types.StackType.SpecialYardstick:      // 特別対応 物量
                    // 種別に応じた型へキャスト
                    var specialYardstickStackNodeViewModel = stack as SpecialYardstickStackNodeViewModel;

                    // PDF解析テキストがnullの場合は終了
                    if (specialYardstickStackNodeViewModel.PDFSource == null)
                    {
                        break;
                    }

                    // PDF解析テキスト表示
                    this.ShowPDFSource(specialYardstickStackNodeViewModel.PDFSource);
                    break;

                // Same steps as the special quantity branch, with
                // SpecialMachineOperationStackNodeViewModel as the cast target.
                case Types.StackType.SpecialMachineOperation:      // 特別対応 機械運転
                    // 種別に応じた型へキャスト
                    var specialMachineOperationStackNodeViewModel = stack as SpecialMachineOperationStackNodeViewModel;

                    // PDF解析テキストがnullの場合は終了
                    if (specialMachineOperationStackNodeViewModel.PDFSource == null)
                    {
                        break;
                    }

                    // PDF解析テキスト表示
                    this.ShowPDFSource(specialMachineOperationStackNodeViewModel.PDFSource);
                    break;

                // The special package node is cast to its own class, while its detail rows share
                // the branch with normal detail rows further down.
                case Types.StackType.SpecialConstructionPackage:   // 特別対応 施工パッケージ

                    // 種別に応じた型へキャスト
                    var specialConstructionPackageStackNodeViewModel = stack as SpecialConstructionPackageStackNodeViewModel;

                    // PDF解析テキストがnullの場合は終了
                    if (specialConstructionPackageStackNodeViewModel.PDFSource == null)
                    {
                        break;
                    }

                    // PDF解析テキスト表示
                    this.ShowPDFSource(specialConstructionPackageStackNodeViewModel.PDFSource);
                    break;


                // Ordinary and registered unit prices share BasicUnitPriceStackNodeViewModel; the
                // detail view shown still depends on the PDF source entity type, not on this case.
                case Types.StackType.BasicUnitPrice:             // 単価
                case Types.StackType.RegistrationBasicUnitPrice: // 登録単価
                    // 種別に応じた型へキャスト
                    var basicUnitPriceStackNodeViewModel = stack as BasicUnitPriceStackNodeViewModel;

                    // PDF解析テキストがnullの場合は終了
                    if (basicUnitPriceStackNodeViewModel.PDFSource == null)
                    {
                        break;
                    }

                    // PDF解析テキスト表示
                    this.ShowPDFSource(basicUnitPriceStackNodeViewModel.PDFSource);
                    break;

                // The special unit price uses its own class; the display steps are the same as for
                // ordinary unit prices.
                case Types.StackType.SpecialBasicUnitPrice:      // 特別対応 単価
                    // 種別に応じた型へキャスト
                    var specialBasicUnitPriceStackNodeViewModel = stack as SpecialBasicUnitPriceStackNodeViewModel;

                    // PDF解析テキストがnullの場合は終了
                    if (specialBasicUnitPriceStackNodeViewModel.PDFSource == null)
                    {
                        break;
                    }

                    // PDF解析テキスト表示
                    this.ShowPDFSource(specialBasicUnitPriceStackNodeViewModel.PDFSource);
                    break;


                // These four types are all read through SystemUnitPriceStackNodeViewModel.
                case Types.StackType.SundryExpense: // 雑費
                case Types.StackType.RateDetail:    // 率内訳
                case Types.StackType.Memo:          // メモ
                case Types.StackType.AdjustmentPrice: //価格調整
                    // 種別に応じた型へキャスト
                    var systemUnitPriceStackNodeViewModel = stack as SystemUnitPriceStackNodeViewModel;

                    // PDF解析テキストがnullの場合は終了
                    if (systemUnitPriceStackNodeViewModel.PDFSource == null)
                    {
                        break;
                    }

                    // PDF解析テキスト表示
                    this.ShowPDFSource(systemUnitPriceStackNodeViewModel.PDFSource);
                    break;

                // The Unknown type has its own case, unlike the default branch, and shows its
                // source if it has one.
                case Types.StackType.Unknown:    // 不明
                    var unknownStackNodeViewModel = stack as UnknownStackNodeViewModel;

                    // PDF解析テキストがnullの場合は終了
                    if (unknownStackNodeViewModel.PDFSource == null)
                    {
                        break;
                    }

                    // PDF解析テキスト表示
                    this.ShowPDFSource(unknownStackNodeViewModel.PDFSource);
                    break;

                // Normal and special package detail types are both cast to
                // ConstructionPackageDetailStackNodeViewModel, so one branch covers them.
                case Types.StackType.ConstructionPackageDetails:    // 施工パッケージ内訳
                case Types.StackType.SpecialConstructionPackageDetails:    // 特別対応 施工パッケージ内訳
                    var constructionPackageDetailStackNodeViewModel = stack as ConstructionPackageDetailStackNodeViewModel;

                    // PDF解析テキストがnullの場合は終了
                    if (constructionPackageDetailStackNodeViewModel.PDFSource == null)
                    {
                        break;
                    }

                    // PDF解析テキスト表示
                    this.ShowPDFSource(constructionPackageDetailStackNodeViewModel.PDFSource);
                    break;

                // 初期化対象ではない場合、PDF解析テキストをクリアして処理終了
                default:
                    // PDF解析テキストをクリア
                    this.AllPDFSourceClear();
                    // A stack type with no case here clears the grid rather than throwing, unlike
                    // ShowPDFSource for an unhandled source type.
                    break;
            }
        }
        /// <summary>
        /// コントロールをクリアしていく
        /// </summary>
        private void AllPDFSourceClear()
        {
            // 親コントロールが子コントロールを持っていた場合には消していく
            if (this.PDFSourceShowGrid.Children != null && this.PDFSourceShowGrid.Children.Count > 0)
            {
                // 全ての子コントロールに対して、破棄可能なモノへキャストして破棄していく
                foreach (var item in this.PDFSourceShowGrid.Children.OfType<UIElement>().ToArray())
                { (item as IDisposable)?.Dispose(); }

                // 最後に親コントロールの子コントロールをクリア
                this.PDFSourceShowGrid.Children.Clear();
            }
        }

        /// <summary>
        /// PDFソース 表示
        /// </summary>
        /// <param name="iPDFSource"></param>
        private void ShowPDFSource(IPDFSource iPDFSource)
        {
            // コントロールの親コントロールと子コントロールを、IDisposable可能なモノに
            // キャストして破棄してから、親コントロールから子コントロールを削除
            this.AllPDFSourceClear();

            // 破棄後の表示処理
            UIElement item = null;
            // The tests run in order and the first match wins; the new view gets no explicit
            // DataContext here, so it inherits whatever the grid has.
            if (iPDFSource is ClassificationPDFSourceEntity)
            {
                // A classification source entity maps to the classification and price table title
                // view.
                item = new PDFImportClassificationAndPriceTableTitle();
            }
            else if (iPDFSource is PriceTablePDFSourceEntity)
            {
                // A price table source maps to the set view.
                item = new PDFImportPriceTableSet();
            }
            else if (iPDFSource is RegistrationUnitPricePDFSourceEntity)
            {
                // This test comes before UnitPricePDFSourceEntity, so a source that passes it
                // never reaches the list branch below.
                item = new PDFImportRegistrationUnitPrice();
            }
            else if (iPDFSource is UnitPricePDFSourceEntity)
            {
                // A plain unit price source uses the list view.
                item = new PDFImportPriceTableList();
            }
            else
            {
                // Reached only when none of the four tests match; the grid is already cleared, so
                // the panel stays empty when this exception reaches the caller of Initialize.
                throw new NotSupportedException();
            }

            // 親コントロールの下に表示
            this.PDFSourceShowGrid.Children.Add(item);
        }


        #region IDisposable Support
        /// <summary>
        /// Set by the first Dispose call so later calls skip clearing; with disposing false, only
        /// this flag is set and nothing is cleared.
        /// </summary>
        private bool disposedValue = false; // 重複する呼び出しを検出するには

        /// <summary>
        /// 適切な破棄処理
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // 未破棄処理
            if (!disposedValue)
            {
                // 外部からの呼び出しの場合
                if (disposing)
                {
                    // 破棄処理
                    this.AllPDFSourceClear();
                }

                // 破棄済みフラグ
                disposedValue = true;
            }
        }
        /// <summary>
        /// 本クラスのDisposeパターン
        /// </summary>
        public void Dispose()
        {
            // ディスポーズ処理
            Dispose(true);
        }
        #endregion
    }
}
