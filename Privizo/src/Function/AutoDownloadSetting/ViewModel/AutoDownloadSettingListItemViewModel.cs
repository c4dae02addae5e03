/*
 * Models one node in the tree of clients and unit-price districts chosen for automatic download.
 * The add and remove commands set this node's registered flag and then, recursively, the flag of
 * every descendant. A node built with a parent watches its own flag and recomputes the parent from
 * all of that parent's children. A parent's change then reaches its own parent the same way, so
 * state climbs the whole chain. The caller fills Children after construction, and Dispose detaches
 * the watcher.
 */
using System.Linq;

namespace Privizo.Function.AutoDownloadSetting.ViewModel
{
    /// <summary>
    /// リスト表示用ViewModel
    /// </summary>
    public class AutoDownloadSettingListItemViewModel : Function.Common.ViewModel.ListItemViewModel, System.IDisposable
    {
        /// <summary>
        /// 追加ボタンクリックコマンド
        /// </summary>
        public Reactive.Bindings.ReactiveCommand RcAdd { get; } = new Reactive.Bindings.ReactiveCommand();

        /// <summary>
        /// 除外ボタンクリックコマンド
        /// </summary>
        public Reactive.Bindings.ReactiveCommand RcRemove { get; } = new Reactive.Bindings.ReactiveCommand();

        /// <summary>
        /// 単価区パターンの場合のみ利用する。0の場合は区分1、1の場合は区分2、2の場合は区分3
        /// </summary>
        public short ProjectKindCode { get; }

        /// <summary>
        /// 親階層の要素
        /// </summary>
        public AutoDownloadSettingListItemViewModel Parent { get; }

        /// <summary>
        /// 子階層の要素
        /// </summary>
        public System.Collections.Generic.List<AutoDownloadSettingListItemViewModel> Children { get; } = new System.Collections.Generic.List<AutoDownloadSettingListItemViewModel>();

        /// <summary>
        /// 登録済かどうか
        /// </summary>
        public Reactive.Bindings.ReactiveProperty<bool> IsRegistered { get; } = new Reactive.Bindings.ReactiveProperty<bool>();

        /// <summary>
        /// 通常のリスト要素
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public AutoDownloadSettingListItemViewModel(string key, string value, short projectKindCode) : base(key, value)
        {
            // This constructor sets no parent and attaches no watcher, so the node suits a root
            // whose changes need not travel upward.
            RcAdd.Subscribe(AddButtonClicked);
            RcRemove.Subscribe(RemoveButtonClicked);
            ProjectKindCode = projectKindCode;
        }

        /// <summary>
        /// A client node attaches its watcher so that any change to its flag recomputes the
        /// parent's state.
        /// </summary>
        public AutoDownloadSettingListItemViewModel(Privizo.WebAPI.Entities.Licenses.OrdererEntity ordererEntity, AutoDownloadSettingListItemViewModel parent, short projectKindCode) : base(ordererEntity.OrdererCode, ordererEntity.OrdererName)
        {
            RcAdd.Subscribe(AddButtonClicked);
            RcRemove.Subscribe(RemoveButtonClicked);
            ProjectKindCode = projectKindCode;
            Parent = parent;
            IsRegistered.PropertyChanged += IsRegistered_PropertyChanged;
        }

        public AutoDownloadSettingListItemViewModel(Privizo.WebAPI.Entities.Licenses.UnitPriceDistrictEntity unitPriceDistrictEntity, AutoDownloadSettingListItemViewModel parent, short projectKindCode, bool isRegistered) : base(unitPriceDistrictEntity.UnitPriceDistrictCode, unitPriceDistrictEntity.UnitPriceDistrictName)
        {
            // The initial value is assigned before the watcher is attached below, so building the
            // node never changes the parent's state.
            IsRegistered.Value = isRegistered;
            RcAdd.Subscribe(AddButtonClicked);
            RcRemove.Subscribe(RemoveButtonClicked);
            ProjectKindCode = projectKindCode;
            Parent = parent;
            IsRegistered.PropertyChanged += IsRegistered_PropertyChanged;
        }

        private void IsRegistered_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (Parent != null)
            {
                // The parent counts as registered only when no child is unregistered. For example,
                // if two of three districts are registered, registering the third sets the parent
                // true. Removing any one sets it false again.
                if (!Parent.Children.Any(x => x.IsRegistered.Value == false))
                {
                    Parent.IsRegistered.Value = true;
                }
                else
                {
                    Parent.IsRegistered.Value = false;
                }
            }
        }

        /// <summary>
        /// メソッド呼び出し時に追加する
        /// </summary>
        private void AddButtonClicked()
        {
            // Setting this node first updates its parent through its watcher. The loop then pushes
            // the same value down to every descendant.
            this.IsRegistered.Value = true;
            ChangeAllChildrenRegistered(this, true);
        }

        /// <summary>
        /// メソッド呼び出し時に除外する
        /// </summary>
        private void RemoveButtonClicked()
        {
            this.IsRegistered.Value = false;
            ChangeAllChildrenRegistered(this, false);
        }

        /// <summary>
        /// 全ての子を追加済状態を切り替える
        /// </summary>
        /// <param name="target"></param>
        /// <param name="isRegistered"></param>
        private void ChangeAllChildrenRegistered(AutoDownloadSettingListItemViewModel target, bool isRegistered)
        {
            // The loop recurses into each child that has children of its own. Adding a client
            // therefore also registers all of its districts.
            foreach (var child in target.Children)
            {
                child.IsRegistered.PropertyChanged -= IsRegistered_PropertyChanged;
                child.IsRegistered.Value = isRegistered;
                if (child.Children.Any())
                {
                    ChangeAllChildrenRegistered(child, isRegistered);
                }
                child.IsRegistered.PropertyChanged += IsRegistered_PropertyChanged;
            }
        }

        /// <summary>
        /// Removing a handler that was never attached, as on a root node, does nothing.
        /// </summary>
        public void Dispose()
        {
            IsRegistered.PropertyChanged -= IsRegistered_PropertyChanged;
        }
    }
}
