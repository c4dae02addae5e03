/*
 * Holds one saved backup's details for display, each in its own observable property so bound views
 * see later changes. The entity constructor passes the entity's five values to the value-by-value
 * constructor, which copies them into the properties.
 */
namespace Privizo.Function.Backup.ViewModel
{
    public class BackupInfoViewModel : Prism.Mvvm.BindableBase
    {
        /// <summary>
        /// ファイルパス
        /// </summary>
        public Reactive.Bindings.ReactivePropertySlim<string> RpFilePath { get; set; }
            = new Reactive.Bindings.ReactivePropertySlim<string>();

        /// <summary>
        /// ファイルパス
        /// </summary>
        public Reactive.Bindings.ReactivePropertySlim<string> RpBackupFilePath { get; set; }
            = new Reactive.Bindings.ReactivePropertySlim<string>();

        /// <summary>
        /// 備考
        /// </summary>
        public Reactive.Bindings.ReactivePropertySlim<string> RpBackupReason { get; set; }
            = new Reactive.Bindings.ReactivePropertySlim<string>();

        /// <summary>
        /// 工事名
        /// </summary>
        public Reactive.Bindings.ReactivePropertySlim<string> RpConstructionName { get; set; }
            = new Reactive.Bindings.ReactivePropertySlim<string>();
        
        /// <summary>
        /// 更新日
        /// </summary>
        public Reactive.Bindings.ReactivePropertySlim<System.DateTime> RpUpdateDate { get; set; }
            = new Reactive.Bindings.ReactivePropertySlim<System.DateTime>();
        
        public BackupInfoViewModel(string filePath, string backupFilePath, string backUpReason, string constructionName, System.DateTime updateDate)
        {
            RpFilePath.Value = filePath;
            RpBackupFilePath.Value = backupFilePath;
            RpBackupReason.Value = backUpReason;
            RpConstructionName.Value = constructionName;
            // The update date is the key BackupSelectViewModel sorts on to show the newest backups
            // first.
            RpUpdateDate.Value = updateDate;
        }

        /// <summary>
        /// Both ways of building an item set the same five properties. The entity must be non-null,
        /// because its members are read before the body runs.
        /// </summary>
        public BackupInfoViewModel(Privizo.Core.Entities.BackupInfoEntity entity) : this(entity.FilePath, entity.BackupFilePath, entity.BackupReason, entity.ConstructionName, entity.UpdateDate)
        {

        }
    }
}
