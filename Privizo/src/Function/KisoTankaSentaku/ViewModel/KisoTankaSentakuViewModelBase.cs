/*
 * Abstract WPF view model shared by the basic unit price selection panels; derived classes supply
 * searching, filtering, paging and the substitute material action. It holds the full price list,
 * the displayed page and the user's selection as reactive properties. Entry registers the selected
 * prices into the estimate inside one undo transaction, and GetCanNotRegisterMessage gives the
 * first rule that blocks registration. Aggregate input prices are painted onto displayed rows
 * after a 500 ms debounce of collection changes. Undo-redo notifications first detach the
 * construction subscriptions (RemoveReferenceRaised) and then reattach and resynchronise them
 * (RefreshRaised); Dispose detaches everything for good.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Reactive.Bindings.ObjectExtensions;
using Privizo.Common;
using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Core.Entities;
using Privizo.Core.Entities.BasicUnitPriceAggregates;
using Privizo.Core.Interfaces;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.StackData;
using Privizo.Core.UndoRedo;
using Privizo.Core.Util;
using Privizo.Function.KisoTankaSentaku.Model;
using Privizo.Model;
using Privizo.Model.DocumentRegistration;
using Privizo.Model.Notifiers.Singletons;
using Privizo.Model.OriginalBasicUnitPrice;
using Privizo.Model.OriginalMaterial;
using Privizo.Model.RecentStackOrders;
using Privizo.SQLite.DBEntities;
using Privizo.Types;

namespace Privizo.Function.KisoTankaSentaku.ViewModel
{
    abstract partial class KisoTankaSentakuViewModelBase : BindableBase, IDisposable
    {
        /// <summary>
        /// Texts that GetCanNotRegisterMessage returns as blocking reasons; it returns string.Empty
        /// when nothing blocks registration.
        /// </summary>
        protected const string CanNotRegisterToReportTab = "帳票データには登録できません";
        protected const string CanNotRegisterToConstructionPackage = "施工パッケージには登録できません";
        protected const string CanNotRegisterToConstructionPackageDetailRate = "機労材行以外には登録できません";
        protected const string CanNotMultiRegisterToConstructionPackageDetail = "施工パッケージ明細では複数登録できません";
        protected const string CanNotRegisterToStackEditMode = "明細行を選択してください";

        protected const int DisplayTableCount = 100;

        /// <summary>
        /// Implemented by derived classes; SetPage is also called from here for previous/next
        /// paging and, with its default arguments, to rebuild the page after the recent-order list
        /// changes.
        /// </summary>
        protected abstract void SearchKisoTanka();
        protected abstract void ClearSearchWord();
        protected abstract void ShowFilterEditWindow();
        protected abstract void SetPage(int targetPageIndex = 0, long targetNode = 0L);
        protected abstract void AddDaikaMaterial();

        #region property
        /// <summary>
        /// RpBasicUnitPrices holds the full header entities; Entry maps the selected display models
        /// back onto these entities before registering them.
        /// </summary>
        public ReactivePropertySlim<IEnumerable<BasicUnitPriceCategoryListItemViewModel>> RpBasicUnitPriceCategories { get; } = new ReactivePropertySlim<IEnumerable<BasicUnitPriceCategoryListItemViewModel>>(Enumerable.Empty<BasicUnitPriceCategoryListItemViewModel>());
        public ReactivePropertySlim<IEnumerable<BasicUnitPriceHeaderEntity>> RpBasicUnitPrices { get; } = new ReactivePropertySlim<IEnumerable<BasicUnitPriceHeaderEntity>>(Enumerable.Empty<BasicUnitPriceHeaderEntity>());
        /// <summary>
        /// Reassigned on every RefreshRaised; its value is the number of registration prices whose
        /// Item2 sequence is empty, and a change of that count triggers
        /// SetIsUnusedRegistrationBasicUnitPriceParam.
        /// </summary>
        public ReactiveProperty<int> RpRegistrationBasicUnitPriceStackedIdListObserver { get; set; }

        public ReactivePropertySlim<IEnumerable<BasicUnitPriceDataModel>> RpDisplayBasicUnitPrices { get; } = new ReactivePropertySlim<IEnumerable<BasicUnitPriceDataModel>>(Enumerable.Empty<BasicUnitPriceDataModel>());
        public ReactivePropertySlim<IEnumerable<BasicUnitPriceDataModel>> RpSelectedBasicUnitPrices { get; } = new ReactivePropertySlim<IEnumerable<BasicUnitPriceDataModel>>(Enumerable.Empty<BasicUnitPriceDataModel>());

        public ReactiveCommand RcDeleteCommand { get; } = new ReactiveCommand();
        public ReactiveCommand RcEntryCommnd { get; } = new ReactiveCommand();

        public ReadOnlyReactivePropertySlim<bool> RpIsVisibleRegistrationButton { get; }
        public ReadOnlyReactivePropertySlim<string> RpCanNotStackMessage { get; }
        public ReactivePropertySlim<IBaseStack> RpDisplayStack { get; } = new ReactivePropertySlim<IBaseStack>();
        public ReactivePropertySlim<IBaseStack> RpSelectedStack { get; } = new ReactivePropertySlim<IBaseStack>();

        public ReactivePropertySlim<bool> RpIsListEmpty { get; } = new ReactivePropertySlim<bool>(false);

        public ReactivePropertySlim<SearchManager> RpSearchManager { get; } = new ReactivePropertySlim<SearchManager>();
        /// <summary>
        /// Reads through RpSearchManager.Value, so a SearchManager must be assigned before this
        /// property is read or bound.
        /// </summary>
        public ReactiveProperty<string> RpSearchWord => RpSearchManager.Value.RpSearchWord;

        /// <summary>
        /// Built with an always-true can-execute source, so searching is never disabled.
        /// </summary>
        public ReactiveCommand RcSearch { get; } = new ReactiveCommand(new ReactivePropertySlim<bool>(true));
        public ReactiveCommand RcClearSearchWord { get; } = new ReactiveCommand();
        public ReactiveCommand RcFilterView { get; } = new ReactiveCommand();

        public ReactivePropertySlim<int> RpBasicUnitPriceCount { get; } = new ReactivePropertySlim<int>();
        public ReactivePropertySlim<int> RpBasicUnitPriceCountFrom { get; } = new ReactivePropertySlim<int>();
        public ReactivePropertySlim<int> RpBasicUnitPriceCountTo { get; } = new ReactivePropertySlim<int>();

        /// <summary>
        /// Starts at 1, but InitializePaging resets it to 0.
        /// </summary>
        public ReactivePropertySlim<int> RpCurrentPageIndex { get; } = new ReactivePropertySlim<int>(1);
        public ReactivePropertySlim<bool> RpHasPreviousList { get; } = new ReactivePropertySlim<bool>();
        public ReactivePropertySlim<bool> RpHasNextList { get; } = new ReactivePropertySlim<bool>();
        public ReactiveCommand RcPreviousList { get; } = new ReactiveCommand();
        public ReactiveCommand RcNextList { get; } = new ReactiveCommand();

        /// <summary>
        /// Throws a plain Exception when the aggregate entity has no input item collection.
        /// </summary>
        protected ObservableDictionary<string, InputItem> InputItems => App.RpConstructionManager.Value.BasicUnitPriceAggregateManager.BasicUnitPriceAggregateEntity.ObInputItems ?? throw new Exception();


        /// <summary>
        /// Debounce timer for aggregate input changes; it is created on the first change and
        /// disposed and set to null when it fires.
        /// </summary>
        protected System.Timers.Timer EvTimerStackNodes { get; set; }
        public ReadOnlyReactivePropertySlim<bool> RpIsSelectDaikaMaterial { get; }
        /// <summary>
        /// Contractor, zip code and date passed to OriginalMaterialDBManager.Select to find
        /// materials already registered for that target.
        /// </summary>
        public ReactivePropertySlim<(string ContractorId, string ZipCode, string Date)> RpMaterialTargetInfo { get; } = new ReactivePropertySlim<(string ContractorId, string ZipCode, string Date)>();
        /// <summary>
        /// Codes of materials already registered for the current target; CanAddDaikaMaterial
        /// refuses any selection that contains one of them.
        /// </summary>
        public IEnumerable<string> RegistedMaterialList { get; set; }
        public ReactiveCommand RcAddDaikaMaterialButton { get; } = new ReactiveCommand();
        public ReactivePropertySlim<bool> RpIsReportTabVisible => ReportDocumentManager.RpIsReportTabVisible;

        public InteractionRequest<Confirmation> ScrollToSelectedRowRequest { get; } = new InteractionRequest<Confirmation>();

        protected BasicUnitPriceRecentStackOrderer BasicUnitPriceRecentStackOrderer => App.PrivizoMainWindowViewModel.BasicUnitPriceRecentStackOrderer;

        public Action WindowClose { get; set; }

        protected CompositeDisposable Disposable { get; } = new CompositeDisposable();
        #endregion

        /// <summary>
        /// Registers the current selection and records one undo entry holding the stack view before
        /// and after. Only AddStack and ReplaceStack results are recorded; an empty result adds no
        /// recent item and no undo entry, and closes the step unrecorded.
        /// </summary>
        protected void Entry()
        {
            // 履歴用データの取得
            var undoTransactionId = UndoRedo.StartTransactionMode();
            // The ids are snapshot before Register runs, because registration can move the
            // displayed and selected stacks and the undo entry needs the old values.
            var oldDisplayStackId = App.RpConstructionManager.Value.Construction.RpDisplayStackId.Clone().Value;
            var oldSelectedStackId = App.RpConstructionManager.Value.Construction.RpSelectedStackId.Clone().Value;

            // A header is chosen when some selected row matches it on code, node, year, month,
            // revision, price category and hierarchy type, e.g. the same code but a different
            // revision is left out. The chosen headers are ordered by the recent-stack orderer
            // before being wrapped into data models.
            var result = BasicUnitPriceRegistManager.Register(BasicUnitPriceRecentStackOrderer.GetOrderedItems(RpBasicUnitPrices.Value.Where(x => RpSelectedBasicUnitPrices.Value.Any(y => y.BasicUnitPriceCode == x.BasicUnitPriceCode && y.Node == x.Node && y.Year == x.BasicUnitPriceYear && y.Month == x.BasicUnitPriceMonth && y.Revision == x.BasicUnitPriceRevision && y.PriceCategoryCode == x.BasicUnitPriceCategoryCode && y.HierarchyCategoryType == x.HierarchyCategoryType)), false).Select(x => new BasicUnitPriceDataModel(x)).ToArray(), App.PrivizoMainWindowViewModel.RpStackEditMode.Value);

            if (result.Item1 != null && result.Item1.Any())
            {
                // Only a single registered price is pushed into the recent list;
                // multi-registration leaves the recent order unchanged.
                if (result.Item1.Count() == 1)
                {
                    BasicUnitPriceRecentStackOrderer.AddRecent(result.Item1.First());
                }

                if (result.Item2 == AddUndoStackReasonType.AddStack)
                {
                    UndoRedo.ExitTransactionMode(undoTransactionId, AddUndoStackReasonType.AddStack, new UndoRedoStackView(App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value, DocumentViewType.Stack, oldDisplayStackId, oldSelectedStackId, App.RpConstructionManager.Value.Construction.RpDisplayStackId.Value, App.RpConstructionManager.Value.Construction.RpSelectedStackId.Value));
                }
                else if (result.Item2 == AddUndoStackReasonType.ReplaceStack)
                {
                    UndoRedo.ExitTransactionMode(undoTransactionId, AddUndoStackReasonType.ReplaceStack, new UndoRedoStackView(App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value, DocumentViewType.Stack, oldDisplayStackId, oldSelectedStackId, App.RpConstructionManager.Value.Construction.RpDisplayStackId.Value, App.RpConstructionManager.Value.Construction.RpSelectedStackId.Value));
                }
                else
                {
                    // Any other reason from Register is not turned into an undo entry; the step
                    // is closed unrecorded and it fails here.
                    UndoRedo.BreakTransactionMode();
                    throw new NotSupportedException();
                }
            }
            else
            {
                UndoRedo.BreakTransactionMode();
            }
        }

        void RpRegistrationBasicUnitPriceStackedIdListObserver_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.SetIsUnusedRegistrationBasicUnitPriceParam();
        }

        /// <summary>
        /// Flags displayed rows of the registration hierarchy type; a row becomes unused when a
        /// registration price with the same code has an empty Item2 sequence. For example, if code
        /// A has an empty Item2 and code B a non-empty one, row A is set true and row B false.
        /// </summary>
        public void SetIsUnusedRegistrationBasicUnitPriceParam()
        {
            var targetList = RpDisplayBasicUnitPrices.Value.Where(x =>
            {
                return x.HierarchyCategoryType == BasicUnitPriceHierarchyCategoryType.RegistrationBasicUnitPrice;
            });

            if (targetList.Any())
            {
                // Deferred query, so it is evaluated again for each row in the loop below.
                var stackedNodeList = App.RpConstructionManager.Value.Construction.RegistrationBasicUnitPrices
                                            .Where(x => x.Item2.Any() == false)
                                            .Select(x => x.Item1);
                foreach (var registrationBasicUnitPrice in targetList)
                {
                    if (stackedNodeList.Any(x => x.BasicUnitPriceCode.Value == registrationBasicUnitPrice.BasicUnitPriceCode))
                    {
                        registrationBasicUnitPrice.RpIsUnusedRegistrationBasicUnitPrice.Value = true;
                    }
                    else
                    {
                        registrationBasicUnitPrice.RpIsUnusedRegistrationBasicUnitPrice.Value = false;
                    }
                }
            }
        }

        /// <summary>
        /// Resolves the displayed stack from its id; the result is null when no node matches, and
        /// SingleOrDefault throws if two nodes share the id.
        /// </summary>
        void RpCoreContextDisplayStackId_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RpDisplayStack.Value = CoreContext.Construction.StackNodes.SingleOrDefault(x =>
         {
             return x.Stack.StackId.Value == CoreContext.Construction.RpDisplayStackId.Value.Value;
         })?.Stack;
        }
        /// <summary>
        /// Same lookup as the displayed stack, driven by the selected stack id.
        /// </summary>
        void RpCoreContextSelectedStackId_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RpSelectedStack.Value = CoreContext.Construction.StackNodes.SingleOrDefault(x =>
            {
                return x.Stack.StackId.Value == CoreContext.Construction.RpSelectedStackId.Value.Value;
            })?.Stack;
        }

        /// <summary>
        /// Checks run in a fixed order and the first one that matches wins, so the substitute
        /// material mode bypasses every rule and the report tab check comes before any stack rule.
        /// </summary>
        string GetCanNotRegisterMessage(bool isDaikaMaterial, bool isReportTab, StackEditMode stackEditMode, IEnumerable<BasicUnitPriceDataModel> selectedItems, IBaseStack displayStack, IBaseStack selectedStack)
        {
            if (isDaikaMaterial)
            {
                return string.Empty;
            }

            if (isReportTab)
            {
                return CanNotRegisterToReportTab;
            }

            if (stackEditMode == StackEditMode.Overwrite)
            {
                // In overwrite mode a detail row must be selected: nothing selected, the displayed
                // stack itself, or the root all count as no row. With a null displayed stack only
                // the null and root tests can match.
                if (selectedStack == null || displayStack?.StackId.Value == selectedStack.StackId.Value || selectedStack.StackType.Value == StackType.Root)
                {
                    return CanNotRegisterToStackEditMode;
                }
            }

            // Both stacks being construction packages with the same id means the package itself,
            // not one of its details, is the target.
            if (displayStack is IConstructionPackageStackCore package &&
                selectedStack is IConstructionPackageStackCore detail &&
                Guid.Equals(displayStack.StackId.Value, selectedStack.StackId.Value))
            {
                return CanNotRegisterToConstructionPackage;
            }

            // For a package detail only one price may be registered; machine, labor and material
            // rows accept it only if no system unit price is selected, and any other detail type
            // is refused.
            if (selectedStack is IConstructionPackageDetailStack detailStack)
            {
                if (selectedItems != null && selectedItems.Count() > 1)
                {
                    return CanNotMultiRegisterToConstructionPackageDetail;
                }
                else if (detailStack.ConstructionPackageDetailType.Value.IsMachineLaborMaterialItem() && selectedItems != null && selectedItems.Any(x => x.IsSystemUnitPrice()))
                {
                    return CanNotRegisterToConstructionPackage;
                }
                else if (!detailStack.ConstructionPackageDetailType.Value.IsMachineLaborMaterialItem())
                {
                    return CanNotRegisterToConstructionPackageDetailRate;
                }
            }
            return string.Empty;
        }


        /// <summary>
        /// Empties the list, selection, counts and paging flags before a new search fills them; the
        /// page index goes to 0.
        /// </summary>
        /// <summary>
        /// Builds the derived flags and messages, binds the commands to the abstract actions and
        /// attaches the construction and undo-redo handlers, synchronised as after an undo.
        /// </summary>
        protected KisoTankaSentakuViewModelBase()
        {
            RegistedMaterialList = Enumerable.Empty<string>();
            RpSearchManager.Value = new SearchManager();
            RpIsSelectDaikaMaterial = RpMaterialTargetInfo.Select(x => !string.IsNullOrEmpty(x.ContractorId)).ToReadOnlyReactivePropertySlim().AddTo(Disposable);
            RpIsVisibleRegistrationButton = RpIsSelectDaikaMaterial.Select(x => !x).ToReadOnlyReactivePropertySlim().AddTo(Disposable);
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(new DependencyObject())) return;

            RpCanNotStackMessage = RpIsSelectDaikaMaterial
                .CombineLatest(RpIsReportTabVisible, RpSelectedBasicUnitPrices, RpDisplayStack, RpSelectedStack, App.PrivizoMainWindowViewModel.RpStackEditMode, GetCanNotStackMessage)
                .ToReadOnlyReactivePropertySlim().AddTo(Disposable);

            RcDeleteCommand.Subscribe(_ => DeleteOriginalBasicUnitPrice()).AddTo(Disposable);
            RcEntryCommnd.Subscribe(_ => Entry()).AddTo(Disposable);
            RcSearch.Subscribe(_ => SearchKisoTanka()).AddTo(Disposable);
            RcClearSearchWord.Subscribe(_ => ClearSearchWord()).AddTo(Disposable);
            RcFilterView.Subscribe(_ => ShowFilterEditWindow()).AddTo(Disposable);
            RcPreviousList.Subscribe(_ => MovePreviousList()).AddTo(Disposable);
            RcNextList.Subscribe(_ => MoveNextList()).AddTo(Disposable);
            RcAddDaikaMaterialButton.Subscribe(_ => AddDaikaMaterial()).AddTo(Disposable);
            RpMaterialTargetInfo.Subscribe(ChangedMaterialTargetInfo).AddTo(Disposable);

            RpDisplayBasicUnitPrices.PropertyChanged += RpDisplayBasicUnitPrices_PropertyChanged;
            BasicUnitPriceRecentStackOrderer.RecentItemChanged += BasicUnitPriceRecentStackOrderer_RecentItemChanged;
            UndoRedoNotifierSingleton.Instance.RemoveReferenceRaised += UndoRedo_RemoveReferenceRaised;
            UndoRedoNotifierSingleton.Instance.RefreshRaised += UndoRedo_RefreshRaised;
            UndoRedo_RefreshRaised(this, new AddUndoStackEventArgs(AddUndoStackReasonType.BasicUnitPriceAggregate));
        }

        /// <summary>
        /// 入力単価の変更通知（基礎単価集計の入力項目）
        /// </summary>
        protected INotifyCollectionChanged NotifyInputItems => InputItems;

        /// <summary>
        /// Shows every displayed row at its own unit price, then paints the aggregate input prices
        /// over the rows they apply to.
        /// </summary>
        protected void UpdateInputTanka()
        {
            foreach (var row in RpDisplayBasicUnitPrices.Value)
            {
                row.RpUnitPrice.Value = row.BaseUnitPrice;
                row.RpIsInputUnitPrice.Value = false;
                row.RpUnitPriceColor.Value = Brushes.Black;
            }

            foreach (var item in InputItems.ToArray())
            {
                ApplyInputTanka(item);
            }
        }

        protected void InitializePaging()
        {
            RpDisplayBasicUnitPrices.Value = Enumerable.Empty<BasicUnitPriceDataModel>();
            RpSelectedBasicUnitPrices.Value = Enumerable.Empty<BasicUnitPriceDataModel>();
            RpBasicUnitPriceCount.Value = 0;
            RpBasicUnitPriceCountFrom.Value = 0;
            RpBasicUnitPriceCountTo.Value = 0;
            RpCurrentPageIndex.Value = 0;
            RpHasPreviousList.Value = false;
            RpHasNextList.Value = false;
            RpIsListEmpty.Value = false;
        }

        /// <summary>
        /// Any change of the displayed rows reapplies the aggregate input prices to the new rows.
        /// </summary>
        protected void RpDisplayBasicUnitPrices_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateInputTanka();
        }

        /// <summary>
        /// Restarts a 500 ms one-shot timer on every change, so a burst of changes causes a single
        /// update. For example, changes at 0, 100 and 200 ms lead to one update at about 700 ms.
        /// </summary>
        protected void BasicUnitPriceAggregates_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (EvTimerStackNodes == null)
            {
                EvTimerStackNodes = new Timer(500);
                EvTimerStackNodes.AutoReset = false;
                EvTimerStackNodes.Elapsed += EvTimerStackNodes_Elapsed;
                EvTimerStackNodes.Start();
            }
            else
            {
                EvTimerStackNodes.Stop();
                // The new interval is set between BeginInit and EndInit, and Start begins the full
                // 500 ms wait again.
                EvTimerStackNodes.BeginInit();
                EvTimerStackNodes.Interval = 500;
                EvTimerStackNodes.EndInit();
                EvTimerStackNodes.Start();
            }
        }

        /// <summary>
        /// The timer fires on a worker thread, so the work is posted to the WPF dispatcher, where the
        /// timer is discarded first, letting the next change create a fresh one, and the update then
        /// runs because it touches bound properties.
        /// </summary>
        protected void EvTimerStackNodes_Elapsed(object sender, ElapsedEventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                EvTimerStackNodes?.Stop();
                EvTimerStackNodes?.Dispose();
                EvTimerStackNodes = null;

                UpdateInputTanka();
            }));
        }

        /// <summary>
        /// Reads RpMaterialTargetInfo.Value, not the argument, to reload the registered material
        /// codes; outside substitute material mode the list is cleared.
        /// </summary>
        protected void ChangedMaterialTargetInfo((string ContractorId, string ZipCode, string Date) newValue)
        {
            if (RpIsSelectDaikaMaterial.Value)
            {
                var (contractorId, zipCode, date) = RpMaterialTargetInfo.Value;
                RegistedMaterialList = OriginalMaterialDBManager.Select(contractorId, zipCode, date).Select(x => x.BasicUnitPriceCode);
            }
            else
            {
                RegistedMaterialList = Enumerable.Empty<string>();
            }
        }

        /// <summary>
        /// Re-pages only when an added or removed recent item is present in the current list, since
        /// the recent order affects how the list is arranged; other changes and an empty list are
        /// ignored.
        /// </summary>
        protected void BasicUnitPriceRecentStackOrderer_RecentItemChanged(object sender, RecentStackedEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException();
            }

            if (RpBasicUnitPrices.Value == null || !RpBasicUnitPrices.Value.Any())
            {
                return;
            }

            if (e.RemovedItems.Any(x => RpBasicUnitPrices.Value.Any(y => x.IsEqualValue(y))))
            {
                this.SetPage();
                return;
            }

            if (e.AddedItem != null && RpBasicUnitPrices.Value.Any(x => e.AddedItem.IsEqualValue(x)))
            {
                this.SetPage();
                return;
            }
        }

        /// <summary>
        /// Asks for confirmation, naming the single item in angle brackets or giving the count for
        /// several items, then deletes the records by code, rebuilds the original price data and
        /// refreshes the panel.
        /// </summary>
        protected void DeleteOriginalBasicUnitPrice()
        {
            var selectedItem = RpSelectedBasicUnitPrices.Value;
            var count = selectedItem == null ? 0 : selectedItem.Count();
            if (count == 0)
            {
                return;
            }

            var name = count == 1 ? $"<{selectedItem.First().BasicUnitPriceName}>" : $"選択中の{count}件のデータ";
            if (MessageBox.Show(App.PrivizoMainWindow, $"{name}を削除しますか？{Environment.NewLine}※削除したデータは元に戻せません。", "確認", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                OriginalBasicUnitPriceDBManager.DeleteRecord(RpSelectedBasicUnitPrices.Value.Select(x => x.BasicUnitPriceCode));

                CoreContext.Construction.BasicUnitPriceAccessor.RecreateOriginalBasicUnitPriceData();

                App.PrivizoMainWindow.RefreshPanelKisoTankaSentaku();
            }
        }

        /// <summary>
        /// Detaches the construction-bound handlers while undo-redo swaps references;
        /// UndoRedo_RefreshRaised attaches the same set again, so both lists must be kept in step
        /// or handlers will be doubled or lost.
        /// </summary>
        protected virtual void UndoRedo_RemoveReferenceRaised(object sender, EventArgs e)
        {
            NotifyInputItems.CollectionChanged -= BasicUnitPriceAggregates_CollectionChanged;
            CoreContext.Construction.RpDisplayStackId.PropertyChanged -= RpCoreContextDisplayStackId_PropertyChanged;
            CoreContext.Construction.RpSelectedStackId.PropertyChanged -= RpCoreContextSelectedStackId_PropertyChanged;

            RpRegistrationBasicUnitPriceStackedIdListObserver
            .PropertyChanged -= RpRegistrationBasicUnitPriceStackedIdListObserver_PropertyChanged;
        }

        /// <summary>
        /// Reattaches after an undo or redo; the input prices are reapplied only when the undone or
        /// redone step was an aggregate change.
        /// </summary>
        protected virtual void UndoRedo_RefreshRaised(object sender, AddUndoStackEventArgs e)
        {
            if (e.Reason == AddUndoStackReasonType.BasicUnitPriceAggregate)
            {
                UpdateInputTanka();
            }

            NotifyInputItems.CollectionChanged += BasicUnitPriceAggregates_CollectionChanged;
            CoreContext.Construction.RpDisplayStackId.PropertyChanged += RpCoreContextDisplayStackId_PropertyChanged;
            CoreContext.Construction.RpSelectedStackId.PropertyChanged += RpCoreContextSelectedStackId_PropertyChanged;

            // The handlers are run once at once because the stack ids may have changed while they
            // were detached; sender and arguments are ignored.
            RpCoreContextDisplayStackId_PropertyChanged(new object(), new PropertyChangedEventArgs("UndoRedo_RefreshRaised"));
            RpCoreContextSelectedStackId_PropertyChanged(new object(), new PropertyChangedEventArgs("UndoRedo_RefreshRaised"));



            // A new observer is built each time it is reattached and added to Disposable; its
            // value is the count of registration prices whose Item2 sequence is empty.
            RpRegistrationBasicUnitPriceStackedIdListObserver?.Dispose();
            RpRegistrationBasicUnitPriceStackedIdListObserver =
               App.RpConstructionManager.Value.Construction.RegistrationBasicUnitPrices
                                        .ObserveEveryValueChanged(_ =>
                                  {
                                      return App.RpConstructionManager.Value.Construction.RegistrationBasicUnitPrices
                                                      .Select(x => x.Item2)
                                                      .Where(x => x.Any() == false)
                                                      .Count();
                                  }).ToReactiveProperty().AddTo(this.Disposable);
            RpRegistrationBasicUnitPriceStackedIdListObserver
                .PropertyChanged += RpRegistrationBasicUnitPriceStackedIdListObserver_PropertyChanged;

            // Sets the unused flags at once instead of waiting for the first count change.
            SetIsUnusedRegistrationBasicUnitPriceParam();
        }

        /// <summary>
        /// Removes every handler this class attaches, including the singleton notifier events, so
        /// the disposed view model is no longer referenced from them, then disposes the owned
        /// reactive objects.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                NotifyInputItems.CollectionChanged -= BasicUnitPriceAggregates_CollectionChanged;
                BasicUnitPriceRecentStackOrderer.RecentItemChanged -= BasicUnitPriceRecentStackOrderer_RecentItemChanged;
                UndoRedoNotifierSingleton.Instance.RemoveReferenceRaised -= UndoRedo_RemoveReferenceRaised;
                UndoRedoNotifierSingleton.Instance.RefreshRaised -= UndoRedo_RefreshRaised;

                CoreContext.Construction.RpDisplayStackId.PropertyChanged -= RpCoreContextDisplayStackId_PropertyChanged;
                CoreContext.Construction.RpSelectedStackId.PropertyChanged -= RpCoreContextSelectedStackId_PropertyChanged;

                RpRegistrationBasicUnitPriceStackedIdListObserver
                    .PropertyChanged -= RpRegistrationBasicUnitPriceStackedIdListObserver_PropertyChanged;

                RpDisplayBasicUnitPrices.Dispose();

                Disposable.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Only reorders the arguments for GetCanNotRegisterMessage.
        /// </summary>
        string GetCanNotStackMessage(bool isDaikaMaterial, bool isReportTab, IEnumerable<BasicUnitPriceDataModel> selectedItems, IBaseStack displayStack, IBaseStack selectedStack, StackEditMode stackEditMode)
        {
            return GetCanNotRegisterMessage(isDaikaMaterial, isReportTab, stackEditMode, selectedItems, displayStack, selectedStack);
        }
        /// <summary>
        /// True only for a non-empty selection with no system unit price and no code already in
        /// RegistedMaterialList, while the material and visibility flags are both true. For
        /// example, two material rows, one of them already registered, give false.
        /// </summary>
        bool CanAddDaikaMaterial(IEnumerable<BasicUnitPriceDataModel> items, bool isMaterial, bool isVisible)
        {
            return (items != null && items.Any() && items.All(x => x.RpStackIconType.Value != StackIconType.SystemUnitPrice) && items.All(x => !RegistedMaterialList.Contains(x.BasicUnitPriceCode))) && isMaterial && isVisible;
        }
        /// <summary>
        /// Paging moves one index back or forward and leaves range handling to SetPage.
        /// </summary>
        void MovePreviousList()
        {
            this.SetPage(RpCurrentPageIndex.Value - 1);
        }
        void MoveNextList()
        {
            this.SetPage(RpCurrentPageIndex.Value + 1);
        }
        /// <summary>
        /// Shows the aggregate input price on every displayed row that is a target of this item's
        /// key: the unit price text is replaced, the row is marked as input and drawn in red. Rows
        /// without price information are skipped.
        /// </summary>
        void ApplyInputTanka(KeyValuePair<string, InputItem> item)
        {
            RpDisplayBasicUnitPrices
                            .Value
                            .Where(x =>
                            {
                                var data = x.BasicUnitPriceInformation;
                                if (data == null)
                                {
                                    return false;
                                }

                                return data.IsBasicUnitPriceAggregateTarget(item.Value.Key);
                            })
                            .ToList()
                            .ForEach(x =>
                            {
                                x.RpUnitPrice.Value = item.Value.InputTanka.ToString();
                                x.RpIsInputUnitPrice.Value = true;
                                x.RpUnitPriceColor.Value = Brushes.Red;
                            });
        }
    }
}
