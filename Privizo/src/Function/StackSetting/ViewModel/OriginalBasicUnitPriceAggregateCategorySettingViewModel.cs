/*
 * Maintains the user's own base unit price categories: it loads them from the local database into
 * an observable list, lets entries be added with newly numbered codes and removed, and writes the
 * whole list back in one bulk call. Additions are tracked in RegistTargetList and removals in
 * DeleteCodeList. These lists, and any change to a stored row's name or type, decide whether a
 * save is needed; the lists decide which rows are inserted, updated or deleted. Both are emptied
 * only after a successful write. After saving, the current construction is notified, the original
 * base unit price data is rebuilt and the main window's selection tree is redrawn.
 */
using System.Reactive.Linq;
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using Prism.Interactivity.InteractionRequest;
using Reactive.Bindings;
using Privizo.Common;
using Privizo.Core;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Entities.Master.BasicUnitPriceAggregates;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBLibraries;
using Privizo.Types;
using Privizo.Model.OriginalBasicUnitPrice;
using Privizo.Common.Utility;

namespace Privizo.Function.StackSetting.ViewModel
{
    /// <summary>
    /// オリジナル基礎単価分類設定の入力制御
    /// </summary>
    public class OriginalBasicUnitPriceAggregateCategorySettingViewModel : AbstractSettingViewModel
    {
        #region プロパティ

        /// <summary>
        /// ビューに表示するタイトル名称
        /// </summary>
        public override string Title => "オリジナル基礎単価分類";

        /// <summary>
        /// ビュー通知（表示を要求）
        /// </summary>
        public InteractionRequest<MessageBoxConfirmation> ShowMessageRequest { get; }

        /// <summary>
        /// 単価種類リスト
        /// </summary>
        public static IList<BasicUnitPriceType> BasicUnitPriceTypes { get; } =
            new List<BasicUnitPriceType>
            {
                BasicUnitPriceType.BasicUnitPrice,
                BasicUnitPriceType.Material,
                BasicUnitPriceType.LaborCost,
                BasicUnitPriceType.RentMachine,
                BasicUnitPriceType.RentMaterial,
                BasicUnitPriceType.MachineLoss,
                BasicUnitPriceType.Loss
            };

        /// <summary>
        /// 追加ボタンのコマンド
        /// </summary>
        public ReactiveCommand RcAddCategory { get; }

        /// <summary>
        /// 削除ボタンのコマンド
        /// </summary>
        public ReactiveCommand RcDeleteCategory { get; }

        /// <summary>
        /// 追加ボタンによって新規登録予定の分類情報リスト。
        /// </summary>
        /// <remarks>
        /// 同リストの中でも削除されるものはDB登録時に除外される。
        /// </remarks>
        public List<CategoryViewModel> RegistTargetList { get; } = new List<CategoryViewModel>();

        /// <summary>
        /// 削除ボタンによって削除予定の分類情報コードリスト。
        /// </summary>
        public List<string> DeleteCodeList { get; } = new List<string>();

        /// <summary>
        /// 現在の工事情報への紐付け
        /// </summary>
        private ConstructionEntity Construction => App.RpConstructionManager.Value.Construction;

        /// <summary>
        /// オリジナル基礎単価情報一覧。
        /// </summary>
        public ObservableCollection<CategoryViewModel> Categories { get; } = new ObservableCollection<CategoryViewModel>();

        /// <summary>
        /// 現在リスト選択している分類情報
        /// </summary>
        public ReactiveProperty<CategoryViewModel> RpSelectedCategory { get; }

        /// <summary>
        /// 新規追加投入する入力フォーム情報
        /// </summary>
        public CategoryViewModel NewCategory { get; }

        /// <summary>
        /// エラーメッセージ
        /// </summary>
        public ReactiveProperty<string> RpErrorMessage { get; } = new ReactiveProperty<string>();

        #endregion

        #region メソッド

        #region 各種初期化

        public OriginalBasicUnitPriceAggregateCategorySettingViewModel()
        {
            ShowMessageRequest = new InteractionRequest<MessageBoxConfirmation>();
            RpSelectedCategory = new ReactiveProperty<CategoryViewModel>();
            NewCategory = new CategoryViewModel();
            NewCategory.RpBasicUnitPriceType.Value = BasicUnitPriceTypes.First();
            RcAddCategory = new ReactiveCommand().WithSubscribe(AddCategory);
            // Deletion acts on the selected category, so it needs one.
            RcDeleteCategory = RpSelectedCategory.Select(x => x != null).ToReactiveCommand().WithSubscribe(DeleteCategory);
        }

        /// <summary>
        /// 初期化の個別処理を実装する。
        /// </summary>
        protected override void InitializeInternal()
        {
            // Each stored row is turned into an entity that keeps its code, name, price type and
            // display order, and is then wrapped in a CategoryViewModel; the database library is
            // disposed when the block ends.
            using (var db = new OriginalBasicUnitPriceCategoryDBLibrary())
            {
                // オリジナル基礎単価分類情報を取得
                var categories = db.SelectOriginal()
                    .Select(x => new BasicUnitPriceAggregateItemEntity(x.BasicUnitPriceAggregateCategoryCode,
                        x.BasicUnitPriceAggregateCategoryName,
                        x.BasicUnitPriceType,
                        x.DisplayOrder))
                    .ToArray();

                // ビューモデルに反映
                Categories.AddRange(categories.Select(x => new CategoryViewModel(x)));
            }
        }

        #endregion

        #region バリデーション

        public override bool Validate()
        {
            // A non-empty name in the input form means a category was typed but never added. The
            // confirmation callback adds it only when the user answers yes.
            if (!string.IsNullOrEmpty(NewCategory.RpName.Value))
            {
                // 未入力で放置されている入力フォームの入力値に警告を出す
                var message = new MessageBoxConfirmation
                {
                    Content = $"入力中の{NewCategory.RpName.Value}はまだ追加されていません。\n追加しますか？",
                    Button = MessageBoxButton.YesNo
                };
                ShowMessageRequest.Raise(message, x =>
                {
                    if (x.Confirmed)
                    {
                        AddCategory();
                    }
                });
            }

            // Validation stops at the first category whose own Validate returns a message: that
            // message is shown and false is returned, so later categories are not checked.
            foreach (var category in Categories)
            {
                var validateMessage = category.Validate();
                if (!string.IsNullOrEmpty(validateMessage))
                {
                    RpErrorMessage.Value = validateMessage;
                    return false;
                }
            }

            // Reaching this point means every category passed, so any earlier error text is
            // cleared.
            RpErrorMessage.Value = null;
            return true;
        }

        #endregion

        #region 保存処理

        /// <summary>
        /// 保存対象の情報があるか事前判定する。
        /// </summary>
        /// <returns></returns>
        public override bool IsUpdateTarget()
        {
            // Pending additions or deletions count as changes here, as does any category whose
            // name or price type differs from the stored row.
            if (RegistTargetList.Any() || DeleteCodeList.Any())
            {
                return true;
            }

            using (var db = new OriginalBasicUnitPriceCategoryDBLibrary())
            {
                var stored = db.SelectOriginal().ToArray();
                return Categories.Any(category => !stored.Any(x =>
                    x.BasicUnitPriceAggregateCategoryCode == category.AggregateCategoryCode
                    && x.BasicUnitPriceAggregateCategoryName == category.RpName.Value
                    && x.BasicUnitPriceType == category.RpBasicUnitPriceType.Value));
            }
        }

        /// <summary>
        /// 設定情報を保存する。
        /// </summary>
        public override void Save()
        {
            var registList = new List<BasicUnitPriceAggregateDBEntity>();
            var updateList = new List<BasicUnitPriceAggregateDBEntity>();

            // Every category on screen is written back, not only the changed ones, so edits to
            // existing rows are saved as updates.
            if (Categories.Count > 0)
            {
                // 画面上にある分類情報をそのまま再設定する
                foreach (var category in Categories)
                {
                    // DisplayOrder is derived from the number resolved out of the category code,
                    // so a category's position follows its code.
                    var dbEntity = new BasicUnitPriceAggregateDBEntity
                    {
                        BasicUnitPriceAggregateCategoryCode = category.AggregateCategoryCode,
                        BasicUnitPriceAggregateCategoryName = category.RpName.Value,
                        BasicUnitPriceType = category.RpBasicUnitPriceType.Value,
                        DisplayOrder = OriginalBasicUnitPriceDBManager.ResolveOriginalCategoryCodeNumber(category.AggregateCategoryCode)
                    };

                    // Membership in RegistTargetList decides insert versus update. A category that
                    // was added and then deleted in the same session has already left both lists,
                    // so it is neither inserted nor deleted.
                    if (RegistTargetList.Contains(category))
                    {
                        registList.Add(dbEntity);
                    }
                    else
                    {
                        updateList.Add(dbEntity);
                    }
                }
            }

            // If the bulk write fails, the DB0006 message is shown over the main window and a new
            // exception is thrown. The pending lists are then kept and the notifications below are
            // skipped.
            try
            {
                // 登録/更新/削除は公式DBに影響あり
                OriginalBasicUnitPriceDBManager.OriginalCategoryBulkUpdate(registList, updateList, DeleteCodeList.OfType<string>());
            }
            catch
            {
                MessageBox.Show(App.PrivizoMainWindow, Privizo.Properties.ErrorMessageResource.DB0006);
                throw new System.Exception();
            }

            // Clearing happens only after a successful write, so IsUpdateTarget stays false until
            // the next add, delete or edit of a stored row.
            RegistTargetList.Clear();
            DeleteCodeList.Clear();

            // 工事情報の変更通知
            Construction.UserBasicUnitPriceAggregatesChangedInvoke();            

            // 単価情報の再作成通知
            CoreContext.Construction.BasicUnitPriceAccessor.RecreateOriginalBasicUnitPriceData();

            // メインビューの再描画
            App.PrivizoMainWindow.RefreshPanelKisoTankaSentakuRootHierarchy();
        }

        #endregion

        #region 分類情報の追加/削除

        /// <summary>
        /// 分類情報の追加処理
        /// </summary>
        private void AddCategory()
        {
            // The new code is one past the highest number resolved from the codes added this
            // session. For example, pending codes numbered 3 and 5 give 6. With nothing pending,
            // the manager's new display order is used as the number instead.
            var category = NewCategory.Clone();

            // 新規登録分でコードリストを作る
            var codes = RegistTargetList
                .Select(x => x.AggregateCategoryCode)
                .OfType<string>();

            // 採番しなおし
            category.AggregateCategoryCode =
                OriginalBasicUnitPriceDBManager.CreateOriginalCategoryCode(
                codes.Any()
                    ? codes.Max(x => OriginalBasicUnitPriceDBManager.ResolveOriginalCategoryCodeNumber(x)) + 1
                    : OriginalBasicUnitPriceDBManager.GetOriginalCategoryNewDisplayOrder());
            
            // The entry is shown, recorded as a pending insert and selected, so an immediate
            // delete removes it through the pending-insert path.
            Categories.Add(category);
            RegistTargetList.Add(category);
            RpSelectedCategory.Value = category;
            RpErrorMessage.Value = string.Empty;

            // 次入力に備え、入力欄をそれっぽくしておく
            NewCategory.RpName.Value = string.Empty;
            // Emptying the name means Validate no longer offers to add it, and the type falls back
            // to BasicUnitPrice, the first entry of BasicUnitPriceTypes.
            NewCategory.RpBasicUnitPriceType.Value = BasicUnitPriceTypes.First();
            NewCategory.AggregateCategoryCode = null;
        }

        /// <summary>
        /// 分類情報の削除処理
        /// </summary>
        private void DeleteCategory()
        {
            // Deletion always acts on the currently selected category.
            var category = RpSelectedCategory.Value;

            // 今回の追加リストに存在しているものは即削除
            if (RegistTargetList.Contains(category))
            {
                // Entries still pending insert were never written to the database, so they are
                // dropped from both lists without usage checks and no code is queued for deletion.
                RpErrorMessage.Value = string.Empty;
                RegistTargetList.Remove(category);
                Categories.Remove(category);
            }
            else
            {
                // 積上情報と紐づいているものは削除できない
                foreach (var stack in Construction.StackNodes.Select(x => x.Stack).OfType<StackEntity>())
                {
                    // A category is protected when any stack entry in the current construction
                    // that implements IBasicUnitPriceCore refers to its code. The first match sets
                    // the message and leaves the category in place.
                    if (stack is IBasicUnitPriceCore basicUnitPriceCore && basicUnitPriceCore.AggregateCategoryCode.Value == category.AggregateCategoryCode)
                    {
                        RpErrorMessage.Value = "この分類は積上に使用されているため削除できません。";
                        return;
                    }
                }
                
                // As a second check, the hierarchy node for the category code is looked up, and
                // deletion is refused if any original base unit price is stored under that node.
                using (var dbHierarchy = new OriginalBasicUnitPriceHierarchyDBLibrary())
                using (var dbUnitPrice = new OriginalBasicUnitPriceListDBLibrary())
                {
                    // 分類に紐づいたオリジナル基礎単価がDBに存在するものは削除できない
                    var node = dbHierarchy.SelectFromCategoryCode(category.AggregateCategoryCode).Node;
                    if (dbUnitPrice.Select(node).Count() > 0)
                    {
                        RpErrorMessage.Value = "この分類に紐づいたオリジナル基礎単価がDBに登録されているため削除できません。";
                        return;
                    }

                    // 削除リストに登録
                    RpErrorMessage.Value = string.Empty;
                    // Passing both checks removes the category from the screen and queues its
                    // code; the database row is deleted only at Save.
                    Categories.Remove(category);
                    DeleteCodeList.Add(category.AggregateCategoryCode);
                }
            }
        }
        #endregion

        #endregion
    }
}
