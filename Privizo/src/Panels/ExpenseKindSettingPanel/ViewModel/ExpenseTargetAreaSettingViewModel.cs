/*
 * Edits the list of expense target areas in a window: naming, adding and deleting areas, linking
 * one area to another, and choosing the main area. RefreshLinkAreas rebuilds every area's link
 * choices whenever the list or a link changes, and a shared sentinel stands for "no link". Save
 * first validates, then compares the edited state with the expense entity. When something differs,
 * it records one undoable transaction that applies the new areas and can restore snapshots of the
 * old ones. Both Save and Close end by raising CloseWindowRequest.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Privizo.Common.Utility;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Common;
using Privizo.Core.Entities.Expenses;
using Privizo.Core.UndoRedo;
using static Privizo.Core.UndoRedo.UndoRedoHistoryAction;
using Privizo.Types;
using System.Windows;
using Privizo.Core;

namespace Privizo.Panels.ExpenseKindSettingPanel.ViewModel
{
   public class ExpenseTargetAreaSettingViewModel : BindableBase
   {
      /// <summary>
      /// A single shared sentinel for "no link", placed first in every link list. It is compared by
      /// reference and never saved, because Save turns it into a null link id.
      /// </summary>
      private static readonly AreaViewModel UnSelectedArea = new AreaViewModel(int.MinValue, "リンクしない", false);
      /// <summary>
      /// Highest area id handed out so far. AddArea increments it before assigning, so new areas
      /// get ids above every existing one.
      /// </summary>
      private int maxId;
      private readonly ExpenseEntity expense;

      /// <summary>WindowView表示Request</summary>
      public InteractionRequest<MessageBoxConfirmation> ShowMessageRequest { get; }
      /// <summary>WindowView終了Request</summary>
      public InteractionRequest<Notification> CloseWindowRequest { get; }

      /// <summary>
      /// Reactive保存コマンド
      /// </summary>
      public ReactiveCommand RcSave { get; }

      /// <summary>
      /// Reactive終了コマンド
      /// </summary>
      public ReactiveCommand RcClose { get; }

      /// <summary>
      /// Reactive経費対象領域追加コマンド
      /// </summary>
      public ReactiveCommand RcAddArea { get; }

      /// <summary>
      /// Reactive経費対象領域削除コマンド
      /// </summary>
      public ReactiveCommand RcDeleteArea { get; }

      /// <summary>一覧</summary>
      public ObservableCollection<AreaViewModel> Areas { get; }

      /// <summary>選択中の経費対象領域</summary>
      public ReactivePropertySlim<AreaViewModel> RpSelectedArea { get; }

      /// <summary>入力中のエリア</summary>
      public AreaViewModel NewArea { get; }

      /// <summary>メインの領域を自動選択するかどうか</summary>
      public ReactivePropertySlim<bool> RpIsAutoSelectMainArea { get; }

      /// <summary>選択中のメインの領域</summary>
      public ReactivePropertySlim<AreaViewModel> RpSelectedMainArea { get; }

      /// <summary>
      /// Starts from the expense's areas, their links and its main-area choice.
      /// </summary>
      public ExpenseTargetAreaSettingViewModel(ExpenseEntity expense)
      {
         this.expense = expense;
         ShowMessageRequest = new InteractionRequest<MessageBoxConfirmation>();
         CloseWindowRequest = new InteractionRequest<Notification>();
         RcSave = new ReactiveCommand().WithSubscribe(Save);
         RcClose = new ReactiveCommand().WithSubscribe(Close);
         RcAddArea = new ReactiveCommand().WithSubscribe(AddArea);
         RcDeleteArea = new ReactiveCommand().WithSubscribe(DeleteArea);

         Areas = new ObservableCollection<AreaViewModel>(expense.ExpenseTargetAreas
            .Select(x => new AreaViewModel(x, x.ExpenseTargetAreaId == expense.UserSelectMainAreaId.Value)));
         foreach (var area in Areas)
         {
            area.RpSelectedLinkArea.Value = Areas.FirstOrDefault(x => x.Id == area.Entity.LinkExpenseTargetAreaId) ?? UnSelectedArea;
         }
         maxId = Areas.Any() ? Areas.Max(x => x.Id) : 0;
         NewArea = new AreaViewModel();
         RpSelectedArea = new ReactivePropertySlim<AreaViewModel>(Areas.FirstOrDefault());
         RpIsAutoSelectMainArea = new ReactivePropertySlim<bool>(expense.IsAutoSelectMainArea.Value);
         RpSelectedMainArea = new ReactivePropertySlim<AreaViewModel>(Areas.FirstOrDefault(x => x.RpIsMainArea.Value) ?? Areas.FirstOrDefault());
         RpSelectedMainArea.PropertyChanged += RpSelectedMainArea_PropertyChanged;
         RefreshLinkAreas();
      }
      /// <summary>
      /// Returns true only when every listed area has a name. A pending name in NewArea first
      /// prompts the user to add it, and the first unnamed area is then selected and reported.
      /// </summary>
      public bool Validate()
      {
         (AreaViewModel, string) newAreaCheck = (null, null);
         if (!string.IsNullOrEmpty(this.NewArea.RpName.Value))
         {
            var confirmation = new MessageBoxConfirmation
            {
               Title = "確認",
               Content = $"入力中の{this.NewArea.RpName.Value}はまだ追加されていません。\n追加しますか？",
               Button = MessageBoxButton.YesNo
            };
            ShowMessageRequest.Raise(confirmation, x =>
            {
               if (x.Confirmed)
               {
                  AddArea();
               }
            });
         }

         // Only the first area with an empty name is selected and reported, even if several are
         // blank.
         newAreaCheck = (Areas.FirstOrDefault(x => string.IsNullOrEmpty(x.RpName.Value)), $"名称を入力してください。");

         if (newAreaCheck.Item1 != null)
         {
            RpSelectedArea.Value = newAreaCheck.Item1;
            ShowMessageRequest.Raise(new MessageBoxConfirmation { Content = newAreaCheck.Item2 });
            return false;
         }

         return true;
      }
      /// <summary>
      /// Reports whether anything differs from the expense entity: the auto-select flag, the main
      /// area id, the area count, or any area's name or link.
      /// </summary>
      public bool IsChange()
      {
         if (expense.IsAutoSelectMainArea.Value != RpIsAutoSelectMainArea.Value
            || expense.UserSelectMainAreaId.Value != RpSelectedMainArea.Value.Id)
         {
            return true;
         }
         // Equal counts plus a matching id for every edited area rule out additions and deletions,
         // so the loop only has to check names and links.
         if (Areas.Count() != expense.ExpenseTargetAreas.Count()) { return true; }
         foreach (var area in Areas)
         {
            var beforeArea = expense.ExpenseTargetAreas.FirstOrDefault(x => x.ExpenseTargetAreaId == area.Id);
            if (beforeArea != null)
            {

               if (beforeArea.ExpenseTargetAreaName != area.RpName.Value) { return true; }
               // A link has changed if it was set and is now "no link", was unset and is now set,
               // or both are set with different ids. For example, a stored link of 3 against a
               // selection with Id 5 returns true.
               if (beforeArea.LinkExpenseTargetAreaId != null && area.RpSelectedLinkArea.Value == UnSelectedArea || 
                  beforeArea.LinkExpenseTargetAreaId == null && area.RpSelectedLinkArea.Value != UnSelectedArea ||
                  beforeArea.LinkExpenseTargetAreaId != null && area.RpSelectedLinkArea.Value != UnSelectedArea && beforeArea.LinkExpenseTargetAreaId != area.RpSelectedLinkArea.Value?.Id)
               {
                  return true;
               }
            }
            else { return true; }
         }
         return false;
      }
      /// <summary>
      /// Order matters: validation can still add a pending area, and an unchanged state just closes
      /// the window without touching the undo history.
      /// </summary>
      public void Save()
      {
         if (!Validate()) { return; }
         if (!IsChange())
         {
            CloseWindowRequest.Raise(new Notification { Content = true });
            return;
         }

         var ids = UndoRedo.StartTransactionMode();

         // Entities are built before the snapshots are taken. The sentinel or a null selection
         // becomes a null link id.
         var areas = this.Areas.Select(x =>
         {
            var linkValue = x.RpSelectedLinkArea.Value != UnSelectedArea ? x.RpSelectedLinkArea.Value?.Id : (int?)null;
            return expense.CreateExpenseTargetArea(x.Id, x.RpName.Value, string.Empty, linkValue, x.Entity);
         }).ToArray();

         // Clones the current values so the undo action restores them even after the redo action
         // replaces them.
         var beforeCombinedAreaValue = expense.CombinedArea.Clone();
         var beforeExpenseTargetAreasValue = expense.ExpenseTargetAreas.Clone();
         var beforeIsAutoSelectMainArea = expense.IsAutoSelectMainArea.Clone();
         var beforeUserSelectMainAreaId = expense.UserSelectMainAreaId.Clone();
         // The first action applies the new areas and the second restores the clones. The first
         // reads RpIsAutoSelectMainArea and RpSelectedMainArea when it runs rather than capturing
         // them here.
         UndoRedo.AddUndo(new RecordableAction(() =>
         {
            expense.SetExpenseTargetAreas(expense.CombinedArea, areas, RpIsAutoSelectMainArea.Value,
               RpSelectedMainArea.Value.Id, CoreContext.StackManager, true);

         }), new RecordableAction(() =>
         {
            expense.SetExpenseTargetAreas(beforeCombinedAreaValue, beforeExpenseTargetAreasValue, beforeIsAutoSelectMainArea.Value,
               beforeUserSelectMainAreaId.Value, CoreContext.StackManager, true);
         }), AddUndoStackReasonType.None, null);
         // Closes the transaction opened above, grouping the recorded actions under the
         // ExpenseTargetArea reason and the expense document view.
         UndoRedo.ExitTransactionMode(ids, AddUndoStackReasonType.ExpenseTargetArea, new Core.UndoRedo.UndoRedoStackView(CoreContext.Construction.DocumentViewType.DocumentViewType.Value, Privizo.Types.DocumentViewType.Expense, null, null, null, null));

         CloseWindowRequest.Raise(new Notification { Content = true });
      }
      /// <summary>
      /// Raises with null content, whereas Save raises with true.
      /// </summary>
      private void Close()
      {
         this.CloseWindowRequest.Raise(null);
      }
      private void AddArea()
      {
         var col = new AreaViewModel(this.NewArea.Id, this.NewArea.RpName.Value, this.NewArea.RpIsMainArea.Value);
         col.RpSelectedLinkArea.Value = this.NewArea.RpSelectedLinkArea.Value;
         this.Areas.Add(col);
         this.RpSelectedArea.Value = col;
         // The id is assigned after the copy is added and selected, but before RefreshLinkAreas,
         // so the link lists already use the new id. With maxId 5, the new area gets 6.
         col.Id = ++maxId;
         this.RefreshLinkAreas();
         this.NewArea.Clear();
      }
      private void DeleteArea()
      {
         // At least one area must always remain.
         if (this.Areas.Count() == 1)
         {
            this.ShowMessageRequest.Raise(new MessageBoxConfirmation { Content = "経費対象領域を全て削除することはできません。" });
            return;
         }
         // When the main area is deleted, the first other area in the list becomes the main area,
         // which also updates every RpIsMainArea flag.
         if (this.RpSelectedArea.Value.Id == this.RpSelectedMainArea.Value.Id)
         {
            this.RpSelectedMainArea.Value = this.Areas.First(x => x.Id != this.RpSelectedArea.Value.Id);
         }
         this.Areas.Remove(this.RpSelectedArea.Value);
         this.RefreshLinkAreas();
      }
      private void RpSelectedLinkArea_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         RefreshLinkAreas();
      }
      /// <summary>
      /// Rebuilds the link choices for each area as "no link" plus fresh copies of the other areas
      /// that are not linked themselves. As a result, an area can never link to itself or to an
      /// area that is already linked.
      /// </summary>
      private void RefreshLinkAreas()
      {
         AreaViewModel createSelector(AreaViewModel c)
         {
            return new AreaViewModel(c);
         }
         foreach (var area in this.Areas)
         {
            var selectedArea = area.RpSelectedLinkArea.Value;
            // The handler is detached while the list and selection are replaced, so setting the
            // value does not re-enter this method. It is attached again at the end of the loop.
            area.RpSelectedLinkArea.PropertyChanged -= RpSelectedLinkArea_PropertyChanged;
            area.LinkAreas.Clear();
            area.LinkAreas.Add(UnSelectedArea);
            area.LinkAreas.AddRange(this.Areas.Where(x => (x.RpSelectedLinkArea.Value == null || x.RpSelectedLinkArea.Value == UnSelectedArea) && x.Id != area.Id).Select(createSelector));
            // Options are new objects, so the previous choice is matched by Id. If it is no longer
            // offered, the area falls back to "no link".
            if (selectedArea != null && area.LinkAreas.Any(x => x.Id == selectedArea.Id))
            {
               area.RpSelectedLinkArea.Value = area.LinkAreas.FirstOrDefault(x => x.Id == selectedArea.Id) ?? UnSelectedArea;
            }
            else
            {
               area.RpSelectedLinkArea.Value = UnSelectedArea;
            }
            area.RpSelectedLinkArea.PropertyChanged += RpSelectedLinkArea_PropertyChanged;
         }
         this.NewArea.LinkAreas.Clear();
         this.NewArea.LinkAreas.Add(UnSelectedArea);
         // After the loop every area holds a non-null selection, so this keeps only areas without
         // a link.
         this.NewArea.LinkAreas.AddRange(this.Areas.Where(x => x.RpSelectedLinkArea.Value == UnSelectedArea).Select(createSelector));
         // Defaults the new area's link to the first real candidate rather than the "no link"
         // sentinel.
         this.NewArea.RpSelectedLinkArea.Value = this.NewArea.LinkAreas.First(x => x != UnSelectedArea);
      }
      /// <summary>
      /// Keeps the flags consistent: only the area whose Id equals the selected main area's Id ends
      /// up true.
      /// </summary>
      private void RpSelectedMainArea_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         foreach (var area in this.Areas)
         {
            area.RpIsMainArea.Value = area.Id == this.RpSelectedMainArea.Value.Id;
         }
      }
   }
}
