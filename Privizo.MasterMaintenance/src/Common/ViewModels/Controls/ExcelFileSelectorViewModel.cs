/*
 * Keeps the list of file paths for a multi-file picker control. OpenFileDialog appends every path
 * picked in a multi-select dialog to Files. RemoveFile drops the entries whose IsSelected flag the
 * view has set. Paths gives callers the current paths as a new list. RpIsFileSelected is
 * recomputed from Files on each collection change, so it follows adds and removals without either
 * command touching it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using Microsoft.Win32;
using Prism.Commands;
using Prism.Mvvm;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Privizo.MasterMaintenance.Configurations;

namespace Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls
{
    /// <summary>
    /// 複数ファイル選択コントロール用のViewModelです。
    /// </summary>
    public class ExcelFileSelectorViewModel : BindableBase
    {
        #region プロパティ

        /// <summary>
        /// ファイル一覧プロパティを取得します。
        /// </summary>
        public ObservableCollection<PathListViewModel> Files { get; } = new ObservableCollection<PathListViewModel>();

        #endregion

        #region リアクティブプロパティ

        // 少なくとも1件のファイルが選択されているかどうか
        public ReactiveProperty<bool> RpIsFileSelected { get; } = new ReactiveProperty<bool>();

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタです。
        /// </summary>
        public ExcelFileSelectorViewModel()
        {
            // This replaces the instance from the property initializer. CollectionChanged emits
            // nothing until the first change, so the property starts at false, which matches the
            // empty list. Each later change re-reads Files.Any(): for example, removing the last
            // of two files sets it to false.
            RpIsFileSelected = Files

                // CollectionChangedにsubscribe
                .CollectionChangedAsObservable()

                // ファイルが1つ以上選択されているかどうかを判定してreturn
                .Select(x => Files.Any())

                // ReactiveProperty変換
                .ToReactiveProperty<bool>();
        }

        #endregion

        #region コマンド

        /// <summary>
        /// ファイルダイアログ表示コマンドを取得します。
        /// </summary>
        public DelegateCommand OpenFileDialogCommand => new DelegateCommand(OpenFileDialog);

        /// <summary>
        /// ファイル削除コマンドを取得します。
        /// </summary>
        public DelegateCommand RemoveFileCommand => new DelegateCommand(RemoveFile);

        #endregion

        #region プロパティ

        /// <summary>
        /// ファイルパス一覧を返します。
        /// </summary>
        public List<string> Paths
            => Files.Select(x => x.Path).ToList();

        #endregion

        #region コマンド処理

        /// <summary>
        /// ファイルダイアログ表示処理を行います。
        /// </summary>
        private void OpenFileDialog()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog()
            {
                Title = "ファイル選択",
                InitialDirectory = ExcelConfiguration.GetInstance().InitialDirectory,
                FilterIndex = 1,
                Filter = "Excelファイル(.xlsx)|*.xlsx|All Files (*.*)|*.*",
                Multiselect = true,
            };

            // ダイアログの表示
            if (openFileDialog.ShowDialog() == true)
            {
                // Paths are appended without a duplicate check, so picking the same file twice
                // lists it twice. A cancelled dialog adds nothing.
                foreach (string filePath in openFileDialog.FileNames)
                {
                    Files.Add(new PathListViewModel(filePath));
                }
            }
        }

        /// <summary>
        /// ファイルを削除します。
        /// </summary>
        private void RemoveFile()
        {
            // ToList takes a snapshot first, because removing from Files while enumerating it
            // directly would throw.
            foreach (PathListViewModel pathListViewModel in Files.Where(x => x.IsSelected).ToList())
            {
                Files.Remove(pathListViewModel);
            }
        }

        #endregion
    }
}
