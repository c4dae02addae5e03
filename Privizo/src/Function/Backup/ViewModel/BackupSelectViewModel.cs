/*
 * Builds the backup list offered for selection and tracks whether one has been picked. Initialize
 * wraps every saved backup record and orders the list newest first. ChangeSelectedBackupFile turns
 * the new selection into the picked flag.
 */
using System.Linq;

namespace Privizo.Function.Backup.ViewModel
{
    public class BackupSelectViewModel : Prism.Mvvm.BindableBase
    {
        /// <summary>
        /// 対象ファイルリスト
        /// </summary>
        public Reactive.Bindings.ReactivePropertySlim<System.Collections.Generic.IEnumerable<BackupInfoViewModel>> RpBackupFiles { get; }

        /// <summary>
        /// 選択中のファイル
        /// </summary>
        public Reactive.Bindings.ReactivePropertySlim<BackupInfoViewModel> RpSelectedBackupFile { get; }

        /// <summary>
        /// バックアップファイルを選択済かどうか
        /// </summary>
        public Reactive.Bindings.ReactivePropertySlim<bool> RpSelecteItem { get; }
        
        public BackupSelectViewModel()
        {
            RpBackupFiles = new Reactive.Bindings.ReactivePropertySlim<System.Collections.Generic.IEnumerable<BackupInfoViewModel>>();
            RpSelectedBackupFile = new Reactive.Bindings.ReactivePropertySlim<BackupInfoViewModel>();
            RpSelecteItem = new Reactive.Bindings.ReactivePropertySlim<bool>();
            System.ObservableExtensions.Subscribe(RpSelectedBackupFile, ChangeSelectedBackupFile);
            Initialize();
        }

        private void Initialize()
        {
            // ToArray runs the wrapping and sorting once, so the view does not repeat them each
            // time it enumerates the list.
            RpBackupFiles.Value = Privizo.Files.BackupFile.GetAllBackupInfo().Select(x => new BackupInfoViewModel(x)).OrderByDescending(x => x.RpUpdateDate.Value).ToArray();
        }

        private void ChangeSelectedBackupFile(BackupInfoViewModel newItem)
        {
            // A null item means the selection was cleared, so the flag goes back to false.
            RpSelecteItem.Value = (newItem != null);
        }
    }
}
