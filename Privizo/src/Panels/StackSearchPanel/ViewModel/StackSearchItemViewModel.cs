/*
 * Presents one search hit: a stack plus reactive properties for display, such as status severity,
 * icon type, price table text, codes and names. Severity comes from the stack's status collection
 * and is recomputed whenever that collection raises CollectionChanged through
 * Status_CollectionChanged. Dispose detaches that handler and then releases the composite
 * disposable. Changes to the display code and to the sub code both lead to the same base screen
 * code refresh.
 */
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Privizo.Views.Main.ViewModels;
using Privizo.Common;
using Privizo.Core;
using Privizo.Core.Entities;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;
using Privizo.Function.Common.ViewModel;
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.Types;
using static Privizo.Types.StatusType;
using System.Collections.Specialized;
using System.Linq;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;

namespace Privizo.Panels.StackSearchPanel.ViewModel
{
    public class StackSearchItemViewModel : DisplayCodeViewModel, IDisposable
    {
        /// <summary>
        /// Collects disposables that are released together in Dispose.
        /// </summary>
        protected CompositeDisposable Disposable { get; }

        public Guid StackId { get; }

        #region Stack

        private IBaseStack SourceStack { get; set; }

        /// <summary>
        /// Throws when SourceStack is null, so every member that reads Stack, including
        /// UpdateErrorType and Dispose, needs it set first.
        /// </summary>
        public IBaseStack Stack => SourceStack ?? throw new Exception();

        #endregion

        #region ErrorType変更通知プロパティ

        public ReactivePropertySlim<EnumStatusType> RpErrorType { get; }

        #endregion

        #region StackIconType変更通知プロパティ

        public ReactivePropertySlim<StackIconType> RpStackIconType { get; }

        #endregion

        #region PriceTableType変更通知プロパティ

        public ReactivePropertySlim<string> RpPriceTableTypeText { get; }

        #endregion

        #region IsEstimationSuggestion変更通知プロパティ

        public ReadOnlyReactivePropertySlim<bool> RpIsEstimationSuggestion { get; }

        #endregion

        #region DisplayCode変更通知プロパティ

        public override ReactivePropertySlim<string> RpDisplayCode { get; }

        #endregion

        #region DisplaySubCode変更通知プロパティ

        public override ReactivePropertySlim<string> RpDisplaySubCode { get; }

        #endregion

        #region NotationCode変更通知プロパティ

        public override ReactivePropertySlim<string> RpNotationCode { get; }

        #endregion

        #region Name変更通知プロパティ

        public ReactivePropertySlim<string> RpName { get; }

        #endregion

        #region StandardName変更通知プロパティ

        public ReactivePropertySlim<string> RpStandardName { get; }

        #endregion

        #region IsVisibleLatestUpdateIcon変更通知プロパティ

        public ReactivePropertySlim<bool> RpIsVisibleLatestUpdateIcon { get; }

        #endregion

        #region IsVisibleConditionLinkIcon変更通知プロパティ

        /// <summary>
        /// Unlike the other properties its setter is protected, so a derived class can replace the
        /// whole property object.
        /// </summary>
        public ReactivePropertySlim<bool> RpIsVisibleConditionLinkIcon { get; protected set; }

        #endregion

        #region HasUnknownCandidate変更通知プロパティ

        public ReactivePropertySlim<bool> RpHasUnknownCandidate { get; }

        #endregion

        #region MatchItemName変更通知プロパティ

        public string MatchItemName { get; }

        #endregion

        #region Breadcrumb変更通知プロパティ

        public BreadcrumbViewModel Breadcrumb { get; }

        #endregion

        /// <summary>
        /// One hit: the stack's codes and names as they are now (a code change refreshes the screen
        /// code), its icon from its stack type, its severity kept in step with its status list, and
        /// the path of its ancestors, matchItemName naming the field that matched.
        /// </summary>
        public StackSearchItemViewModel(IBaseStack stack, string matchItemName)
        {
            Disposable = new CompositeDisposable();
            SourceStack = stack;
            StackId = stack.StackId.Value;
            MatchItemName = matchItemName;
            var item = stack as IStack;

            RpErrorType = new ReactivePropertySlim<EnumStatusType>(EnumStatusType.Normal).AddTo(Disposable);
            RpStackIconType = new ReactivePropertySlim<StackIconType>(
                stack is ClassificationStackEntity classification
                    ? (classification.IsLowerClassification.Value ? StackIconType.LowerClassification
                        : CoreContext.Construction.StackNodes.GetParentStack(stack) is RootStackEntity ? StackIconType.Classification0 : StackIconType.Classification)
                    : Enum.TryParse(stack.StackType.Value.ToString(), out StackIconType icon) ? icon : StackIconType.SystemUnitPrice).AddTo(Disposable);
            RpPriceTableTypeText = new ReactivePropertySlim<string>(
                stack is YardstickStackEntity yardstick && yardstick.PriceTableType.Value != PriceTableType.NONE ? yardstick.PriceTableType.Value.GetDisplayName()
                : stack is MachineOperationStackEntity machineOperation && machineOperation.PriceTableType.Value != PriceTableType.NONE ? machineOperation.PriceTableType.Value.GetDisplayName()
                : string.Empty).AddTo(Disposable);
            RpIsEstimationSuggestion = new ReactivePropertySlim<bool>(false).ToReadOnlyReactivePropertySlim().AddTo(Disposable);
            RpDisplayCode = new ReactivePropertySlim<string>(item?.DisplayCode.Value ?? string.Empty).AddTo(Disposable);
            RpDisplaySubCode = new ReactivePropertySlim<string>(item?.DisplaySubCode.Value ?? string.Empty).AddTo(Disposable);
            RpNotationCode = new ReactivePropertySlim<string>(item?.NotationCode.Value ?? string.Empty).AddTo(Disposable);
            RpName = new ReactivePropertySlim<string>(item?.Name.Value ?? string.Empty).AddTo(Disposable);
            RpStandardName = new ReactivePropertySlim<string>(item?.StandardName.Value ?? string.Empty).AddTo(Disposable);
            RpIsVisibleLatestUpdateIcon = new ReactivePropertySlim<bool>(item?.IsVisibleLatestUpdateIcon.Value ?? false).AddTo(Disposable);
            RpIsVisibleConditionLinkIcon = new ReactivePropertySlim<bool>(item?.IsVisibleConditionLinkIcon.Value ?? false).AddTo(Disposable);
            RpHasUnknownCandidate = new ReactivePropertySlim<bool>((stack as UnknownStackEntity)?.CandidateStacks?.Any() ?? false).AddTo(Disposable);
            Breadcrumb = BreadcrumbViewModel.Create(stack.StackId).AddTo(Disposable);

            RpDisplayCode.Subscribe(OnDisplayCodeChanged).AddTo(Disposable);
            RpDisplaySubCode.Subscribe(OnDisplaySubCodeChanged).AddTo(Disposable);
            Stack.Status.CollectionChanged += Status_CollectionChanged;
            UpdateErrorType();
        }

        /// <summary>
        /// Any add, remove or reset in the status list recomputes the severity from scratch rather
        /// than from the change arguments.
        /// </summary>
        private void Status_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateErrorType();
        }

        /// <summary>
        /// Error outranks Warning, which outranks Normal: a stack with 1 error and 3 warnings shows
        /// Error, one with 0 errors and 2 warnings shows Warning, and one with neither shows
        /// Normal.
        /// </summary>
        private void UpdateErrorType()
        {
            var error = Stack.Status.Where(x => x.StatusType.Value == EnumStatusType.Error).Count();
            var warning = Stack.Status.Where(x => x.StatusType.Value == EnumStatusType.Warning).Count();
            if (error > 0)
            {
                RpErrorType.Value = EnumStatusType.Error;
            }
            else if (warning > 0)
            {
                RpErrorType.Value = EnumStatusType.Warning;
            }
            else
            {
                RpErrorType.Value = EnumStatusType.Normal;
            }
        }

        public void Dispose()
        {
            // Detaching first keeps the stack's status list from calling back into this object
            // once it is disposed.
            Stack.Status.CollectionChanged -= Status_CollectionChanged;
            Disposable.Dispose();
        }

        private void OnDisplayCodeChanged(string value)
        {
            UpdateUIScreenDisplayCode();
        }

        private void OnDisplaySubCodeChanged(string value)
        {
            UpdateUIScreenDisplayCode();
        }
    }
}
