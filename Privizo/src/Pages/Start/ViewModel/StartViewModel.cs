/*
 * Drives the start screen: commands open new, existing, recent or backup estimate files, and every
 * load funnels through LoadFile, which migrates, deserializes and hands the construction to App
 * while toggling the busy and backup flags. Loaded first checks for a crash backup left by an
 * unexpected exit, then unlocks the recent-file list after a short delay. The recent list is
 * rebuilt from the persisted RecentFile store, dropping entries whose files no longer exist, and a
 * failed load removes that path from both. Static event subscriptions on BackupFile and
 * App.UpdateRequiredDatas are released in Dispose, and the BackupFile one also when the start view
 * is hidden.
 */
using Privizo.Files;
using Privizo.Function.Backup.View;
using Privizo.Function.DataCollect.Views;
using Privizo.Pages.Start.View;
using Privizo.ViewModel.Common;
using Privizo.WebAPI.Entities.Licenses;
using Prism.Mvvm;
using Prism.Regions;
using Reactive.Bindings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Privizo.SQLite.DBLibraries;
using Privizo.Model.Utilities;
using Privizo.Common.Utility;

namespace Privizo.Pages.Start.ViewModel
{
    /// <summary>
    /// KeepAlive = false makes Prism remove the view from its region when navigated away, so each
    /// visit to the start screen gets a fresh view model.
    /// </summary>
    [RegionMemberLifetime(KeepAlive = false)]
    public class StartViewModel : BindableBase, INavigationAware, IDisposable
    {
        public ReactiveCommand RcCreateNewFile { get; }
        public ReactiveCommand RcOpenFile { get; }
        public ReactiveCommand RcReadPDFFile { get; }
        public ReactiveCommand RcRemoteSupport { get; }
        public ReactiveCommand RcOldDataDownload { get; }
        public ReactiveCommand RcAutoDownloadSetting { get; }
        public ReactiveCommand RcReadBackup { get; }
        public ReactiveCommand RcNavigateLicenseList { get; }

        public ReactiveCommand<RecentFileListViewItemViewModel> RcOpenRecentFile { get; }
        public ReactiveCommand<RecentFileListViewItemViewModel> RcUploadFile { get; }
        public ReactiveCommand<RecentFileListViewItemViewModel> RcRemoveRecentFile { get; }
        public ReactiveCommand<RecentFileListViewItemViewModel> RcCopyRecentFilePath { get; }

        public ObservableCollection<RecentFileListViewItemViewModel> RecentFiles { get; } = new ObservableCollection<RecentFileListViewItemViewModel>();
        public ObservableCollection<NotificationViewModel> Notifications { get; } = new ObservableCollection<NotificationViewModel>();

        /// <summary>
        /// Decides whether backup restore is offered; it is recomputed from the backup list on each
        /// busy-state change and forced to false while a file loads.
        /// </summary>
        public ReactivePropertySlim<bool> RpIsExistBackUp { get; private set; } = new ReactivePropertySlim<bool>(false);
        public ReactivePropertySlim<bool> RpIsBusy { get; } = new ReactivePropertySlim<bool>(false);
        public ReactivePropertySlim<string> RpIsBusyReason { get; } = new ReactivePropertySlim<string>();
        /// <summary>
        /// Starts true so clicks on recent files are ignored until EnableRecentFile clears it about
        /// 1.2 seconds after loading.
        /// </summary>
        public ReactivePropertySlim<bool> RpRecentFilesIsReadOnly { get; set; } = new ReactivePropertySlim<bool>(true);
        public ReactivePropertySlim<int> RpUpdateRequiredDataCount { get; } = new ReactivePropertySlim<int>(0);

        NLog.ILogger Logger { get; }
        IRegionManager RegionManager { get; }
        public Privizo.Files.PrivizoFileMigration FileMigration { get; }

        bool isLastLoadSucceeded;

        Microsoft.Practices.ServiceLocation.IServiceLocator ServiceLocator { get; }

        [Obsolete("デザイン用")]
        public StartViewModel()
        {
            this.RpIsBusy.Value = false;
        }

        public StartViewModel(NLog.ILogger logger, IRegionManager regionManager, Privizo.Files.PrivizoFileMigration fileMigration, Microsoft.Practices.ServiceLocation.IServiceLocator serviceLocator)
        {
            this.Logger = logger;
            this.RegionManager = regionManager;
            this.FileMigration = fileMigration;
            this.ServiceLocator = serviceLocator;

            this.RcCreateNewFile = new ReactiveCommand().WithSubscribe(this.CreateNewFile);
            this.RcOpenFile = new ReactiveCommand().WithSubscribe(this.OpenFile);
            this.RcReadPDFFile = new ReactiveCommand().WithSubscribe(this.ReadPDFFile);
            this.RcRemoteSupport = new ReactiveCommand().WithSubscribe(this.RemoteSupport);
            this.RcOldDataDownload = new ReactiveCommand().WithSubscribe(this.OldDataDownload);
            this.RcAutoDownloadSetting = new ReactiveCommand().WithSubscribe(this.AutoDownloadSetting);
            this.RcReadBackup = new ReactiveCommand().WithSubscribe(this.ReadBackup);
            this.RcNavigateLicenseList = new ReactiveCommand().WithSubscribe(this.NavigateLicenseList);
            this.RcOpenRecentFile = new ReactiveCommand<RecentFileListViewItemViewModel>().WithSubscribe(this.OpenRecentFile);
            this.RcUploadFile = new ReactiveCommand<RecentFileListViewItemViewModel>().WithSubscribe(this.UploadFile);
            this.RcRemoveRecentFile = new ReactiveCommand<RecentFileListViewItemViewModel>().WithSubscribe(this.RemoveRecentFile);
            this.RcCopyRecentFilePath = new ReactiveCommand<RecentFileListViewItemViewModel>().WithSubscribe(this.CopyRecentFilePath);

            this.SetRecentFileListView();
            this.SetNotificationListView();
            this.RpIsExistBackUp.Value = BackupFile.GetAllBackupInfo().Any();
            this.RpUpdateRequiredDataCount.Value = App.UpdateRequiredDatas.Count;

            Privizo.Files.BackupFile.IsBusyStateChanged += this.BackupFile_IsBusyStateChanged;
            App.UpdateRequiredDatas.CollectionChanged += this.UpdateRequiredDatas_CollectionChanged;
            App.PrivizoMainWindowViewModel.RpStartViewVisibility.PropertyChanged += this.RpStartViewVisibility_PropertyChanged;
        }

        /// <summary>
        /// ConfirmUnexpectedBackup is async void: a restore prompt blocks here, but once its
        /// LoadFile awaits, control returns and EnableRecentFile runs while the load continues.
        /// </summary>
        public void Loaded()
        {
            this.ConfirmUnexpectedBackup();
            this.EnableRecentFile();
        }

        async void OpenRecentFile(RecentFileListViewItemViewModel recentFile)
        {
            // Returns without loading while the list is still locked or when no item was passed.
            if (this.RpRecentFilesIsReadOnly.Value || recentFile == null)
            {
                return;
            }

            await LoadFile(recentFile.FilePath);
        }
        void CreateNewFile()
        {
            App.ShowNewCreateDialog();
        }

        async void OpenFile()
        {
            var filePath = App.ShowOpenFileDialog();
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }

            await LoadFile(filePath);
        }

        void ReadPDFFile()
        {
            App.ShowReadPDFExcelDialog();
        }

        void RemoteSupport()
        {
            App.PrivizoMainWindowViewModel.RcRemoteSupport.Execute();
        }

        void OldDataDownload()
        {
            App.ShowOldDataDownloadDialog();
        }

        void AutoDownloadSetting()
        {
            App.ShowAutoDownloadSetting();
        }

        async void ReadBackup()
        {
            // An empty backup path means nothing was selected. The backup is loaded with no
            // current path, then the original file path is made current and the backup path and
            // reason are kept on BackupFile.
            var (filePath, backUpFilePath, backUpReason) = BackupSelectView.Show();
            if (!string.IsNullOrEmpty(backUpFilePath))
            {
                await LoadFile(backUpFilePath, true);
                if (!this.isLastLoadSucceeded)
                {
                    return;
                }
                App.RpCurrentFilePath.Value = filePath;
                BackupFile.CurrentBackupFilePath = backUpFilePath;
                BackupFile.CurrentNewFileBackUpReason = backUpReason;
            }
        }

        void SetRecentFileListView()
        {
            var recentFile = RecentFile.GetAll();

            // 存在しないファイルを除外する
            foreach (var x in recentFile.ToArray())
            {
                // Iterating a copy lets entries be removed from the list inside the loop; each
                // missing file is also dropped from the persisted store.
                if (!File.Exists(x.FilePath))
                {
                    RecentFile.Remove(x.FilePath);

                    recentFile.Remove(x);
                }
            }

            // An empty price string becomes zero instead of being converted; any other string goes
            // through ConvertToRoundDecimal.
            var viewItems = recentFile.Select(x => new RecentFileListViewItemViewModel
                                                   (
                                                                 x.FilePath,
                                                                 x.UpdateDate,
                                                                 x.ConstructionPrice == "" ? decimal.Zero : Privizo.Common.Utility.Utility.ConvertToRoundDecimal(x.ConstructionPrice),
                                                                 x.DirectConstructionCost == "" ? decimal.Zero : Privizo.Common.Utility.Utility.ConvertToRoundDecimal(x.DirectConstructionCost)
                                                   )
                                       );
            // The list is replaced wholesale rather than merged, so it always mirrors the store
            // after pruning.
            this.RecentFiles.Clear();
            this.RecentFiles.AddRange(viewItems);
        }

        void SetNotificationListView()
        {
            var viewItems = GetNotifications().Select(x => new NotificationViewModel(x.DisplayDate, x.Subject, x.Contents));
            this.Notifications.Clear();
            this.Notifications.AddRange(viewItems);
        }

        void BackupFile_IsBusyStateChanged(object sender, EventArgs e)
        {
            // Recomputed from the current backup list, so the restore option follows backups being
            // added or removed.
            this.RpIsExistBackUp.Value = BackupFile.GetAllBackupInfo().ToArray().Any();
        }

        /// <summary>
        /// Steps run in this order: migrate the file, deserialize it and set the unit-price-kind
        /// flags on a worker thread, reset App, then reflect the construction. For a backup, the
        /// current path stays empty and RpIsChanged is true, so the restored data counts as
        /// unsaved; for a normal file, the path is kept and RpIsChanged is false. Any exception is
        /// logged and shown instead of thrown, and the path is then removed from the recent list.
        /// </summary>
        public async Task LoadFile(string filePath, bool isLoadBackup = false)
        {
            string errorMessag = null;

            if (File.Exists(filePath))
            {
                // The backup flag is saved, hidden during the load and restored in finally,
                // whether or not the load succeeds.
                var isExistBackUp = this.RpIsExistBackUp.Value;
                this.RpIsBusy.Value = true;
                this.RpIsExistBackUp.Value = false;

                try
                {
                    this.RpIsBusyReason.Value = "ファイルを展開しバージョンの確認と更新中";
                    var serializedData = await this.FileMigration.Execute(filePath);

                    this.RpIsBusyReason.Value = "ファイルの読み込み中";
                    // Deserialization and the two database checks run off the UI thread; both
                    // flags are set before the construction reaches App.
                    var constructionEntity = await Task.Run(() =>
                    {
                        var construction = Privizo.Files.PrivizoFile.Deserialize(serializedData);
                        construction.ExistsUnitPriceKindDB.Value = DBUtility.ExistsUnitPriceKindDB(construction);
                        construction.IsNeedToUpdateUnitPriceKind.Value = UnitPriceKindUtility.IsNeedToUpdateUnitPriceKind(construction);

                        return construction;
                    });

                    this.RpIsBusyReason.Value = "データの展開中";
                    // Awaiting the delay returns control to the UI thread's dispatcher, which can
                    // draw the new busy text before the synchronous App calls below.
                    await Task.Delay(100);

                    App.Initialize();

                    var usedCurrentFilePath = isLoadBackup ? string.Empty : filePath;
                    App.ReflectConstruction(constructionEntity, usedCurrentFilePath);

                    App.RpIsChanged.Value = isLoadBackup;

                    if (isLoadBackup)
                    {
                        App.InitializeWhenLoadBackup();
                    }
                }
                catch (Exception e)
                {
                    this.Logger.Error(e, "ファイルを読み込むことができませんでした。Path=" + filePath);
                    errorMessag = "ファイルを読み込むことができませんでした。";
                }
                finally
                {
                    this.RpIsBusy.Value = false;
                    this.RpIsExistBackUp.Value = isExistBackUp;
                }
            }

            else
            {
                // A missing file skips loading entirely; for example, a recent file deleted
                // outside the program ends here with D01001 formatted with its path, and is then
                // dropped from the list.
                errorMessag = string.Format(Privizo.Properties.ErrorMessageResource.D01001, filePath);
            }

            this.isLastLoadSucceeded = errorMessag == null;

            if (errorMessag != null)
            {
                MessageBox.Show(App.PrivizoMainWindow, errorMessag, "通知", MessageBoxButton.OK, MessageBoxImage.Error);

                // RemoveRecentFile already rebuilds the list from the store, so the second removal
                // normally finds no item and returns.
                this.RemoveRecentFile(filePath);
                this.RemoveListViewItemRecentFile(filePath);
            }
        }

        void RemoveListViewItemRecentFile(string filePath)
        {
            var removedRecentFile = RecentFiles.FirstOrDefault(x => x.FilePath == filePath);
            if (removedRecentFile == null)
            {
                return;
            }

            this.RecentFiles.Remove(removedRecentFile);
        }

        /// <summary>
        /// Returns the notifications selected for the current time; when the database file is
        /// missing, FileNotFoundException yields an empty array instead of an error.
        /// </summary>
        IEnumerable<Privizo.SQLite.DBEntities.NotificationDBEntity> GetNotifications()
        {
            try
            {
                using var noticationDBLibrary = new NotificationDBLibrary();
                return noticationDBLibrary.Select(System.DateTime.Now);
            }
            catch (FileNotFoundException)
            {
                return new Privizo.SQLite.DBEntities.NotificationDBEntity[] { };
            }
        }

        /// <summary>
        /// Runs only when backup messages are enabled, no file path is current and no construction
        /// is loaded, so an open estimate is never interrupted by this prompt.
        /// </summary>
        async void ConfirmUnexpectedBackup()
        {
            if (!App.IsBackupMessage)
            {
                return;
            }
            if (!string.IsNullOrEmpty(App.RpCurrentFilePath.Value))
            {
                return;
            }
            if (App.RpConstructionManager.Value?.Construction is not null)
            {
                return;
            }

            var (logFilePath, backupInfo) = BackupFile.GetUnexpectedBackupInfo();
            if (backupInfo is not null)
            {
                // The backup is recorded as ended before the user answers, so it is not offered
                // again even when restore is declined.
                BackupFile.SaveBackupInfo
                (
                    backupInfo.FilePath,
                    backupInfo.BackupFilePath,
                    backupInfo.BackupReason,
                    logFilePath,
                    backupInfo.ConstructionName,
                    isEndSave: true
                );

                if ( MessageBox.Show
                     (
                             App.PrivizoMainWindow,
                             $"工事名 : {backupInfo.ConstructionName}" + System.Environment.NewLine + "未保存のバックアップファイルを復元しますか？",
                             "通知",
                             MessageBoxButton.YesNo,
                             MessageBoxImage.Question
                     ) == MessageBoxResult.Yes
                )
                {
                    // Same order as ReadBackup: load with no current path, then point the current
                    // path at the original file and keep the backup path and reason.
                    await LoadFile(backupInfo.BackupFilePath, isLoadBackup: true);
                    if (!this.isLastLoadSucceeded)
                    {
                        return;
                    }
                    App.RpCurrentFilePath.Value = backupInfo.FilePath;
                    BackupFile.CurrentBackupFilePath = backupInfo.BackupFilePath;
                    BackupFile.CurrentNewFileBackUpReason = backupInfo.BackupReason;
                }
            }
        }

        void RemoveRecentFile(string recentFilePath)
        {
            RecentFile.Remove(recentFilePath);
            this.SetRecentFileListView();
        }

        /// <summary>
        /// Overload used by the list command; both overloads rebuild the whole list from the store
        /// after removing.
        /// </summary>
        void RemoveRecentFile(RecentFileListViewItemViewModel recentFile)
        {
            RecentFile.Remove(recentFile.FilePath);
            this.SetRecentFileListView();
        }

        void CopyRecentFilePath(RecentFileListViewItemViewModel recentFile)
        {
            Clipboard.SetData(DataFormats.Text, recentFile.FilePath);
        }

        /// <summary>
        /// The window comes from the service locator and is owned by the main window. The file is
        /// added only after its Loaded event fires, a null item opens it with nothing preselected,
        /// and ShowDialog blocks until it closes.
        /// </summary>
        void UploadFile(RecentFileListViewItemViewModel recentFile)
        {
            FileUploadView uploadView = ServiceLocator.GetInstance<FileUploadView>();
            uploadView.Owner = Application.Current.MainWindow;

            if (recentFile != null)
            {
                uploadView.Loaded += async (_, __) =>
                {
                    await uploadView.AddFiles(recentFile.FilePath);
                };
            }

            uploadView.ShowDialog();
        }

        void RpStartViewVisibility_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Once the start view is no longer visible, the static backup event is detached so it
            // stops updating this instance.
            if (App.PrivizoMainWindowViewModel.RpStartViewVisibility.Value != Visibility.Visible)
            {
                Privizo.Files.BackupFile.IsBusyStateChanged -= this.BackupFile_IsBusyStateChanged;
            }
        }

        void NavigateLicenseList()
        {
            this.RegionManager.RequestNavigate(ViewRegions.MainViewFull, nameof(LicenseListView));
        }

        #region 遷移イベント 

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning false makes Prism create a new view instead of reusing this one on
            // navigation.
            return false;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }

        #endregion

        /// <summary>
        /// 一定時間後に最近使用したファイルの操作を可能にする
        /// </summary>
        public void EnableRecentFile()
        {
            // A plain thread sleeps 1200 ms and then unlocks the list; the property is set from
            // that background thread, not the UI thread.
            new Thread(() =>
            {
                Thread.Sleep(1200);
                this.RpRecentFilesIsReadOnly.Value = false;
            }).Start();
        }

        void UpdateRequiredDatas_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Counts the whole collection on every change instead of adjusting by the changed
            // items.
            this.RpUpdateRequiredDataCount.Value = App.UpdateRequiredDatas.Count();
        }

        /// <summary>
        /// Both events are static, so without detaching them they would keep this view model
        /// reachable and keep calling it.
        /// </summary>
        public void Dispose()
        {
            Privizo.Files.BackupFile.IsBusyStateChanged -= this.BackupFile_IsBusyStateChanged;
            App.UpdateRequiredDatas.CollectionChanged -= this.UpdateRequiredDatas_CollectionChanged;
        }
    }
}
