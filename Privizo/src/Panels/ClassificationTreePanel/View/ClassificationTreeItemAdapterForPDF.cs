/*
 * Controls drag and drop for the classification tree: items can be dragged out, but the tree never
 * accepts a drop. Starting a drag closes all popups and raises the app-wide dragging flag, and
 * completing the drag lowers it again, so the two overrides must stay paired. When a drag begins,
 * the data object is filled with the dragged tree view models and, for a single item, its name as
 * text. The effect offered is always Move, while drag-over and drop both report no effect, so the
 * tree never shows a drop target.
 */
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Controls.Grids;
using ActiproSoftware.Windows.Input;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Privizo.Panels.ClassificationTreePanel.View
{
    public class ClassificationTreeItemAdapterForPDF : TreeListBoxItemAdapter
    {
        // ドラッグ開始
        public override void OnDragStart(InputPointerEventArgs e, TreeListBox sourceControl, DataObject dataObject, DragDropEffects allowedEffects)
        {
            Common.DocumentManager.CloseAllPopups();
            // The flag is set before calling the base so it is already true while the drag runs;
            // OnDragComplete resets it to false whatever effect the drag ended with.
            App.RpIsDragging.Value = true;

            base.OnDragStart(e, sourceControl, dataObject, allowedEffects);
        }

        // ドラッグ終了
        public override void OnDragComplete(InputPointerEventArgs e, TreeListBox sourceControl, DataObject dataObject, DragDropEffects effect)
        {
            App.RpIsDragging.Value = false;
            base.OnDragComplete(e, sourceControl, dataObject, effect);
        }

        /// <summary>
        /// ドラッグ中のデータを初期化します。
        /// </summary>
        /// <returns>
        /// - None     ドラッグを開始しない
        /// - Copy     コピー
        /// - Move     移動
        /// - Link     参照
        /// </returns>
        public override DragDropEffects InitializeDataObject(TreeListBox sourceControl, IDataObject dataObject, IEnumerable<object> items)
        {
            if (sourceControl == null)
                throw new ArgumentNullException();
            if (dataObject == null)
                throw new ArgumentNullException();
            if (items == null)
                throw new ArgumentNullException();

            // Items that are not ClassificationTreeItemViewModel are skipped, and if none remain
            // the Actipro items format is not set at all.
            var targetItems = new List<ViewModel.ClassificationTreeItemViewModel>();
            foreach (var item in items)
            {
                var obj = item as ViewModel.ClassificationTreeItemViewModel;
                if (obj != null)
                    targetItems.Add(obj);
            }
            if (targetItems.Any())
            {
                dataObject.SetData("ActiproSoftware.TreeListBox.Items", targetItems);
            }

            // 単一選択の場合
            if (items.Count() == 1)
            {
                // というより、 Name プロパティが存在する項目
                //  ※カテゴリを単一選択した場合は dataFormat.Text にカテゴリ名が入れられます。
                var item = items.First() as ViewModel.ClassificationTreeItemViewModel;
                // The count above includes every dragged item, not only view models, so a single
                // item of another type reaches here, the cast yields null and no text is set.
                if (item != null)
                {
                    dataObject.SetData(DataFormats.Text, item.RpName.Value);
                }
            }

            // Move is returned even when no view model was found, so the drag still starts.
            return DragDropEffects.Move;
        }

        /// <summary>
        /// ドラッグ中の処理を行います。
        /// </summary>
        /// <returns>
        /// ドロップ領域（常に None：ドロップを許可しない）
        /// </returns>
        public override TreeItemDropArea OnDragOver(DragEventArgs e, TreeListBox targetControl, object targetItem, TreeItemDropArea dropArea)
        {
            // ドロップを許可しない
            e.Effects = DragDropEffects.None;
            // Returning None marks no drop area on any item, which together with OnDrop keeps the
            // tree from receiving drops.
            return TreeItemDropArea.None;
        }

        /// <summary>
        /// ドロップ時の処理を行います。
        /// </summary>
        /// <param name="e">ドラッグ イベントのデータ</param>
        /// <param name="targetControl">ドロップを受け取るコントロール</param>
        /// <param name="targetItem">ドロップ位置にあるアイテム</param>
        /// <param name="dropArea">ドロップ場所</param>
        public override void OnDrop(DragEventArgs e, TreeListBox targetControl, object targetItem, TreeItemDropArea dropArea)
        {
            // ドロップを許可しない
            e.Effects = DragDropEffects.None;
        }

    }
}
