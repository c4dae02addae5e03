/*
 * Drives the screen that assigns an expense category to each target area of one expense.
 * Initialize builds the area list and the distinct year, month and revision list; LoadSettings
 * then places an area's stored category by picking the year, a tree node and a kind from SQLite
 * lookups. At the condition stage, root conditions and nested list boxes are built from condition
 * rows, and answers are restored from the stored entity, PDF matching or learned history. Every
 * change runs through UpdateViewStatuses to refresh totals, disabling and errors. Confirm builds a
 * new entity, saves learning and writes it to the area, recording undo in edit mode.
 */
using Prism.Interactivity.InteractionRequest;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Privizo.Common;
using Privizo.Core.Entities.Expenses;
using Privizo.Core.Entities.UnitPriceKind;
using Privizo.Core.UndoRedo;
using Privizo.Function.Common.ViewModel;
using Privizo.Function.NewCreatePDFExcel.Model;
using Privizo.Model.Notifiers;
using Privizo.Panels.ExpenseKindSettingPanel.Controls.ConditionListBox.ViewModels;
using Privizo.Panels.ExpenseKindSettingPanel.Entities;
using Privizo.Panels.ExpenseKindSettingPanel.Managers;
using Privizo.Panels.ExpenseKindSettingPanel.Model.Learnings;
using Privizo.Panels.ExpenseKindSettingPanel.Types;
using Privizo.SQLite.DBLibraries;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Privizo.Common.Utility;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using static Privizo.Panels.ExpenseKindSettingPanel.Types.ExpenseKindConditionInputType;
using static Privizo.Types.AddUndoStackReasonType;

namespace Privizo.Panels.ExpenseKindSettingPanel.ViewModel
{
    /// <summary>
    /// 経費区分の設定画面のロジック
    /// </summary>
    class ExpenseKindSettingCoreViewModel : IDisposable
    {
        #region フィールド
        /// <summary>
        /// 経費
        /// </summary>
        private ExpenseEntity expense;
        /// <summary>
        /// 画面区分
        /// </summary>
        private ExpenseKindSettingViewPanelType panelType;
        /// <summary>
        /// 帳票タブがアクティブな時のメッセージ
        /// </summary>
        private const string CanNotRegisterToReportTab = "帳票タブがアクティブの場合は設定できません";
        #endregion

        #region イベント
        /// <summary>
        /// 戻る
        /// </summary>
        public event EventHandler Returned;
        #endregion

        #region プロパティ
        /// <summary>
        /// 帳票タブが表示されているかのフラグ
        /// </summary>
        public ReactivePropertySlim<bool> RpIsReportTabVisible
            => ReportDocumentManager.RpIsReportTabVisible;
        /// <summary>
        /// 条件にエラーがあるかのフラグ
        /// </summary>
        public ReactivePropertySlim<bool> RpHasError { get; } = new ReactivePropertySlim<bool>(true);
        /// <summary>
        /// エラーメッセージ
        /// </summary>
        public ReactivePropertySlim<string> RpErrorMessages { get; } = new ReactivePropertySlim<string>();
        /// <summary>
        /// スタック不可メッセージ
        /// </summary>
        public ReadOnlyReactivePropertySlim<string> RpCanNotStackMessage { get; }
            = Observable.Return(string.Empty)
            .ToReadOnlyReactivePropertySlim();
        /// <summary>
        /// 閲覧の表示要求
        /// </summary>
        public InteractionRequest<Confirmation> ViewActivateRequest { get; } = new InteractionRequest<Confirmation>();
        /// <summary>
        /// 経費対象範囲の設定要求
        /// </summary>
        public InteractionRequest<Confirmation> OpenExpenseTargetAreaRequest { get; } = new InteractionRequest<Confirmation>();
        /// <summary>
        /// 経費対象範囲を閲覧する命令
        /// </summary>
        public ReactiveCommand RcOpenExpenseTargetArea { get; } = new ReactiveCommand();
        /// <summary>
        /// 経費区分選択命令
        /// </summary>
        public ReactiveCommand RcSelectExpenseKind { get; } = new ReactiveCommand();
        /// <summary>
        /// 条件選択戻る命令
        /// </summary>
        public ReactiveCommand RcMoveToResetSelectCondition { get; } = new ReactiveCommand();
        /// <summary>
        /// 条件選択進む命令
        /// </summary>
        public ReactiveCommand RcMoveToSelectCondition { get; }
        /// <summary>
        /// 条件クリア命令
        /// </summary>
        public ReactiveCommand RcClearCondition { get; } = new ReactiveCommand();
        /// <summary>
        /// 条件選択戻る命令後の、条件選択の閲覧命令
        /// </summary>
        public ReactiveCommand RcMoveToConfirm { get; } = new ReactiveCommand();
        /// <summary>
        /// キャンセル命令
        /// </summary>
        public ReactiveCommand RcCancel { get; }
        /// <summary>
        /// 選択されている経費区分の年度
        /// </summary>
        public ReactiveProperty<YearMonthRevisionListItemViewModel> RpSelectedExpenseKindYears { get; }
            = new ReactiveProperty<YearMonthRevisionListItemViewModel>(mode: ReactivePropertyMode.DistinctUntilChanged);
        /// <summary>
        /// 経費区分年度リスト
        /// </summary>
        public IList<YearMonthRevisionListItemViewModel> ExpenseKindYears { get; private set; }
        /// <summary>
        /// 経費区分分類リスト
        /// </summary>
        public ObservableCollection<ExpenseKindHierarchyCategoryNodeViewModel> ExpenseKindHierarchyCategories { get; }
        = new ObservableCollection<ExpenseKindHierarchyCategoryNodeViewModel>();
        /// <summary>
        /// 選択された経費区分分類
        /// </summary>
        public ReactiveProperty<ExpenseKindHierarchyCategoryNodeViewModel> RpSelectedExpenseKindHierarchyCategory { get; }
            = new ReactiveProperty<ExpenseKindHierarchyCategoryNodeViewModel>();
        /// <summary>
        /// 経費区分リスト
        /// </summary>
        public ObservableCollection<ExpenseKindGridRowViewModel> ExpenseKinds { get; }
            = new ObservableCollection<ExpenseKindGridRowViewModel>();
        /// <summary>
        /// 選択された経費区分
        /// </summary>
        public ReactiveProperty<ExpenseKindGridRowViewModel> RpSelectedExpenseKind { get; }
            = new ReactiveProperty<ExpenseKindGridRowViewModel>();
        /// <summary>
        /// 経費区分単価区分
        /// </summary>
        private IEnumerable<ExpenseKindUnitPriceKindEntity> UnitPriceExpenseKinds { get; set; }
        /// <summary>
        /// 経費区分単価区分の選択中分類区分コード
        /// </summary>
        public string UnitPriceExpenseKindCategoryCode => UnitPriceExpenseKinds
            .First(x => x.ExpenseKindYear.Value == RpSelectedExpenseKindYears.Value.Year
                && x.ExpenseKindMonth.Value == RpSelectedExpenseKindYears.Value.Month
                && x.ExpenseKindRevision.Value == RpSelectedExpenseKindYears.Value.Revision)
            .ExpenseKindCategoryCode.Value;
        /// <summary>
        /// 経費区分条件
        /// </summary>
        public IEnumerable<ExpenseKindConditionExtensionEntity> Conditions { get; private set; }
        /// <summary>
        /// 経費区分条件ルート区分リスト
        /// </summary>
        public ObservableCollection<RootConditionListItemViewModel> RootConditions { get; }
            = new ObservableCollection<RootConditionListItemViewModel>();
        /// <summary>
        /// 選択されたルート条件
        /// </summary>
        public ReactiveProperty<RootConditionListItemViewModel> RpSelectedRootCondition { get; }
            = new ReactiveProperty<RootConditionListItemViewModel>(mode: ReactivePropertyMode.DistinctUntilChanged);
        /// <summary>
        /// 経費区分の条件区分リスト
        /// </summary>
        public ObservableCollection<ConditionListBoxViewModel> HierarchyConditions { get; }
        = new ObservableCollection<ConditionListBoxViewModel>();
        /// <summary>
        /// 対象現場締後処理区分名リスト
        /// </summary>
        public ObservableCollection<RootConditionListItemViewModel> CurrentRootConditions { get; }
        = new ObservableCollection<RootConditionListItemViewModel>();
        /// <summary>
        /// 経費区分学習機能
        /// </summary>
        public LearningManager LearningManager { get; private set; }
        /// <summary>
        /// 条件制御機能
        /// </summary>
        public ExpenseKindConditionGrossCalculationManager ConditionGrossCalculationManager { get; private set; }
        /// <summary>
        /// 入力機能
        /// </summary>
        public InputManager InputManager { get; private set; }
        /// <summary>
        /// 経費区分学習機能が有効か
        /// </summary>
        public bool IsEnabledLearning { get; private set; } = true;
        /// <summary>
        /// 経費区分学習機能
        /// </summary>
        public ReactiveProperty<ExpenseKindLearningType> RpLearning { get; }
            = new ReactiveProperty<ExpenseKindLearningType>(ExpenseKindLearningType.Default);
        /// <summary>
        /// 経費区分適用ルート条件学習機能
        /// </summary>
        public ReactiveProperty<ExpenseKindRecommendLearningType> RpRecommendLearning { get; }
            = new ReactiveProperty<ExpenseKindRecommendLearningType>(ExpenseKindRecommendLearningType.Default);
        /// <summary>
        /// 表示区分
        /// </summary>
        public ReactivePropertySlim<ExpenseKindViewType> RpViewType { get; }
            = new ReactivePropertySlim<ExpenseKindViewType>(ExpenseKindViewType.List);
        /// <summary>
        /// 呼び出し元に戻るボタンの文言
        /// </summary>
        public ReactivePropertySlim<string> RpCallerButtonText { get; }
            = new ReactivePropertySlim<string>();
        /// <summary>
        /// 呼び出し元に戻ることが可能か
        /// </summary>
        public ReactivePropertySlim<bool> RpCanReturnCaller { get; }
            = new ReactivePropertySlim<bool>(false);
        /// <summary>
        /// 経費対象範囲リスト
        /// </summary>
        public ObservableCollection<ExpenseTargetAreaViewModel> ExpenseTargetAreas { get; } = new ObservableCollection<ExpenseTargetAreaViewModel>();
        /// <summary>
        /// 選択中の経費対象範囲
        /// </summary>
        public ReactivePropertySlim<ExpenseTargetAreaViewModel> RpSelectedExpenseTargetArea { get; } = new ReactivePropertySlim<ExpenseTargetAreaViewModel>(mode: ReactivePropertyMode.DistinctUntilChanged);
        /// <summary>
        /// 選択中の経費対象範囲id
        /// </summary>
        public ReactivePropertySlim<int> RpSelectedExpenseTargetAreaId { get; } = new ReactivePropertySlim<int>();
        /// <summary>
        /// 経費対象範囲状態区分
        /// </summary>
        public ReactivePropertySlim<ExpenseTargetAreaStatusType> RpExpenseTargetAreaStatusType { get; private set; } = new ReactivePropertySlim<ExpenseTargetAreaStatusType>(ExpenseTargetAreaStatusType.Normal);
        /// <summary>
        /// 元の経費区分
        /// </summary>
        private ExpenseKindEntity OriginalExpenseKind { get; set; }
        /// <summary>
        /// 選択中の経費対象範囲をひもづける
        /// </summary>
        public ReactiveProperty<bool> RpIsLinkSelectedExpenseTargetArea { get; }
        /// <summary>
        /// PDFドキュメント情報
        /// </summary>
        public ReactivePropertySlim<ExpensePDFSourceViewModel> RpPDFSource { get; }
            = new ReactivePropertySlim<ExpensePDFSourceViewModel>();
        /// <summary>
        /// リソースを開放するリスト
        /// </summary>
        protected CompositeDisposable Disposable { get; } = new CompositeDisposable();
        /// <summary>
        /// 対象現場締後処理区分設定通知受信機能
        /// </summary>
        private SiteClosingCorrectionSettingNotifier SiteClosingCorrectionSettingNotifier { get; set; }
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ExpenseKindSettingCoreViewModel()
        {
            // Only the WPF designer can finish this parameterless constructor; in any other
            // context it always throws NotImplementedException, and all screen state is set up
            // later by Initialize rather than here.
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()) == false)
                throw new System.NotImplementedException("これはデザイン用コンストラクタ");
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="expense">経費</param>
        /// <param name="panelType">画面区分</param>
        public ExpenseKindSettingCoreViewModel(ExpenseEntity expense, ExpenseKindSettingViewPanelType panelType)
        {
            this.panelType = panelType;

            RcMoveToSelectCondition = RpSelectedExpenseKind.Select(x => x is object).ToReactiveCommand().WithSubscribe(MoveToSelectCondition).AddTo(Disposable);
            RcCancel = RpCanReturnCaller.ToReactiveCommand().WithSubscribe(Return).AddTo(Disposable);
            RcOpenExpenseTargetArea.Subscribe(OpenExpenseTargetArea).AddTo(Disposable);
            RcSelectExpenseKind.Subscribe(MoveToSelectExpenseKind).AddTo(Disposable);
            RcMoveToResetSelectCondition.Subscribe(MoveToResetSelectCondition).AddTo(Disposable);
            RcClearCondition.Subscribe(ClearRootCondition).AddTo(Disposable);
            RcMoveToConfirm.Subscribe(Confirm).AddTo(Disposable);
            RpIsLinkSelectedExpenseTargetArea = RpSelectedExpenseTargetArea.Select(x => x?.Entity.LinkExpenseTargetAreaId.HasValue ?? false).ToReactiveProperty().AddTo(Disposable);

            RpViewType.Subscribe(OnViewTypeChanged).AddTo(Disposable);
            RpSelectedExpenseKindYears.Subscribe(OnSelectedExpenseKindYearsChanged).AddTo(Disposable);
            RpSelectedExpenseKindHierarchyCategory.Subscribe(OnSelectedExpenseKindHierarchyCategoryChanged).AddTo(Disposable);
            RpSelectedRootCondition.PropertyChanged += OnSelectedRootConditionPropertyChanged;
            HierarchyConditions.CollectionChanged += OnHierarchyConditionsCollectionChanged;

            // The handler is attached after Initialize has built the year list and the areas, so
            // the selected area's settings are loaded once, when both exist.
            Initialize(expense);
            RpSelectedExpenseTargetArea.Subscribe(OnSelectedExpenseTargetAreaChanged).AddTo(Disposable);
            OnSelectedExpenseTargetAreaChanged(RpSelectedExpenseTargetArea.Value);
        }
        #endregion

        #region 公開メソッド
        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="expense"></param>
        public void Initialize(ExpenseEntity expense)
        {
            // Initialize must run before any other member, because the target areas, the year
            // list, the category-code lookup and Dispose all read this stored expense. It rebuilds
            // the year list and stores UnitPriceExpenseKinds (UnitPriceExpenseKindCategoryCode
            // reads it) before rebuilding the areas, which also selects one area.
            this.expense = expense;

            //経費区分年度リスト
            ExpenseKindYears = expense.UnitPriceKind.ExpenseKinds
                .GroupBy(x => new { Year = x.ExpenseKindYear.Value, Month = x.ExpenseKindMonth.Value, Revision = x.ExpenseKindRevision.Value }, x => new { })
                .Select(r => new YearMonthRevisionListItemViewModel(r.Key.Year, r.Key.Month, r.Key.Revision)).ToList();
            // GroupBy on an anonymous key compares year, month and revision by value, so each
            // triple appears once, in order of first occurrence. The list now holds new objects,
            // so an earlier selection is remapped by those three values rather than by reference.
            // If no triple matches, the selection becomes null.
            if (RpSelectedExpenseKindYears.Value is object)
            {
                RpSelectedExpenseKindYears.Value = ExpenseKindYears.FirstOrDefault(x
                    => x.Year == RpSelectedExpenseKindYears.Value.Year
                    && x.Month == RpSelectedExpenseKindYears.Value.Month
                    && x.Revision == RpSelectedExpenseKindYears.Value.Revision);
            }

            //経費区分単価区分
            UnitPriceExpenseKinds = expense.UnitPriceKind.ExpenseKinds;

            //経費対象範囲
            InitializeExpenseTargetArea();

            //対象現場締後処理区分名リスト
            RecreateCurrentRootConditions();

            //対象現場締後処理区分設定通知受信機能
            if (SiteClosingCorrectionSettingNotifier is object)
            {
                SiteClosingCorrectionSettingNotifier.Received -= SiteClosingCorrectionSettingNotifier_Received;
                SiteClosingCorrectionSettingNotifier.Dispose();
            }
            SiteClosingCorrectionSettingNotifier = new SiteClosingCorrectionSettingNotifier();
            // A new notifier is created on each call. Its Received event rebuilds
            // CurrentRootConditions, and Dispose detaches and disposes it.
            SiteClosingCorrectionSettingNotifier.Received += SiteClosingCorrectionSettingNotifier_Received;

            //経費対象範囲状態区分変更通知
            expense.ExpenseTargetAreaStatusType.PropertyChanged -= ExpenseTargetAreaStatusType_PropertyChanged;
            // The handler is removed before it is added at the next step, so repeated Initialize
            // calls never attach it twice. The current status is copied in between, so the mirror
            // starts in sync before any further change arrives.
            RpExpenseTargetAreaStatusType.Value = expense.ExpenseTargetAreaStatusType.Value;
            expense.ExpenseTargetAreaStatusType.PropertyChanged += ExpenseTargetAreaStatusType_PropertyChanged;
        }
        #endregion

        #region 非公開メソッド
        /// <summary>
        /// 選択中の経費対象範囲変わっ時
        /// </summary>
        private void OnSelectedExpenseTargetAreaChanged(ExpenseTargetAreaViewModel area)
        {
            // A null area skips loading and leaves the previous category, conditions and view in
            // place, but the PDF source below is still refreshed and becomes null. Otherwise the
            // area's id is mirrored and its stored kind is loaded. The view is chosen afterwards,
            // so the lists are already filled when the view switches.
            if (area is object)
            {
                RpSelectedExpenseTargetAreaId.Value = area.ExpenseTargetAreaId;
                LoadSettings(area.Entity.ExpenseKind);
                // GetViewType throws NotSupportedException for any condition state it does not
                // map, so an unexpected stored state stops here after the settings were loaded.
                RpViewType.Value = GetViewType(area.Entity);
            }

            UpdatePDFSource();
        }
        /// <summary>
        /// 表示区分が変わった時
        /// </summary>
        private void OnViewTypeChanged(ExpenseKindViewType viewType)
        {
            // The view-type argument is ignored. Any change of view just raises the activation
            // request with null content, for the view to handle.
            ViewActivateRequest.Raise(null);
        }
        /// <summary>
        /// PDFドキュメント情報を設定
        /// </summary>
        private void UpdatePDFSource()
        {
            // This reads the current area rather than a parameter, so it reflects whichever area
            // is selected when it runs. An area without a PDF source, or no area at all, clears
            // RpPDFSource.
            var area = RpSelectedExpenseTargetArea.Value;
            if (area?.Entity.PDFSource is object)
            {
                RpPDFSource.Value = new ExpensePDFSourceViewModel(area.Entity.PDFSource);
            }
            else
            {
                RpPDFSource.Value = null;
            }
        }
        /// <summary>
        /// 経費対象範囲の設定
        /// </summary>
        private void OpenExpenseTargetArea()
        {
            // The setting dialog works on the whole expense. The area view models are rebuilt from
            // expense.ExpenseTargetAreas only when the user confirms; a cancelled dialog leaves
            // the list untouched.
            ExpenseTargetAreaSettingViewModel vm = new ExpenseTargetAreaSettingViewModel(expense);
            var conf = new Confirmation
            {
                Content = vm
            };
            OpenExpenseTargetAreaRequest.Raise(conf, x =>
            {
                if (x.Confirmed)
                    InitializeExpenseTargetArea();
            });
        }
        /// <summary>
        /// 経費対象範囲の初期化
        /// </summary>
        private void InitializeExpenseTargetArea()
        {
            // The selected id is captured before the list is torn down, so the same area can be
            // reselected among the new view models. If that area no longer exists, or nothing was
            // selected, the first area is chosen. First throws when the expense has no target
            // areas, so at least one must exist.
            int? selectedId = RpSelectedExpenseTargetArea.Value?.ExpenseTargetAreaId;
            // Dispose is called on the outgoing collection before Clear removes its items. The new
            // items are built from the entities currently on expense.
            ExpenseTargetAreas.Dispose();
            ExpenseTargetAreas.Clear();
            ExpenseTargetAreas.AddRange(expense.ExpenseTargetAreas.Select(x => new ExpenseTargetAreaViewModel(x, expense)));
            RpSelectedExpenseTargetArea.Value = ExpenseTargetAreas.FirstOrDefault(x => x.ExpenseTargetAreaId == selectedId)
                ?? ExpenseTargetAreas.First();
        }
        /// <summary>
        /// 経費区分の情報を読み込む
        /// </summary>
        /// <param name="expenseKind"></param>
        public void LoadSettings(ExpenseKindEntity expenseKind)
        {
            //元の経費区分を保存
            OriginalExpenseKind = expenseKind;

            //対象経費区分がレコードにない場合は、初期値入力状態とする
            if (expenseKind.Node == 0 && expenseKind.ConditionState == ExpenseKindConditionStateType.Default)
            {
                // Node 0 with Default state means nothing has been stored for this area. The first
                // year is chosen, and the category node numbered 1, if present, is expanded,
                // selected and made current. No kind or conditions are loaded in this case, and an
                // empty year list throws here.
                RpSelectedExpenseKindYears.Value = ExpenseKindYears.FirstOrDefault() ?? throw new Exception("経費区分年度リストが無い");

                var category = ExpenseKindHierarchyCategories.SingleOrDefault(x => x.Node == 1);
                if (category is object)
                {
                    category.RpIsExpanded.Value = true;
                    category.RpIsSelected.Value = true;
                    RpSelectedExpenseKindHierarchyCategory.Value = category;
                }
                return;
            }

            //経費区分年度
            RpSelectedExpenseKindYears.Value = ExpenseKindYears.FirstOrDefault(x => x.Year == expenseKind.ExpenseKindYear
                && x.Month == expenseKind.ExpenseKindMonth && x.Revision == expenseKind.ExpenseKindRevision);

            //経費区分の経費区分分類
            var hierarchyCategory = FindHierarchyCategory(ExpenseKindHierarchyCategories, expenseKind.Node)
                ?? throw new Exception($"対象となる経費区分分類リスト無し node:{expenseKind.Node}");
            // The stored node is searched through the whole tree, not only the top level. A node
            // that is missing from the tree for the selected year throws before any selection is
            // made. The node is also expanded and selected on its own view model, so the tree
            // shows it.
            RpSelectedExpenseKindHierarchyCategory.Value = hierarchyCategory;
            if (hierarchyCategory is object)
            {
                hierarchyCategory.RpIsExpanded.Value = true;
                hierarchyCategory.RpIsSelected.Value = true;
            }

            //経費区分
            RpSelectedExpenseKind.Value = ExpenseKinds.FirstOrDefault(x => x.ExpenseKindCode == expenseKind.ExpenseKindCode);

            //経費区分の条件
            if (RpSelectedExpenseKindYears.Value is object && RpSelectedExpenseKind.Value is object)
            {
                // With both year and kind found, the kind's condition rows are loaded and then
                // restored. RestoreConditions compares the rebuilt key with OriginalExpenseKind,
                // which was saved at the top of this method, so the stored answers are reapplied.
                // The first visible root that still has an error is then selected, or none if
                // every root is complete.
                InitLearningManager(RpSelectedExpenseKindYears.Value.Year,
                    RpSelectedExpenseKindYears.Value.Month,
                    RpSelectedExpenseKindYears.Value.Revision,
                    RpSelectedExpenseKind.Value.ExpenseKindCategoryCode,
                    RpSelectedExpenseKind.Value.ExpenseKindCode);
                InitConditions();
                RestoreConditions();

                //ルート条件：エラーなものの先頭を選択状態にする
                RpSelectedRootCondition.Value = RootConditions.FirstOrDefault(x => x.RpHasError.Value && x.RpIsVisible.Value);
            }
            else
            {
                // When the stored year or kind is missing from the lists, no conditions are
                // loaded. The year falls back to the first entry only if it is null, and the kind
                // always falls back to the first row of ExpenseKinds, which is null when that list
                // is empty.
                if (RpSelectedExpenseKindYears.Value is null)
                {
                    RpSelectedExpenseKindYears.Value = ExpenseKindYears.FirstOrDefault();
                }
                RpSelectedExpenseKind.Value = ExpenseKinds.FirstOrDefault();
            }
        }
        /// <summary>
        /// 経費区分分類を子孫まで辿って探す
        /// </summary>
        /// <param name="children"></param>
        /// <param name="node"></param>
        /// <returns></returns>
        internal static ExpenseKindHierarchyCategoryNodeViewModel FindHierarchyCategory(IEnumerable<ExpenseKindHierarchyCategoryNodeViewModel> children, long node)
        {
            // The search is depth-first: the current level is checked first, then each child
            // subtree in order, so the shallowest match in the earliest branch wins.
            // SingleOrDefault throws if two siblings share the node, and the method returns null
            // when no level contains it. For example, node 12 under top node 1 is found in the
            // second pass, after the top level yields nothing.
            var found = children.SingleOrDefault(x => x.Node == node);
            if (found is object)
                return found;

            foreach (var child in children)
            {
                var descendant = FindHierarchyCategory(child.Children, node);
                if (descendant is object)
                    return descendant;
            }
            return null;
        }
        /// <summary>
        /// 条件選択の閲覧に進む
        /// </summary>
        private void MoveToSelectCondition()
        {
            // Nothing happens without a selected kind, and the selected year is assumed to be set.
            // The learning manager is rebuilt for this year and kind before the restore step,
            // because RestoreConditions reads RpLearning and may load learned conditions through
            // the manager. Only after restoring is the first unanswered visible root selected and
            // the view switched to the condition stage.
            if (RpSelectedExpenseKind.Value is null)
                return;

            InitLearningManager(RpSelectedExpenseKindYears.Value.Year,
                RpSelectedExpenseKindYears.Value.Month,
                RpSelectedExpenseKindYears.Value.Revision,
                RpSelectedExpenseKind.Value.ExpenseKindCategoryCode,
                RpSelectedExpenseKind.Value.ExpenseKindCode);
            InitConditions();
            RestoreConditions();

            //ルート条件：エラーなものの先頭を選択状態にする
            RpSelectedRootCondition.Value = RootConditions.FirstOrDefault(x => x.RpHasError.Value && x.RpIsVisible.Value);

            RpViewType.Value = ExpenseKindViewType.SelectCondition;
        }
        /// <summary>
        /// 経費区分の選択閲覧に進む
        /// </summary>
        private void MoveToSelectExpenseKind()
        {
            RpViewType.Value = ExpenseKindViewType.List;
        }
        /// <summary>
        /// 条件の選択を経費対象範囲に設定する
        /// </summary>
        private void Confirm()
        {
            // The entity is built from the current selections before anything is saved.
            // OriginalExpenseKind is replaced, so a later RestoreConditions for the same key
            // reapplies these answers instead of PDF or learned ones.
            var expenseKind = CreateExpenseKindEntity();

            //元の経費区分を上書き
            OriginalExpenseKind = expenseKind;

            //経費区分学習機能
            if (IsEnabledLearning)
            {
                // Condition history is saved only while learning is enabled, and
                // EnableSubFunctionMode turns learning off. The recommend mode on the next step is
                // saved in every case.
                LearningManager.SaveLearnings(RpLearning.Value, RpRecommendLearning.Value, expenseKind.SelectedConditions);
            }

            //適用ルート条件学習機能
            LearningManager.SaveRecommendMode(RpRecommendLearning.Value);

            //経費対象範囲に設定する
            int selectedId = RpSelectedExpenseTargetArea.Value.ExpenseTargetAreaId;
            // The area is looked up by the selected area's id among the current view models. First
            // throws if no item has that id, and a null selection fails one step earlier.
            var expenseTargetArea = ExpenseTargetAreas.First(x => x.ExpenseTargetAreaId == selectedId);

            //編集時は元に戻せるように登録する
            if (panelType == ExpenseKindSettingViewPanelType.Edit)
            {
                // In edit mode the change is wrapped in an undo transaction. The old kind is
                // cloned before any assignment, so one delegate restores the pre-edit value while
                // the other reapplies the new entity. The transaction closes with the
                // ExpenseKindSetting reason and a stack view naming the current document view and
                // the expense view.
                var trans = UndoRedo.StartTransactionMode();

                //直前まで戻れるように登録
                var beforeExpenseKindValue = expenseTargetArea.Entity.ExpenseKind.Clone();
                UndoRedo.AddUndo(
                    () =>
                    {
                        expenseTargetArea.Entity.ExpenseKind = expenseKind;
                    },
                    () =>
                    {
                        expenseTargetArea.Entity.ExpenseKind = beforeExpenseKindValue;
                    },
                    AddUndoStackReasonType.None);

                UndoRedo.ExitTransactionMode(trans, ExpenseKindSetting,
                    new UndoRedoStackView(Privizo.Core.CoreContext.Construction.DocumentViewType.DocumentViewType.Value, DocumentViewType.Expense, null, null, null, null));
            }
            else
            {
                // Outside edit mode the entity is assigned directly, with no undo entry. In edit
                // mode the only direct assignment is the one below, on the selected area whose id
                // was used for the lookup.
                expenseTargetArea.Entity.ExpenseKind = expenseKind;
            }

            //選択中の経費対象範囲 (表示上はチェックマークに使う)
            RpSelectedExpenseTargetArea.Value.Entity.ExpenseKind = expenseKind;

            //確定画面に移動
            RpViewType.Value = ExpenseKindViewType.Confirm;
        }
        /// <summary>
        /// 条件選択の閲覧に戻る
        /// </summary>
        private void MoveToResetSelectCondition()
        {
            // Leaving the confirm view goes back to the condition stage only when an area is
            // selected, the area is not linked to another area and the forward command can run. In
            // every other case the list view is shown.
            var entity = RpSelectedExpenseTargetArea.Value?.Entity;
            if (entity is null
                || entity.LinkExpenseTargetAreaId.HasValue
                || RcMoveToSelectCondition.CanExecute() == false)
            {
                MoveToSelectExpenseKind();
                return;
            }

            RcMoveToSelectCondition.Execute();
        }
        /// <summary>
        /// 戻る
        /// </summary>
        private void Return()
        {
            // Listeners of Returned handle going back to the caller. Nothing is raised when no
            // handler is attached.
            Returned?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// 経費区分を作成する
        /// </summary>
        /// <returns></returns>
        public ExpenseKindEntity CreateExpenseKindEntity()
        {
            // Answers from all roots are flattened in root order and, within a root, in the level
            // order kept in SelectedConditions. The input type is cast into ConditionInputType by
            // its underlying value. The current item value and selection factor are read at the
            // moment of the call.
            ExpenseKindConditionEntity[] conditionEntities = RootConditions.SelectMany(x => x.SelectedConditions)
                .Select(x => new ExpenseKindConditionEntity(
                    x.ConditionCode,
                    x.ParentNode,
                    x.Node,
                    x.ConditionItemCode,
                    (ConditionInputType)x.InputType.Type,
                    x.ConditionTitle,
                    x.ConditionItemValue.Value,
                    x.ConditionSelectionFactor.Value)).ToArray();

            // Besides the answers, the kind's full condition definitions are read from the
            // database, so every call hits SQLite. The state is always Valid. The selected year,
            // kind and category node must all be non-null here, or a NullReferenceException
            // follows.
            var expenseKindConditions = GetExpenseKindConditions(RpSelectedExpenseKindYears.Value.Year,
                RpSelectedExpenseKindYears.Value.Month,
                RpSelectedExpenseKindYears.Value.Revision,
                RpSelectedExpenseKind.Value.ExpenseKindCategoryCode,
                RpSelectedExpenseKind.Value.ExpenseKindCode);

            return new ExpenseKindEntity(RpSelectedExpenseKindYears.Value.Year,
                RpSelectedExpenseKindYears.Value.Month,
                RpSelectedExpenseKindYears.Value.Revision,
                RpSelectedExpenseKind.Value.ExpenseKindCategoryCode,
                RpSelectedExpenseKind.Value.ExpenseKindCode,
                RpSelectedExpenseKindHierarchyCategory.Value.Node,
                expenseKindConditions,
                conditionEntities,
                ExpenseKindConditionStateType.Valid);
        }
        /// <summary>
        /// ルートコンディションを初期化
        /// </summary>
        private void ClearRootCondition()
        {
            // Each root drops its answers and refreshes. The root selection is then cleared, and
            // UpdateViewStatuses recomputes so the error flag matches the empty state.
            foreach (var root in RootConditions)
            {
                root.UnselectConditions();
                root.Update();
            }

            // Because the root selection is cleared before the recompute, UpdateErrorMessage
            // resets the message to an empty string.
            RpSelectedRootCondition.Value = null;

            UpdateViewStatuses();
        }

        /// <summary>
        /// 選択中の経費区分年度が変わった時
        /// </summary>
        private void OnSelectedExpenseKindYearsChanged(YearMonthRevisionListItemViewModel item)
        {
            // A null year is ignored. For a real year the category tree is rebuilt from the
            // database for that year. The first category is selected only in the list view; in any
            // other view the current category selection is left for the caller to set.
            if (item is object)
            {
                // 経費区分分類
                ExpenseKindHierarchyCategories.Clear();
                ExpenseKindHierarchyCategories.AddRange(GetExpenseKindHierarchyCategories());

                // 変更時は先頭にする
                if (RpViewType.Value == ExpenseKindViewType.List)
                {
                    RpSelectedExpenseKindHierarchyCategory.Value = ExpenseKindHierarchyCategories.FirstOrDefault();
                }
            }
        }
        /// <summary>
        /// 選択中の経費区分分類が変わった時
        /// </summary>
        private void OnSelectedExpenseKindHierarchyCategoryChanged(ExpenseKindHierarchyCategoryNodeViewModel category)
        {
            // The kind rows are reloaded for the category's node under the selected year. The
            // first row is selected only in the list view; in any other view the kind selection is
            // left for the caller, as LoadSettings sets it by code.
            if (category is object)
            {
                ExpenseKinds.Clear();
                ExpenseKinds.AddRange(GetExpenseKinds(category.Node));

                // 変更時は先頭にする
                if (RpViewType.Value == ExpenseKindViewType.List)
                {
                    RpSelectedExpenseKind.Value = ExpenseKinds.FirstOrDefault();
                }
            }
        }
        /// <summary>
        /// 選択中のルート条件が変わった時
        /// </summary>
        private void OnSelectedRootConditionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The condition boxes are always cleared first, so deselecting a root leaves no boxes.
            // For a selected root the input manager may return a recommended root instead. Because
            // the property is DistinctUntilChanged, assigning the same root again raises no
            // further change. The boxes are then rebuilt from the resulting root's node and level,
            // following its saved answers downward.
            foreach (var condition in HierarchyConditions.SelectMany(x => x.RpItems))
            {
                condition.Dispose();
            }
            HierarchyConditions.Clear();

            //外した時
            if (RpSelectedRootCondition.Value is null)
                return;

            //適用ルート条件選択時
            RpSelectedRootCondition.Value = InputManager.ApplyRecommend(RootConditions, RpSelectedRootCondition.Value, null, RpRecommendLearning.Value);

            //階層の条件をセットする
            var targetItem = RpSelectedRootCondition.Value;
            SetHierarchyConditions(targetItem.ConditionCode, targetItem.Node, targetItem.Level);

            UpdateViewStatuses();
        }
        /// <summary>
        /// 選択中の条件区分項目が変わった時
        /// </summary>
        /// <param name="targetItem"></param>
        private void OnSelectedHierarchyConditionChanged(ConditionListItemViewModel targetItem)
        {
            // A null item is ignored. Deeper and sibling answers are cleared, and the boxes below
            // the item are removed, before SetHierarchyConditions adds the item's children. As a
            // result the box list always ends with the picked item's subtree. The recommendation
            // is applied after the answer is recorded, with the item's condition passed in, and
            // the totals and errors are recomputed last.
            if (targetItem is null) return;

            RemoveConditionChildren(targetItem);

            //位置を直す
            SetHierarchyConditions(targetItem.ConditionCode, targetItem.Node, targetItem.Level);

            //適用ルート条件選択時
            RpSelectedRootCondition.Value = InputManager.ApplyRecommend(RootConditions, RpSelectedRootCondition.Value, targetItem.Condition, RpRecommendLearning.Value);

            //計算しコントロールを再描画する
            UpdateViewStatuses();
        }
        /// <summary>
        /// ルート条件で表示状態に関わるコレクションが変わった時
        /// </summary>
        private void OnSelectedConditionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only additions trigger a recompute; removals do not. SetSelectedConditions adds one
            // answer per level, so restoring a deep path recomputes once per add, and the handler
            // sees the new answer after the trimming is already done.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                //計算しコントロールを再描画する
                UpdateViewStatuses();
            }
        }
        /// <summary>
        /// 条件区分グループのコレクションが変わった時
        /// </summary>
        private void OnHierarchyConditionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            //削除されたViewModel、もしくはすべての条件区分グループが対象
            var targetedConditions = e.Action switch
            {
                NotifyCollectionChangedAction.Remove
                 => e.OldItems.OfType<ConditionListBoxViewModel>(),
                NotifyCollectionChangedAction.Reset
                    => HierarchyConditions,
                _
                    => Enumerable.Empty<ConditionListBoxViewModel>(),
            };

            // Items are disposed only for boxes removed from the collection, or for every box
            // still present on a reset. Add, replace and move notifications dispose nothing. For
            // example, removing two boxes one at a time raises two Remove notifications and
            // disposes the items of each box.
            foreach (var condition in targetedConditions.SelectMany(x => x.RpItems))
            {
                condition.Dispose();
            }
        }
        /// <summary>
        /// 学習機能の初期化
        /// </summary>
        /// <param name="expenseKindYear"></param>
        /// <param name="expenseKindMonth"></param>
        /// <param name="expenseKindRevision"></param>
        /// <param name="expenseKindCategoryCode"></param>
        /// <param name="expenseKindCode"></param>
        private void InitLearningManager(string expenseKindYear, string expenseKindMonth, short expenseKindRevision, string expenseKindCategoryCode, string expenseKindCode)
        {
            // The key combines year, month, revision, category code and kind code, and the new
            // LearningManager is bound to that key, replacing the previous one. The stored modes
            // from this manager become the starting values of both learning selectors.
            var expenseKindKey = new ExpenseKindKeyEntity(expenseKindYear,
                 expenseKindMonth,
                 expenseKindRevision,
                 expenseKindCategoryCode,
                 expenseKindCode);

            LearningManager = new LearningManager(expenseKindKey);

            //初期値
            ExpenseKindLearningModeEntity mode = LearningManager.GetLearningMode();
            RpRecommendLearning.Value = mode.RecommendMode;
            RpLearning.Value = mode.Mode;
        }
        /// <summary>
        /// 経費区分の条件を初期化
        /// </summary>
        private void InitConditions()
        {
            // The loading order matters. The condition rows, common table and disable rules are
            // read for the selected year and kind, the calculation manager is built from them, and
            // the input manager is built on that manager. Calculate runs before the root view
            // models exist, so they are created over computed condition state.
            Conditions = GetExpenseKindConditionExtensions();
            var commonTable = GetExpenseKindCommonTable();
            var disableCondition = GetExpenseKindConditionDisableConditions();

            ConditionGrossCalculationManager = new ExpenseKindConditionGrossCalculationManager(commonTable, disableCondition, Conditions);
            InputManager = new InputManager(ConditionGrossCalculationManager, Conditions);
            ConditionGrossCalculationManager.Calculate();

            RootConditions.Clear();
            RootConditions.AddRange(CreateRootConditions());
            // CurrentRootConditions copies RootConditions, so it is rebuilt here; otherwise it
            // would still list the previous kind's roots.
            RecreateCurrentRootConditions();

            UpdateViewStatuses();
        }
        /// <summary>
        /// ルート条件のモデルを作る
        /// </summary>
        /// <returns></returns>
        private IEnumerable<RootConditionListItemViewModel> CreateRootConditions()
        {
            // Roots are the rows whose ParentNode is 0, taken in DisplayOrder. The method is an
            // iterator, so view models are created and their handlers attached only when the
            // caller enumerates it, as AddRange does. Enumerating it twice would create a second
            // set with its own handlers.
            var roots = Conditions.Where(x => x.ParentNode == 0)
                .OrderBy(x => x.DisplayOrder)
                .ToArray();

            foreach (var root in roots)
            {
                var vm = new RootConditionListItemViewModel(ConditionGrossCalculationManager, root);
                // Error changes on a root feed SetHasError directly, while added answers trigger a
                // full UpdateViewStatuses.
                vm.RpHasError.PropertyChanged += RpHasError_PropertyChanged;
                vm.SelectedConditions.CollectionChanged += OnSelectedConditionsCollectionChanged;
                yield return vm;
            }
        }
        /// <summary>
        /// 対象現場締後処理区分設定が通知を受けた時
        /// </summary>
        private void SiteClosingCorrectionSettingNotifier_Received(object sender, EventArgs e)
        {
            //対象現場締後処理区分名リスト
            RecreateCurrentRootConditions();
        }
        /// <summary>
        /// 対象現場締後処理区分名リストを作り直す
        /// </summary>
        public void RecreateCurrentRootConditions()
        {
            //対象現場締後処理区分名リスト
            CurrentRootConditions.Clear();
            // The list starts as a copy of the current roots. When the site closing correction
            // accessor reports a current accomplish, one extra entry built from its two names is
            // appended. When called from Initialize, it copies whatever roots already exist,
            // possibly none.
            CurrentRootConditions.AddRange(RootConditions);

            var accomplish = Privizo.Core.CoreContext.Construction.SiteClosingCorrectionAccesser.GetCurrentAccomplish();
            if (accomplish is object)
                CurrentRootConditions.Add(new RootConditionListItemViewModel(accomplish.AccomplishName, accomplish.LocalAccomplishName));
        }
        /// <summary>
        /// 既存の情報を反映
        /// </summary>
        private void RestoreConditions()
        {
            //設定途中の経費区分を復元する、再度編集する場合
            IEnumerable<ExpenseKindConditionIntermediateEntity> intermediates = null;
            // Answers come from one source, in priority order. If the key built from the current
            // selections matches the stored kind, its saved answers are reused. Otherwise, for an
            // area with a PDF, matching against the PDF's root conditions is tried. Failing that,
            // learned conditions are loaded when learning is enabled and its mode is Default.
            // Building the key here also reads condition definitions from the database.
            var expenseKind = CreateExpenseKindEntity();
            if (OriginalExpenseKind is object && expenseKind.EqualsExpenseKindKeys(OriginalExpenseKind))
            {
                // The stored answers are wrapped as intermediates, so all three sources reach
                // SetSelectedConditions in the same shape.
                intermediates = OriginalExpenseKind.SelectedConditions.Select(x => new ExpenseKindConditionIntermediateEntity(x));
            }
            else
            {
                //PDFから推測する、初回選択時
                if (RpSelectedExpenseTargetArea.Value?.Entity.PDFSource is object)
                {
                    var matching = new ExpenseKindConditionMatching(GetExpenseKindCommonTable(), GetExpenseKindConditionDisableConditions(),
                        Conditions, RpSelectedExpenseTargetArea.Value?.Entity.PDFSource.ExpenseKindRootConditions);
                    // The tuple's second item is the match state. Default means nothing usable was
                    // matched, so the PDF result is ignored and learned history may still apply.
                    var result = matching.ConditionMatching();
                    if (result.Item2 != ExpenseKindConditionStateType.Default)
                    {
                        intermediates = result.Item1.Select(x => new ExpenseKindConditionIntermediateEntity(x));
                    }
                }

                //経費区分学習機能、初回選択時
                if (intermediates is null && IsEnabledLearning && RpLearning.Value == ExpenseKindLearningType.Default)
                {
                    // Learned conditions are used only when neither the stored answers nor a PDF
                    // match supplied any.
                    intermediates = LearningManager.LoadExpenseKindLearningConditions().Select(x => new ExpenseKindConditionIntermediateEntity(x));
                }
            }

            //有効な条件があれば選択状態にする
            if (intermediates is object)
            {
                // ToArray fixes the sequence once, because SetSelectedConditions enumerates it
                // several times.
                SetSelectedConditions(intermediates.ToArray());
            }
        }
        /// <summary>
        /// 条件情報を反映する
        /// </summary>
        /// <param name="intermediates"></param>
        private void SetSelectedConditions(IEnumerable<ExpenseKindConditionIntermediateEntity> intermediates)
        {
            // For empty answers, no roots or no condition rows, nothing is applied and no
            // recompute runs, so the view stays as it was.
            if (intermediates is null || intermediates.Count() == 0)
            {
                return;
            }

            if (RootConditions.Count() == 0)
            {
                return;
            }

            if (Conditions.Count() == 0)
            {
                return;
            }

            //ルート条件
            foreach (var rootCondition in RootConditions)
            {
                //選択状態の条件
                var filteredIntermediates = intermediates.Where(x => x.ConditionCode == rootCondition.ConditionCode)
                    .ToArray();
                // For each root, the walk starts at the children of the root's node and follows
                // one path downward. The first child whose Node matches an answer is taken, and
                // its own children become the next candidates. The walk stops at a leaf or when no
                // candidate matches. For example, answers on nodes 5 and 9, where 5 is a child of
                // the root and 9 a child of 5, select 5 and then 9.
                if (filteredIntermediates.Count() > 0)
                {
                    //条件
                    var filteredConditions = Conditions.Where(x => x.ConditionCode == rootCondition.ConditionCode
                        && x.ParentNode == rootCondition.Node)
                        .ToArray();

                    //ノードを辿るまでループする
                    while (filteredConditions.Count() > 0)
                    {
                        //結合
                        var joined = filteredConditions.Join(filteredIntermediates,
                            c => c.Node,
                            i => i.Node,
                            (c, i) => (condition: c, intermediate: i)).FirstOrDefault();
                        // A default tuple has both members null, and Join pairs only existing
                        // rows, so this branch runs exactly when a match was found.
                        if (joined.condition is object || joined.intermediate is object)
                        {
                            // The saved value, learning flag and selection factor are copied onto
                            // the shared condition row. IsSelected marks that row as answered, and
                            // appending it to SelectedConditions keeps the one-answer-per-level
                            // order.
                            joined.condition.IsSelected.Value = true;
                            joined.condition.ConditionItemValue.Value = joined.intermediate.ConditionItemValue;
                            joined.condition.IsAppliedLearning.Value = joined.intermediate.IsAppliedLearning;
                            joined.condition.ConditionSelectionFactor.Value = joined.intermediate.ConditionSelectionFactor;
                            rootCondition.SelectedConditions.Add(joined.condition);

                            //次のノードの条件
                            filteredConditions = Conditions.Where(x => x.ConditionCode == rootCondition.ConditionCode
                                && x.ParentNode == joined.condition.Node)
                                .ToArray();
                        }
                        else
                        {
                            //結合出来なかった場合は終了
                            break;
                        }
                    }
                }

                // Every root is refreshed, including roots that received no answers.
                rootCondition.Update();
            }

            // Once all answers are set, the calculation is marked stale, and UpdateViewStatuses
            // then recalculates from the restored values.
            ConditionGrossCalculationManager.SetUncalculated();
            UpdateViewStatuses();
        }
        /// <summary>
        /// 条件区分グループにデータを入れる
        /// </summary>
        /// <param name="parentConditionCode">該当の条件コード</param>
        /// <param name="parentNode">該当の条件ノード</param>
        /// <param name="parentLevel"></param>
        private void SetHierarchyConditions(string parentConditionCode, long parentNode, int parentLevel)
        {
            // The children of the given node under the same condition code are shown in
            // DisplayOrder. A node without children adds no box, which ends the recursion below.
            var targetedConditions = Conditions.Where(c => c.ConditionCode == parentConditionCode && c.ParentNode == parentNode).OrderBy(c => c.DisplayOrder);
            if (targetedConditions.Count() == 0)
                return;

            // With the parent at level L, the new box holds items at level L + 1 and reads the
            // root's answer at index L, because SelectedConditions keeps one answer per level,
            // with level 1 at index 0. For example, a parent at level 0 gives items at level 1,
            // which look up SelectedConditions[0].
            int childLevel = parentLevel + 1;

            var conditions = new ConditionListBoxViewModel();
            HierarchyConditions.Add(conditions);

            // Each item receives the calculation manager, OnSelectedHierarchyConditionChanged and
            // UpdateViewStatuses as callbacks.
            var items = targetedConditions.Select(x => new ConditionListItemViewModel(ConditionGrossCalculationManager, x, childLevel, OnSelectedHierarchyConditionChanged, UpdateViewStatuses));
            conditions.RpItems.AddRange(items);

            //選択されている条件があれば選択状態にする
            int selectedLevelIndex = childLevel - 1;
            // RpSelectedRootCondition must be set here. A saved answer is matched by condition
            // code and item code. When a match is found, that item is selected and the method
            // recurses with its node, so boxes for the whole saved path are rebuilt.
            var selectedCondition = RpSelectedRootCondition.Value.SelectedConditions.ElementAtOrDefault(selectedLevelIndex);
            if (selectedCondition is object)
            {
                var selectedItem = conditions.RpItems.FirstOrDefault(x => x.ConditionCode == selectedCondition.ConditionCode
                    && x.ConditionItemCode == selectedCondition.ConditionItemCode);
                if (selectedItem is object)
                {
                    conditions.RpSelectedItem.Value = selectedItem;
                    //位置を直す
                    SetHierarchyConditions(conditions.RpSelectedItem.Value.ConditionCode, conditions.RpSelectedItem.Value.Node, childLevel);
                }
            }
        }
        /// <summary>
        /// 条件区分グループを削除する
        /// </summary>
        /// <param name="selectedItem"></param>
        private void RemoveConditionChildren(ConditionListItemViewModel selectedItem)
        {
            //下の条件を外す
            UnselectLowerConditions(selectedItem.Condition);

            //別条件で同じLevelの親ノードが同じ条件を外す
            UnselectAnotherConditions(selectedItem.Condition);

            // The loop trims SelectedConditions so that only the answers above the picked level
            // remain; the picked answer is then appended. For example, with three answers and an
            // item at level 2, indices 2 and 1 are removed, leaving one answer, and the new one
            // becomes the second. An item deeper than the current count removes nothing.
            for (int i = RpSelectedRootCondition.Value.SelectedConditions.Count; i >= selectedItem.Level; i--)
            {
                var conditionItem = RpSelectedRootCondition.Value.SelectedConditions.ElementAt(i - 1);
                RpSelectedRootCondition.Value.SelectedConditions.Remove(conditionItem);
            }

            // The box loop below keeps only the first Level boxes. For example, with four boxes
            // and an item at level 2, the boxes at indices 3 and 2 are removed.
            RpSelectedRootCondition.Value.SelectedConditions.Add(selectedItem.Condition);

            // 下の階層の条件区分グループを削除する
            for (int i = HierarchyConditions.Count - 1; i >= selectedItem.Level; i--)
                HierarchyConditions.RemoveAt(i);
        }
        /// <summary>
        /// 下の経費区分条件を削除する
        /// </summary>
        /// <param name="condition"></param>
        private void UnselectLowerConditions(ExpenseKindConditionExtensionEntity condition)
        {
            // This clears the selection and value of every descendant of the condition, depth
            // first, so a changed answer leaves no stale answers below it.
            var lowerConditions = Conditions.Where(x => x.ConditionCode == condition.ConditionCode && x.ParentNode == condition.Node).ToArray();
            foreach (var lowerCondition in lowerConditions)
            {
                lowerCondition.IsSelected.Value = false;
                lowerCondition.ConditionItemValue.Value = String.Empty;
                //更に下の条件を削除する
                UnselectLowerConditions(lowerCondition);
            }
        }
        /// <summary>
        /// 別ルートの同じ経費区分条件を削除する
        /// </summary>
        /// <param name="condition"></param>
        private void UnselectAnotherConditions(ExpenseKindConditionExtensionEntity condition)
        {
            // Siblings are rows with the same condition code and parent but a different node. Each
            // sibling is cleared together with its subtree, so at most one child of a given parent
            // stays selected.
            var anotherConditions = Conditions.Where(x => x.ConditionCode == condition.ConditionCode && x.ParentNode == condition.ParentNode && x.Node != condition.Node).ToArray();
            foreach (var anotherCondition in anotherConditions)
            {
                anotherCondition.IsSelected.Value = false;
                anotherCondition.ConditionItemValue.Value = String.Empty;
                //更に下の条件を削除する
                UnselectLowerConditions(anotherCondition);
            }
        }
        /// <summary>
        /// 閲覧に反映する計算
        /// </summary>
        private void UpdateViewStatuses()
        {
            // The order matters. Values are recalculated first, and disabling is resolved from
            // those values. Each root then refreshes its own flags. Only after that are the
            // message and the overall error flag derived, because the flag reads the refreshed
            // root flags.
            ConditionGrossCalculationManager.Calculate();
            InputManager.ResolveConditionsDisable(RootConditions);
            foreach (var root in RootConditions)
            {
                root.Update();
            }

            UpdateErrorMessage();
            SetHasError();
        }
        /// <summary>
        /// エラーメッセージを更新する
        /// </summary>
        private void UpdateErrorMessage()
        {
            // Only the selected root is considered. Among its answers of input type that carry a
            // non-empty message, the last one in level order is shown, so the deepest faulty input
            // wins. When there is none, LastOrDefault gives null. For example, errors at levels 1
            // and 3 show the level 3 message.
            if (RpSelectedRootCondition.Value is null)
            {
                RpErrorMessages.Value = String.Empty;
                return;
            }

            var errorMessages = RpSelectedRootCondition.Value.SelectedConditions.Where(x => x.InputType.Type == ExpenseKindConditionInputType.Types.Input
                && !String.IsNullOrEmpty(x.InputValueErrorMassage))
                .Select(x => x.InputValueErrorMassage)
                .ToArray();

            RpErrorMessages.Value = errorMessages.LastOrDefault();
        }
        /// <summary>
        /// Enter押下時条件を次に進める
        /// </summary>
        /// <remarks>選択されてないを除外するのはテンキー時Enterが効かなくなるため</remarks>
        /// <param name="targetItem"></param>
        public void MoveToNextConditionByEnterPressed(ConditionListItemViewModel targetItem)
        {
            // Enter advances only for a selected leaf item, and only while the current root has no
            // error. The move goes to the next visible, enabled root.
            if (targetItem is null)
                return;

            if (!targetItem.RpIsSelected.Value)
                return;

            if (targetItem.HasChild)
                return;

            if (RpSelectedRootCondition.Value is object
                && !RpSelectedRootCondition.Value.RpHasError.Value)
            {
                SelectNextRootCondition();
            }
        }
        /// <summary>
        /// 押した条件を次に進める
        /// </summary>
        /// <param name="targetItem"></param>
        public void MoveToNextCondition(ConditionListItemViewModel targetItem)
        {
            // A click advances only on a leaf whose value is chosen rather than typed, and only
            // when neither the item nor its root has an error. The root is found by condition
            // code, and First throws if no root has that code.
            if (targetItem.HasChild)
                return;

            //エラー時は発生しない
            if (targetItem.HasError)
                return;

            //入力時は発生しない
            if (targetItem.InputType.Type == ExpenseKindConditionInputType.Types.Input)
            {
                return;
            }

            //ルート条件取る
            var root = RootConditions.First(x => x.ConditionCode == targetItem.ConditionCode);
            if (root.RpHasError.Value)
                return;

            SelectNextRootCondition();
        }
        /// <summary>
        /// ルート条件を次に進める
        /// </summary>
        private void SelectNextRootCondition()
        {
            // The search looks after the current root for the next root that is both visible and
            // enabled. When no root is selected, IndexOf gives -1, so the search starts at the
            // first root. If no root qualifies, the selection stays as it is.
            int index = RootConditions.IndexOf(RpSelectedRootCondition.Value);
            var nextItem = RootConditions.Skip(index + 1).FirstOrDefault(x => x.RpIsVisible.Value && x.RpIsEnabled.Value);
            if (nextItem is object)
            {
                RpSelectedRootCondition.Value = nextItem;
            }
        }
        /// <summary>
        /// 経費対象範囲割り当てから閲覧を取得する
        /// </summary>
        /// <param name="area"></param>
        /// <returns></returns>
        private ExpenseKindViewType GetViewType(ExpenseTargetAreaEntity area)
        {
            // A linked area always opens on the list view. Otherwise the stored condition state
            // picks the view: Default goes to the list, PartValid to condition selection and Valid
            // to the confirm view. Any other state throws NotSupportedException.
            if (area.LinkExpenseTargetAreaId.HasValue)
            {
                return ExpenseKindViewType.List;
            }

            if (area.ExpenseKind.ConditionState == ExpenseKindConditionStateType.Default)
            {
                return ExpenseKindViewType.List;
            }
            if (area.ExpenseKind.ConditionState == ExpenseKindConditionStateType.PartValid)
            {
                return ExpenseKindViewType.SelectCondition;
            }
            else if (area.ExpenseKind.ConditionState == ExpenseKindConditionStateType.Valid)
            {
                return ExpenseKindViewType.Confirm;
            }
            else
            {
                throw new NotSupportedException();
            }
        }
        #region データベース
        /// <summary>
        /// 経費区分分類リストを取得
        /// </summary>
        /// <returns></returns>
        private IEnumerable<ExpenseKindHierarchyCategoryNodeViewModel> GetExpenseKindHierarchyCategories()
        {
            //DB
            using var db = new ExpenseKindDBLibrary(RpSelectedExpenseKindYears.Value.Year,
                 RpSelectedExpenseKindYears.Value.Month,
                 RpSelectedExpenseKindYears.Value.Revision,
                 UnitPriceExpenseKindCategoryCode);
            // The category code comes from UnitPriceExpenseKindCategoryCode, which throws when no
            // unit-price kind matches the selected year, month and revision. A recursive local
            // function turns the flat rows into a tree, starting from ParentNode 0, and each level
            // scans the full list. ToArray builds the whole tree before the using declaration
            // disposes db at method exit.
            var list = db.SelectHierarchy();

            //DBから
            ExpenseKindHierarchyCategoryNodeViewModel[] getExpenseKindHierarchyCategoryViewModel(long parentNode)
            {
                return list.Where(x => x.ParentNode == parentNode).Select(x =>
                new ExpenseKindHierarchyCategoryNodeViewModel(x.Node, x.CategoryName)
                {
                    Children = getExpenseKindHierarchyCategoryViewModel(x.Node)
                }).ToArray();
            }

            return getExpenseKindHierarchyCategoryViewModel(0);
        }
        /// <summary>
        /// 経費区分リストを取得する
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private IEnumerable<ExpenseKindGridRowViewModel> GetExpenseKinds(long node)
        {
            // The selected year values are copied into locals before the query. ToList
            // materializes the rows, so the returned list does not rerun the query.
            string bindYear = RpSelectedExpenseKindYears.Value.Year;
            string bindMonth = RpSelectedExpenseKindYears.Value.Month;
            short bindRevision = RpSelectedExpenseKindYears.Value.Revision;

            //DB
            return ExpenseKindDBLibrary.SelectExpenseKindNodes(bindYear, bindMonth, bindRevision, UnitPriceExpenseKindCategoryCode, node)
                        .Select(x => new ExpenseKindGridRowViewModel(x)).ToList();
        }
        /// <summary>
        /// 選択された経費区分の条件を取得する
        /// </summary>
        /// <param name="expenseKindYear"></param>
        /// <param name="expenseKindMonth"></param>
        /// <param name="expenseKindRevision"></param>
        /// <param name="expenseKindCategoryCode"></param>
        /// <param name="expenseKindCode"></param>
        /// <returns></returns>
        private IEnumerable<ExpenseKindConditionEntity> GetExpenseKindConditions(string expenseKindYear, string expenseKindMonth
            , short expenseKindRevision, string expenseKindCategoryCode, string expenseKindCode)
        {
            // These rows are definitions, not answers, so the value is empty and the selection
            // factor is Default. The stored input type is converted with Selection passed as the
            // fallback, and ToArray reads all rows before db is disposed.
            using var db = new ExpenseKindConditionDBLibrary(expenseKindYear, expenseKindMonth,
                expenseKindRevision, expenseKindCategoryCode);
            return db.Select(expenseKindCode).Select(x => new ExpenseKindConditionEntity(x.ConditionCode,
                x.ParentNode,
                x.Node,
                x.ConditionItemCode,
                x.InputType.ToEnum(ConditionInputType.Selection),
                x.ConditionTitle,
                String.Empty,
                ExpenseKindConditionSelectionFactorType.Default)).ToArray();
        }
        /// <summary>
        /// 経費区分条件拡張のリストを取得する
        /// </summary>
        /// <returns></returns>
        private IEnumerable<ExpenseKindConditionExtensionEntity> GetExpenseKindConditionExtensions()
        {
            using var db = new ExpenseKindDBLibrary(RpSelectedExpenseKindYears.Value.Year,
                RpSelectedExpenseKindYears.Value.Month,
                RpSelectedExpenseKindYears.Value.Revision,
                RpSelectedExpenseKind.Value.ExpenseKindCategoryCode);
            var dbEntities = db.SelectCondition(RpSelectedExpenseKind.Value.ExpenseKindCode);
            // Each row is wrapped with a flag that tells whether any row has the same condition
            // code and names this row's node as its parent, so the flag marks rows that have
            // children. For example, node 3 gets true when a row with parent 3 exists. The check
            // scans every row for each row.
            return dbEntities.Select(x => new ExpenseKindConditionExtensionEntity(x, dbEntities.Any(y => y.ConditionCode == x.ConditionCode && y.ParentNode == x.Node))).ToArray();
        }
        /// <summary>
        /// 経費区分共通表リストを取得する
        /// </summary>
        /// <returns></returns>
        private IEnumerable<ExpenseKindCommonTableEntity> GetExpenseKindCommonTable()
        {
            // The common table cells for the kind's category are copied into entities before db is
            // disposed. They feed the calculation manager and PDF matching.
            using var db = new ExpenseKindCommonTableCellDBLibrary(RpSelectedExpenseKindYears.Value.Year,
                RpSelectedExpenseKindYears.Value.Month,
                RpSelectedExpenseKindYears.Value.Revision,
                RpSelectedExpenseKind.Value.ExpenseKindCategoryCode);
            return db.Select().Select(x => new ExpenseKindCommonTableEntity(x.CommonTableCode,
                x.CommonTableCell,
                x.CommonTableCellValue)).ToArray();
        }
        /// <summary>
        /// 経費区分条件の不可条件リストを取得する
        /// </summary>
        /// <returns></returns>
        private IEnumerable<ExpenseKindConditionDisableConditionEntity> GetExpenseKindConditionDisableConditions()
        {
            using var db = new ExpenseKindDBLibrary(RpSelectedExpenseKindYears.Value.Year,
                RpSelectedExpenseKindYears.Value.Month,
                RpSelectedExpenseKindYears.Value.Revision,
                RpSelectedExpenseKind.Value.ExpenseKindCategoryCode);
            // The disable rules for the selected kind are copied into entities before db is
            // disposed. Like the common table, they feed the calculation manager and PDF matching.
            return db.SelectDisableCondition(RpSelectedExpenseKind.Value.ExpenseKindCode).Select(x => new ExpenseKindConditionDisableConditionEntity(x.DisableConditionFormula,
                x.DisableConditionCode,
                x.DisableConditionItemCode)).ToArray();
        }
        #endregion
        /// <summary>
        /// 親から画面が呼び出されているとき画面を有効にする
        /// </summary>
        /// <param name="cancelButtonCaption">キャンセルボタンの名前</param>
        public void EnableSubFunctionMode(string cancelButtonCaption)
        {
            // This is used when another screen opens this one. A return button is shown with the
            // given caption, and learning is turned off, so Confirm saves no condition history and
            // RestoreConditions loads none.
            RpCanReturnCaller.Value = true;
            RpCallerButtonText.Value = cancelButtonCaption;
            IsEnabledLearning = false;
        }
        /// <summary>
        /// エラーがあるか変わった時
        /// </summary>
        private void RpHasError_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // CreateRootConditions attaches this to each root, so it runs whenever any root's
            // error flag changes.
            SetHasError();
        }
        /// <summary>
        /// エラーがありかのセット
        /// </summary>
        private void SetHasError()
        {
            // Hidden or disabled roots never block. The flag is true only when some visible,
            // enabled root has an error.
            RpHasError.Value = RootConditions.Any(x => x.RpIsVisible.Value && x.RpIsEnabled.Value && x.RpHasError.Value);
        }
        /// <summary>
        /// 経費対象範囲状態区分が変わった時
        /// </summary>
        private void ExpenseTargetAreaStatusType_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Copies the expense's status into the bindable property each time it changes.
            RpExpenseTargetAreaStatusType.Value = expense.ExpenseTargetAreaStatusType.Value;
        }
        #endregion

        #region IDisposable
        /// <summary>
        /// 開放
        /// </summary>
        public void Dispose()
        {
            // Dispose assumes Initialize has run, because it dereferences both expense and the
            // notifier. It detaches the status handler, disposes the composite and the area view
            // models, and detaches the notifier's handler before disposing the notifier.
            expense.ExpenseTargetAreaStatusType.PropertyChanged -= ExpenseTargetAreaStatusType_PropertyChanged;
            Disposable.Dispose();
            ExpenseTargetAreas.Dispose();
            SiteClosingCorrectionSettingNotifier.Received -= SiteClosingCorrectionSettingNotifier_Received;
            SiteClosingCorrectionSettingNotifier.Dispose();
        }
        #endregion
    }
}
