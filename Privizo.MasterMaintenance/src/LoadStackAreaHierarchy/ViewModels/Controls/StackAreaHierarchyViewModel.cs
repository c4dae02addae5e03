/*
 * One tree node built from a hierarchy entity, exposing a display label, expand and selection
 * flags, and its child nodes. Children are assigned by the caller after construction.
 */
using System.Collections.Generic;
using Reactive.Bindings;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MasterMaintenance.Pages.LoadStackAreaHierarchy.ViewModels.Controls
{
    /// <summary>
    /// Stackリージョン階層パス用ViewModelクラス
    /// 階層パスを画面に表示するための情報を保持する。
    /// また、選択された情報を保持する。
    /// </summary>
    internal class StackAreaHierarchyViewModel
    {
        public List<StackAreaHierarchyViewModel> Children { get; set; }
        /// <summary>
        /// Builds a new ReactiveProperty on every read. For example, code "A01", name "Zone" and
        /// type 1 give "A01：Zone：＊", and any other type gives "－".
        /// </summary>
        public ReactiveProperty<string> DisplayName => new ReactiveProperty<string>($"{StackAreaCode}：{StackAreaName}：{(StackAreaType == 1 ? @"＊" : @"－")}");
        public ReactiveProperty<bool> IsExpanded { get; set; } = new ReactiveProperty<bool>();
        public ReactiveProperty<bool> IsSelected { get; set; } = new ReactiveProperty<bool>();

        private string StackAreaCode { get; set; }
        private string StackAreaName { get; set; }
        private int StackAreaType { get; set; }

        /// <summary>
        /// Copies only code, name and type from the entity, and leaves Children null until the
        /// caller sets it.
        /// </summary>
        public StackAreaHierarchyViewModel(StackAreaHierarchyExtensionDBEntity entity)
        {
            StackAreaCode = entity.StackAreaCode;
            StackAreaName = entity.StackAreaName;
            StackAreaType = entity.StackAreaType;
        }
    }
}
