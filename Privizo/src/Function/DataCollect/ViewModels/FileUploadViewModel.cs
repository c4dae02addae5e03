/*
 * Collects files for a single upload, lists them, and sends them to the collection service along
 * with a price classification. Files arrive through drag-and-drop or the open dialog, and both
 * routes go through AddFiles. AddFiles filters by extension, allows only one .privizo file, and
 * migrates that file so its PDF paths can be listed as children. Confirming either reads the
 * classification from the .privizo file or switches to the classification view, whose OK handler
 * builds the request instead; both paths end in UploadFile. RpViewMode moves from FileSelect to
 * Uploading or UnitPriceKindSelect, and returns to FileSelect on failure, while every command
 * reads the shared Files collection.
 */
using GongSolutions.Wpf.DragDrop;
using Microsoft.Win32;
using NLog;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Privizo.Common;
using Privizo.Files;
using Privizo.Function.NewCreatePDFExcel.ViewModel;
using Privizo.Pages.Start.ViewModel;
using Privizo.Types;
using Privizo.WebAPI.Entities.DataCollects;
using Privizo.WebClient;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace Privizo.Function.DataCollect.ViewModels
{
    /// <summary>
    /// Also serves as its own drop target: DragOver sets the allowed effect, Drop passes the paths
    /// to AddFiles, and DragEnter and DragLeave do nothing.
    /// </summary>
    public class FileUploadViewModel : BindableBase, IDropTarget
    {
        public FileUploadViewModel(
            ILogger logger,
            PrivizoFileMigration fileMigration,
            LicenseManager licenseManager,
            WebClientFactory webClientFactory)
        {
            this.Logger = logger;
            this.FileMigration = fileMigration;
            this.LicenseManager = licenseManager;
            this.WebClientFactory = webClientFactory;

            // The enabled state is recalculated only when Files raises a collection change. It is
            // true when at least one listed file existed on disk when it was added, so a list
            // holding only missing paths leaves remove and confirm disabled.
            var canConfirmFile = this.Files
                .CollectionChangedAsObservable()
                .Select(x => this.Files.Any(a => a.RpIsExist.Value));

            this.RcAddFile.Subscribe(AddFile);
            // Remove and confirm are built from the same observable, so they are always enabled
            // and disabled together.
            this.RcRemoveFile = canConfirmFile.ToReactiveCommand();
            this.RcRemoveFile.Subscribe(RemoveFile);
            this.RcConfirmFile = canConfirmFile.ToReactiveCommand();
            this.RcConfirmFile.Subscribe(ConfirmFile);
            this.RcClose.Subscribe(Close);

            // The classification view reports its result through these events: OK starts the
            // upload with the chosen codes, and Cancel closes the window.
            this.TankakubunSetting.OkClick += TankakubunSetting_OkClick;
            this.TankakubunSetting.CancelClick += TankakubunSetting_CancelClick;
        }

        public ILogger Logger { get; }
        public PrivizoFileMigration FileMigration { get; }
        public LicenseManager LicenseManager { get; }
        public WebClientFactory WebClientFactory { get; }

        /// <summary>
        /// The view handles these requests to show a message box or close the window, so this class
        /// never touches a window directly.
        /// </summary>
        public InteractionRequest<MessageBoxConfirmation> ShowMessageRequest { get; } = new InteractionRequest<MessageBoxConfirmation>();
        public InteractionRequest<Notification> CloseWindowRequest { get; } = new InteractionRequest<Notification>();

        public ReactiveCommand RcAddFile { get; } = new ReactiveCommand();
        public ReactiveCommand RcRemoveFile { get; }
        public ReactiveCommand RcConfirmFile { get; }
        public ReactiveCommand RcClose { get; } = new ReactiveCommand();

        public ReactiveProperty<string> RpMessage { get; } = new ReactiveProperty<string>("ファイルをドラッグ＆ドロップするか追加してください。");
        public ReactiveProperty<string> RpRemarks { get; } = new ReactiveProperty<string>();

        public ObservableCollection<FileViewModel> Files { get; } = new ObservableCollection<FileViewModel>();

        public TankakubunSettingViewModel TankakubunSetting { get; set; } = new TankakubunSettingViewModel(false);

        public ReactiveProperty<FileUploadViewMode> RpViewMode { get; } = new ReactiveProperty<FileUploadViewMode>(FileUploadViewMode.FileSelect);

        public ReactiveProperty<bool> RpIsBusy { get; } = new ReactiveProperty<bool>();

        /// <summary>
        /// Extensions are stored with their leading dot so they compare directly with
        /// Path.GetExtension results; the same list feeds both the dialog filter and the
        /// drag-and-drop check.
        /// </summary>
        private static readonly IEnumerable<string> TargetFileExtensions = new[] { "privizo", "xls", "xlsx", "xlsm", "xml", "pdf", }.Select(x => "." + x).ToArray();

        #region コマンド
        /// <summary>
        /// Only the first .privizo file in the list is used. The file is passed through FileMigration
        /// again before deserializing, and the resulting project supplies every classification
        /// field of the request.
        /// </summary>
        private async void ConfirmFile()
        {
            var privizoFile = this.Files.FirstOrDefault(x => IsPrivizoFile(x.Path));
            if (privizoFile != null)
            {
                // Switching to Uploading before the await means the upload view is shown while
                // migration runs.
                this.RpViewMode.Value = FileUploadViewMode.Uploading;

                var uploadFilePath = await this.FileMigration.Execute(privizoFile.Path);
                var constructionEntity = PrivizoFile.Deserialize(uploadFilePath);

                var request = new UserFileEntity
                {
                    ProductKey = this.LicenseManager.ProductKey,
                    Remarks = this.RpRemarks.Value,
                    ConstructionType = (short)constructionEntity.ConstructionType.Value,
                    BusinessClassificationType = (short)constructionEntity.BusinessClassificationType.Value,
                    LicenseDistrictCode = constructionEntity.LicenseDistrictCode.Value,
                    OrdererCode = constructionEntity.OrdererCode.Value,
                    UnitPriceDistrictCode = constructionEntity.UnitPriceDistrictCode.Value,
                    UnitPriceKindYear = constructionEntity.UnitPriceYear.UnitPriceKindYear.Value,
                    UnitPriceKindMonth = constructionEntity.UnitPriceYear.UnitPriceKindMonth.Value,
                    UnitPriceKindRevision = constructionEntity.UnitPriceYear.UnitPriceKindRevision.Value,
                };

                this.UploadFile(request);
            }
            else
            {
                // With no project file the user must choose the classification, and the upload
                // continues from TankakubunSetting_OkClick.
                this.RpViewMode.Value = FileUploadViewMode.UnitPriceKindSelect;
            }
        }

        /// <summary>
        /// The construction type is fixed to the price-table value because no project file supplies
        /// one. Key, Year, Month and Revision are read straight from each selected item, so every
        /// selection must be set before OK is clicked.
        /// </summary>
        private void TankakubunSetting_OkClick(object sender, EventArgs e)
        {
            this.RpViewMode.Value = FileUploadViewMode.Uploading;

            var request = new UserFileEntity
            {
                ProductKey = this.LicenseManager.ProductKey,
                Remarks = this.RpRemarks.Value,
                ConstructionType = (short)ConstructionType.TankaHyo,
                BusinessClassificationType = (short)this.TankakubunSetting.RpBusinessClassificationType.Value,
                LicenseDistrictCode = this.TankakubunSetting.RpSelectedLicenseDistrict.Value.Key,
                OrdererCode = this.TankakubunSetting.RpSelectedOrderer.Value.Key,
                UnitPriceDistrictCode = this.TankakubunSetting.RpSelectedUnitPriceDistrict.Value.Key,
                UnitPriceKindYear = this.TankakubunSetting.RpSelectedUnitPriceYear.Value.Year,
                UnitPriceKindMonth = this.TankakubunSetting.RpSelectedUnitPriceMonth.Value.Month,
                UnitPriceKindRevision = this.TankakubunSetting.RpSelectedUnitPriceRevision.Value.Revision,
            };

            this.UploadFile(request);
        }

        /// <summary>
        /// Sends every listed file that existed when it was added, children included, in a single
        /// call. On success the user is told and the window closes. On any exception the error is
        /// logged and shown, and the view returns to file selection so the list can be edited and
        /// confirmed again.
        /// </summary>
        private async void UploadFile(UserFileEntity request)
        {
            var connection = this.WebClientFactory.Create<DataCollectConnection>();

            try
            {
                await connection.UploadUserFile(request, this.Files.Where(x => x.RpIsExist.Value).Select(x => x.Path));
                this.ShowMessageRequest.Raise(new MessageBoxConfirmation
                {
                    Content = "アップロードしました。",
                    Icon = MessageBoxImage.Information,
                });

                this.Close();
            }
            catch (Exception e)
            {
                var message = "アップロード中にエラーが発生しました。";
                this.Logger.Error(e, message);
                this.ShowMessageRequest.Raise(new MessageBoxConfirmation
                {
                    Content = message,
                    Icon = MessageBoxImage.Error,
                });

                this.RpViewMode.Value = FileUploadViewMode.FileSelect;
            }
        }

        private void TankakubunSetting_CancelClick(object sender, EventArgs e)
        {
            this.Close();
        }

        private void Close()
        {
            this.CloseWindowRequest.Raise(null);
        }
        #endregion

        #region ヘルパーをロドロップ
        /// <summary>
        /// Accepts the drag as a copy when at least one path has a supported extension; the
        /// remaining paths are filtered out later in AddFiles.
        /// </summary>
        public void DragOver(IDropInfo dropInfo)
        {
            var files = ((DataObject)dropInfo.Data).GetFileDropList().Cast<string>();
            dropInfo.Effects = files.Any(IsTargetFile)
                ? DragDropEffects.Copy
                : DragDropEffects.None;
        }

        public void Drop(IDropInfo dropInfo)
        {
            var files = ((DataObject)dropInfo.Data).GetFileDropList().Cast<string>();
            this.AddFiles(files);
        }

        private void AddFile()
        {
            // For example, this joins to "*.privizo;*.xls;*.xlsx;*.xlsm;*.xml;*.pdf", which serves
            // as both the label text and the pattern, giving a single filter entry.
            var extensions = string.Join(";", TargetFileExtensions.Select(x => "*" + x));
            var dlg = new OpenFileDialog()
            {
                Title = "ファイル追加",
                FilterIndex = 1,
                Filter = $"読込ファイル({extensions})|{extensions}",
                Multiselect = true,
            };

            // ShowDialog returns a nullable bool, and only true means the user confirmed a
            // selection.
            if (dlg.ShowDialog() == true)
            {
                this.AddFiles(dlg.FileNames);
            }
        }

        /// <summary>
        /// Only selected top-level rows are taken, and their child PDFs are removed through
        /// ChildFiles; a selected child on its own is left in place. ToList copies the selection
        /// first, because removing rows changes Files while it is being enumerated.
        /// </summary>
        private void RemoveFile()
        {
            var targetFiles = this.Files.Where(x => x.RpIsSelected.Value && !x.RpIsChild.Value).ToList();

            void RemoveRecursive(IEnumerable<FileViewModel> files)
            {
                foreach (var file in files)
                {
                    this.Files.Remove(file);
                    RemoveRecursive(file.ChildFiles);
                }
            }
            RemoveRecursive(targetFiles);
        }

        /// <summary>
        /// RpIsBusy stays true for the whole loop, including each migration await, and the finally
        /// block resets it even when migration or deserialization throws.
        /// </summary>
        public async Task AddFiles(IEnumerable<string> files)
        {
            this.RpIsBusy.Value = true;

            try
            {
                var existPrivizo = this.Files.Any(x => IsPrivizoFile(x.Path));
                foreach (var file in files.Where(IsTargetFile))
                {
                    var isTargetPrivizoFile = IsPrivizoFile(file);
                    // While a .privizo file is already listed, any further one is skipped and the
                    // message explains that only one is allowed per upload.
                    if (existPrivizo && isTargetPrivizoFile)
                    {
                        this.RpMessage.Value = "Sculdファイルは1回のアップロードにつき1つまでです。";
                    }
                    else
                    {
                        var fileVM = AddFile(file);
                        // AddFile returns null for a path that is already listed, so a repeated
                        // .privizo file is neither migrated nor given children.
                        if (fileVM != null && isTargetPrivizoFile)
                        {
                            var uploadFilePath = await this.FileMigration.Execute(file);
                            var constructionEntity = PrivizoFile.Deserialize(uploadFilePath);
                            // Each PDF path stored in the project is listed as a child of the
                            // .privizo row, so removing the parent removes it too; a PDF that was
                            // already listed is not attached.
                            foreach (var pdfPath in constructionEntity.PDFSourceFilePaths)
                            {
                                var childFile = AddFile(pdfPath);
                                if (childFile != null)
                                {
                                    // Marking the row as a child keeps RemoveFile from removing it
                                    // on its own.
                                    childFile.RpIsChild.Value = true;
                                    fileVM.ChildFiles.Add(childFile);
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                this.RpIsBusy.Value = false;
            }
        }

        public bool IsPrivizoFile(string fileName)
        {
            // The comparison ignores case, so "A.PRIVIZO" counts; a path with no extension yields an
            // empty extension and does not match.
            return Path.GetExtension(fileName).Equals(".privizo", StringComparison.OrdinalIgnoreCase);
        }

        private bool IsTargetFile(string file)
        {
            // For example, "report.XLSX" gives ".XLSX", which matches ".xlsx" when case is
            // ignored, while "notes.txt" is rejected.
            return TargetFileExtensions.Contains(Path.GetExtension(file), StringComparer.OrdinalIgnoreCase);
        }
        #endregion

        public void DragEnter(IDropInfo dropInfo)
        {
        }

        public void DragLeave(IDropInfo dropInfo)
        {
        }

        /// <summary>
        /// Adds the path unless an identical string is already listed, using an exact
        /// case-sensitive comparison. Existence on disk is checked once, here, and the method
        /// returns the new row or null.
        /// </summary>
        private FileViewModel AddFile(string file)
        {
            var isExist = this.Files.Any(y => y.Path == file);
            if (!isExist)
            {
                var item = new FileViewModel(file)
                {
                    RpIsExist =
                    {
                        Value = System.IO.File.Exists(file)
                    }
                };

                this.Files.Add(item);
                return item;
            }
            return null;
        }

        /// <summary>
        /// A single row in the list. RpIsExist is set when the row is added and decides both
        /// whether the file is uploaded and whether the commands are enabled. ChildFiles holds the
        /// PDFs brought in by a project file, and RpIsChild marks those rows.
        /// </summary>
        public class FileViewModel : BindableBase
        {
            public FileViewModel(string path)
            {
                this.Path = path;
            }

            public string Path { get; }
            public ReactiveProperty<bool> RpIsChild { get; } = new ReactiveProperty<bool>();
            public ReactiveProperty<bool> RpIsSelected { get; } = new ReactiveProperty<bool>();
            public ReactiveProperty<bool> RpIsExist { get; } = new ReactiveProperty<bool>();
            public ObservableCollection<FileViewModel> ChildFiles { get; } = new ObservableCollection<FileViewModel>();
        }
    }
}
