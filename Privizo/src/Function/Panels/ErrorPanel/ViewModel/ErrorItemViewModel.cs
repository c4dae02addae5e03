/*
 * Presents one estimate stack entity as a row of the error panel, keeping its status codes, an
 * error or normal state, display codes, name and standard in reactive properties.
 * Status_CollectionChanged follows the entity's status collection: it edits the code list, then
 * recomputes the state from the entity through UpdateStatus. Changes to name, standard, display
 * code or sub code all end in SetChangeNameStandardCode, which shows a red placeholder name when
 * code, name and standard are all empty. Dispose unhooks the status handler and releases the
 * properties that IntensifyValue synchronized with entity elements.
 */
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Core.Entities;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Errors;
using Privizo.Core.Interfaces.Stack;
using Privizo.Function.Common.ViewModel;
using Privizo.Types;
using static Privizo.Types.StatusType;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Media;

namespace Privizo.Function.Panels.ErrorPanel.ViewModel
{
    /// <summary>
    /// エラーのViewModelです。
    /// </summary>
    internal class ErrorItemViewModel : DisplayCodeViewModel, IDisposable
    {
        /// <summary>
        /// コード無し名称
        /// </summary>
        private const string NoNameText = "(名称未設定)";

        /// <summary>
        /// リソースのライフサイクルを制御するコンテナです。
        /// </summary>
        protected CompositeDisposable Disposable { get; }

        /// <summary>
        /// ステータスを持つ内訳書のEntityです。
        /// </summary>
        public BaseStackEntity? Entity { get; protected set; }

        /// <summary>
        /// エラー種別のプロパティです。
        /// </summary>
        public ReactivePropertySlim<EnumStatusType> RpErrorType { get; }

        /// <summary>
        /// アイコン種別のプロパティです。
        /// </summary>
        public ReactiveProperty<StackIconType> RpStackIconType { get; }

        /// <summary>
        /// 単価表種別の表示用テキストのプロパティです。
        /// </summary>
        public ReactivePropertySlim<string> RpPriceTableTypeText { get; }

        /// <summary>
        /// 積算参考単価かどうかのプロパティです。
        /// </summary>
        public ReadOnlyReactivePropertySlim<bool> RpIsEstimationSuggestion { get; }

        /// <summary>
        /// 表示用コードのプロパティです。
        /// </summary>
        public override ReactivePropertySlim<string> RpDisplayCode { get; }

        /// <summary>
        /// 表示用サブコードのプロパティです。
        /// </summary>
        public override ReactivePropertySlim<string> RpDisplaySubCode { get; }

        /// <summary>
        /// 表記用コードのプロパティです。
        /// </summary>
        public override ReactivePropertySlim<string> RpNotationCode { get; }

        /// <summary>
        /// 名称のプロパティです。
        /// </summary>
        public ReactivePropertySlim<string> RpName { get; }

        /// <summary>
        /// エディタ画面のテキストブロックのプロパティです。
        /// </summary>
        public ReactivePropertySlim<string> RpUIScreenName { get; }

        /// <summary>
        /// 名称表示領域の文字色のプロパティです。
        /// </summary>
        public ReactivePropertySlim<Brush> RpDisplayNameColor { get; }

        /// <summary>
        /// 規格のプロパティです。
        /// </summary>
        public ReactivePropertySlim<string> RpStandard { get; }

        /// <summary>
        /// 直近更新マークの表示可否のプロパティです。
        /// </summary>
        public ReactivePropertySlim<bool> RpIsVisibleLatestUpdateIcon { get; }

        /// <summary>
        /// 条件作成の表示可否のプロパティです。
        /// </summary>
        public ReactivePropertySlim<bool> RpIsVisibleConditionLinkIcon { get; protected set; }

        /// <summary>
        /// 参照できない紐づきを使っている箇所があるかどうかのプロパティです。
        /// </summary>
        public ReactivePropertySlim<bool> RpHasUnknownCandidate { get; }

        /// <summary>
        /// エラーステータスのID一覧のプロパティです。
        /// </summary>
        public ReactivePropertySlim<IEnumerable<string>> RpErrorIds { get; }

        /// <summary>
        /// One row for the stack of an error item: its codes, name and standard follow the stack's
        /// elements, and its error codes and state follow the stack's status list.
        /// </summary>
        public ErrorItemViewModel(ErrorItem errorItem)
        {
            Disposable = new CompositeDisposable();
            Entity = errorItem.Entity as BaseStackEntity;
            var stack = Entity as IStack;

            RpErrorType = new ReactivePropertySlim<EnumStatusType>(EnumStatusType.Normal);
            RpErrorIds = new ReactivePropertySlim<IEnumerable<string>>(Entity?.Status.Select(x => x.StatusCode.Value).ToArray() ?? new string[] { });
            RpStackIconType = new ReactiveProperty<StackIconType>(Entity is ClassificationStackEntity classification
                ? GetClassificationStackIconType(classification)
                : Entity?.StackType.Value == StackType.Unknown ? StackIconType.UnKnown
                : Entity != null && Enum.TryParse(Entity.StackType.Value.ToString(), out StackIconType icon) ? icon
                : StackIconType.SystemUnitPrice);
            RpPriceTableTypeText = new ReactivePropertySlim<string>(string.Empty);
            RpIsEstimationSuggestion = new ReactivePropertySlim<bool>(false).ToReadOnlyReactivePropertySlim();
            RpUIScreenName = new ReactivePropertySlim<string>(string.Empty);
            RpDisplayNameColor = new ReactivePropertySlim<Brush>(Brushes.Black);
            RpIsVisibleLatestUpdateIcon = new ReactivePropertySlim<bool>(stack?.IsVisibleLatestUpdateIcon.Value ?? false);
            RpIsVisibleConditionLinkIcon = new ReactivePropertySlim<bool>(stack?.IsVisibleConditionLinkIcon.Value ?? false);
            RpHasUnknownCandidate = new ReactivePropertySlim<bool>((Entity as UnknownStackEntity)?.CandidateStacks?.Any() ?? false);

            RpDisplayCode = IntensifyValue(stack?.DisplayCode);
            RpDisplaySubCode = IntensifyValue(stack?.DisplaySubCode);
            RpNotationCode = IntensifyValue(stack?.NotationCode);
            RpName = IntensifyValue(stack?.Name);
            RpStandard = IntensifyValue(stack?.StandardName);

            RpName.Subscribe(ChangedRpName).AddTo(Disposable);
            RpStandard.Subscribe(ChangedRpStandard).AddTo(Disposable);
            RpDisplayCode.Subscribe(ChangedRpDisplayCode).AddTo(Disposable);
            RpDisplaySubCode.Subscribe(ChangedRpDisplaySubCode).AddTo(Disposable);

            if (Entity != null)
            {
                Entity.Status.CollectionChanged += Status_CollectionChanged;
            }
            UpdateStatus();
        }

        /// <summary>
        /// アイコン種別を分類のアイコンと下位の分類のアイコンに分けて取得します。
        /// </summary>
        /// <param name="classificationStackEntity">分類のEntity</param>
        /// <returns>
        /// 下位の分類 : 下位の分類が有効、
        /// 分類 : 分類が有効、
        /// 分類0 : 分類0が有効
        /// </returns>
        private StackIconType GetClassificationStackIconType(ClassificationStackEntity classificationStackEntity)
        {
            // 分類0
            if (CoreContext.Construction.StackNodes.GetParentStack(classificationStackEntity.StackId) is RootStackEntity) return StackIconType.Classification0;

            // 下位の分類
            else if (classificationStackEntity.IsLowerClassification.Value) return StackIconType.LowerClassification;

            // 分類
            else return StackIconType.Classification;
        }

        /// <summary>
        /// ステータスの変更時に、ステータス情報のプロパティを書き換える処理です。
        /// </summary>
        /// <param name="sender">
        /// 変更元のオブジェクトです。
        /// </param>
        /// <param name="e">
        /// 変更の種類と対象のオブジェクトです。
        /// </param>
        private void Status_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add, Remove and Reset change the code list; Move and Replace leave both the
            // list and the error state as they are.
            switch (e.Action)
            {
                // 追加
                case NotifyCollectionChangedAction.Add:
                    // The list is copied and a new array is assigned back, so the property
                    // receives a new reference and raises its change notification.
                    var addList = RpErrorIds.Value.ToList();
                    foreach (var addItem in e.NewItems)
                    {

                        // Any item that isn't a StatusEntity throws, which stops the update before
                        // the property is reassigned.
                        var addStatus = addItem as StatusEntity ?? throw new Exception();
                        addList.Add(addStatus.StatusCode.Value);
                    }

                    RpErrorIds.Value = addList.ToArray();

                    // The state is recomputed from the entity's whole status collection, so it
                    // reflects every status the entity holds, not only the added ones.
                    UpdateStatus();
                    break;

                // 削除
                case NotifyCollectionChangedAction.Remove:
                    var removeList = RpErrorIds.Value.ToList();

                    foreach (var removeItem in e.OldItems)
                    {
                        var removeStatus = removeItem as StatusEntity ?? throw new Exception();
                        // Only one entry equal to the removed code is dropped. For example, with
                        // codes E1, E1, E2, removing one E1 status leaves E1, E2.
                        removeList.Remove(removeStatus.StatusCode.Value);
                    }

                    RpErrorIds.Value = removeList.ToArray();

                    UpdateStatus();
                    break;

                // 移動
                case NotifyCollectionChangedAction.Move:

                // 置換
                case NotifyCollectionChangedAction.Replace:
                    // 何もしません。
                    break;

                // リセット
                case NotifyCollectionChangedAction.Reset:
                    // Reset clears the codes and sets Normal directly without calling
                    // UpdateStatus, so the entity's remaining statuses aren't consulted.
                    RpErrorIds.Value = new string[] { };
                    RpErrorType.Value = EnumStatusType.Normal;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// ステータス情報のプロパティを書き換える処理です。
        /// </summary>
        private void UpdateStatus()
        {
            // With no entity, the state is left unchanged. Otherwise a single status of type Error
            // marks the row Error, and any other types give Normal.
            if (this.Entity == null) return;

            // エラーを持っているかどうか
            RpErrorType.Value = this.Entity.Status.Any(x => x.StatusType.Value == EnumStatusType.Error)
                ? EnumStatusType.Error : EnumStatusType.Normal;
        }

        /// <summary>
        /// 名称の変更通知時に、コードと規格の連結処理を実行する処理です。
        /// </summary>
        /// <param name="value">
        /// 名称の値です。
        /// </param>
        private void ChangedRpName(string value)
        {
            // 内訳書画面のデータグリッドで表示する名称に反映します
            RpUIScreenName.Value = value;

            // Re-evaluated after the name is stored, because the placeholder check reads
            // RpUIScreenName.
            SetChangeNameStandardCode();
        }

        /// <summary>
        /// 規格の変更通知時に、コードと規格の連結処理を実行する処理です。
        /// </summary>
        /// <param name="value">
        /// 規格の値です。
        /// </param>
        private void ChangedRpStandard(string value)
        {
            // 内訳書画面のデータグリッドで表示する規格に反映します
            RpStandard.Value = value;

            SetChangeNameStandardCode();
        }

        /// <summary>
        /// プロパティ:IsDispCodeが変更されたタイミングで、
        /// 連結したプロパティにも反映する処理を登録します。
        /// </summary>
        public override void UpdateUIScreenDisplayCode()
        {
            // The base class updates the on-screen code first, and the placeholder check then
            // reads that updated RpUIScreenDisplayCode, so this order matters.
            base.UpdateUIScreenDisplayCode();

            SetChangeNameStandardCode();
        }

        /// <summary>
        /// コードと規格等を画面に表示する名称に連結する処理をまとめた物です
        /// </summary>
        private void SetChangeNameStandardCode()
        {
            // The code counts as empty when null or whitespace, but the name and standard only
            // when null or empty. A name of a single space is therefore treated as present.
            if (String.IsNullOrWhiteSpace(RpUIScreenDisplayCode.Value)
                && String.IsNullOrEmpty(RpUIScreenName.Value)
                && String.IsNullOrEmpty(RpStandard.Value))
            {
                // Red placeholder text marks an item with nothing to identify it.
                RpUIScreenName.Value = NoNameText;
                RpDisplayNameColor.Value = Brushes.Red;
            }
            else 
            {
                // When real content exists, a leftover placeholder is cleared so it isn't shown
                // beside the code or standard; a real name is kept as it is.
                if (RpUIScreenName.Value == NoNameText) RpUIScreenName.Value = string.Empty;

                RpDisplayNameColor.Value = Brushes.Black;
            }
        }

        /// <summary>
        /// 内容の文字列表現の取得処理です。
        /// </summary>
        /// <returns>
        /// 内容の文字列表現です。
        /// </returns>
        public override string ToString()
        {
            // Takes one snapshot of the codes so the joined text reflects a single value.
            string[] errorIds = RpErrorIds.Value.ToArray();
            return $@"[ErrorItem] 状態 : {RpErrorType.Value.ToString()}, コード : {RpDisplayCode.Value}, ノード名 : {RpName.Value}, 規格 : {RpStandard.Value}, エラーID : {string.Join(", ", errorIds)}";
        }

        /// <summary>
        /// リソースを開放する処理です。
        /// </summary>
        public void Dispose()
        {
            if (Entity != null)
            {
                // Unhooked first so later status changes on the entity no longer reach this view
                // model.
                Entity.Status.CollectionChanged -= Status_CollectionChanged;
            }

            // Disposes the synchronized properties added by IntensifyValue.
            Disposable.Dispose();
        }

        /// <summary>
        /// 表示用コードの変更通知時に、画面表示用のコードを更新する処理です。
        /// </summary>
        /// <param name="value">
        /// 表示用コードの値です。
        /// </param>
        private void ChangedRpDisplayCode(string value)
        {
            // Code and sub code changes both funnel into UpdateUIScreenDisplayCode, which in turn
            // refreshes the placeholder name.
            UpdateUIScreenDisplayCode();
        }

        /// <summary>
        /// 表示用サブコードの変更通知時に、画面表示用のコードを更新する処理です。
        /// </summary>
        /// <param name="value">
        /// 表示用サブコードの値です。
        /// </param>
        private void ChangedRpDisplaySubCode(string value)
        {
            UpdateUIScreenDisplayCode();
        }

        /// <summary>
        /// 文字列の要素の値と同期するReactivePropertySlimを作成するメソッドです
        /// </summary>
        /// <param name="element">
        /// 元となる文字列の要素
        /// </param>
        /// <returns>
        /// 要素の値と同期するReactivePropertySlim、要素が無い場合は空文字のReactivePropertySlim
        /// </returns>
        private ReactivePropertySlim<string> IntensifyValue(StringValueBaseElement? element)
        {
            // A missing element yields a standalone property holding an empty string; since it is
            // linked to nothing, it isn't added to the container.
            if (element == null) return new ReactivePropertySlim<string>(string.Empty, ReactivePropertyMode.Default);

            // The property is synchronized both ways with the element's Value and added to
            // Disposable, so Dispose ends the link. Default mode skips repeated equal values.
            return element.ToReactivePropertySlimAsSynchronized(r => r.Value, ReactivePropertyMode.Default)
                .AddTo(Disposable);
        }
    }
}
