/*
 * Drives the download screen: the user picks download items and their conditions, and Execute runs
 * each selected item in turn on a worker task. Each run is wrapped in Download, which retries
 * failures up to a fixed limit and checks a shared cancellation token. Progress comes in through
 * Report, which logs a line and advances the progress bar. Selections are saved to user settings
 * as JSON. SaveBlocker stops per-item saves during bulk toggles, so that only one save follows.
 * Messages are kept newest first.
 */
using Prism.Mvvm;
using Privizo.Common.Serializers.Json;
using Privizo.Pages.Start.ViewModel;
using Privizo.Properties;
using Privizo.SQLite.Configurations;
using Privizo.Updater;
using Reactive.Bindings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.Function.DataDownload.ViewModel
{
    public class DataDownloadViewModel : BindableBase, IProgress<string>
    {
        /// <summary>
        /// One log line; IsError is true only for entries added by AddErrorMessage.
        /// </summary>
        public class MigrateMessage : BindableBase
        {
            public string Message { get; set; }
            public bool IsError { get; set; }
        }

        public class SaveData
        {
            public IList<SaveItem> Items { get; set; } = new List<SaveItem>();

            public bool IsOldConditionVisible { get; set; }
        }

        public class SaveItem
        {
            public string Name { get; set; }

            public bool IsSelected { get; set; }

            /// <summary>
            /// Holds only the names of selected conditions; on load, any condition not named here
            /// is deselected.
            /// </summary>
            public IList<string> SelectedConditionNames { get; set; } = new List<string>();
        }

        private enum TabIndex
        {
            Condition = 0,
            Log = 1,
        }

        private static readonly JsonSerializer<SaveData> saveDataSerializer = new JsonSerializer<SaveData>();
        private static readonly string DbPath = SQLiteConfiguration.InitialDirectory;

        /// <summary>
        /// Gate for IsSelectedChanged: while it is false, single selection changes are not saved.
        /// It starts false, and SaveBlocker.Dispose sets it to true.
        /// </summary>
        private bool conditionSave = false;

        public Reactive.Bindings.AsyncReactiveCommand ExecuteCommand { get; }
        public Reactive.Bindings.ReactiveCommand CancelCommand { get; }
        public Reactive.Bindings.ReactiveCommand OpenExplorerCommand { get; }
        public Reactive.Bindings.AsyncReactiveCommand LoadConditionCommand { get; }
        public Reactive.Bindings.ReactiveCommand LoadModelStateCommand { get; }
        public Reactive.Bindings.ReactiveCommand<bool> ToggleAllExecuteItemSelectedCommand { get; }
        public Reactive.Bindings.ReactiveCommand<bool> ToggleAllConditionSelectedCommand { get; }

        private Reactive.Bindings.ReactiveProperty<bool> IsBusy { get; }

        public ObservableCollection<MigrateMessage> Messages { get; }

        public Reactive.Bindings.ReactiveProperty<TimeSpan> ProcessTime { get; private set; }

        public ObservableCollection<ExecuteItemViewModel> ExecuteItems { get; }

        public Reactive.Bindings.ReactiveProperty<int> SelectedTabIndex { get; }

        public Reactive.Bindings.ReactiveProperty<int> ProgressMaxValue { get; }
        public Reactive.Bindings.ReactiveProperty<int> ProgressValue { get; }

        public Reactive.Bindings.ReactiveProperty<bool> IsOldConditionVisible { get; }

        /// <summary>
        /// Builds the 14 download items, each running its updaters through config, and the
        /// commands. Conditions are read from the server by LoadConditionCommand; the saved
        /// selection is then applied to them.
        /// </summary>
        public DataDownloadViewModel(UpdaterConfiguration config, LicenseManager licenseManager)
        {
            IsBusy = new Reactive.Bindings.ReactiveProperty<bool>(false);
            Messages = new ObservableCollection<MigrateMessage>();
            // Messages are added from the worker task of Execute.
            System.Windows.Data.BindingOperations.EnableCollectionSynchronization(Messages, new object());
            ProcessTime = new Reactive.Bindings.ReactiveProperty<TimeSpan>();
            SelectedTabIndex = new Reactive.Bindings.ReactiveProperty<int>((int)TabIndex.Condition);
            ProgressMaxValue = new Reactive.Bindings.ReactiveProperty<int>();
            ProgressValue = new Reactive.Bindings.ReactiveProperty<int>();
            IsOldConditionVisible = new Reactive.Bindings.ReactiveProperty<bool>(false, Reactive.Bindings.ReactivePropertyMode.DistinctUntilChanged);
            IsOldConditionVisible.Subscribe(IsOldConditionVisibleChanged);

            ExecuteItems = new ObservableCollection<ExecuteItemViewModel>
            {
                new BasicUnitPriceExecuteItemViewModel(),
                new ConstructionPackageExecuteItemViewModel(),
                new YardstickExecuteItemViewModel(),
                new MachineOperationExecuteItemViewModel(),
                new MachineLossExecuteItemViewModel(),
                new CorrectionExecuteItemViewModel(),
                new SiteClosingCorrectionExecuteItemViewModel(),
                new ExpenseKindExecuteItemViewModel(),
                new ExpenseKindAggregateExecuteItemViewModel(),
                new StackAreaExecuteItemViewModel(),
                new PriceTableExecuteItemViewModel(),
                new UnitPriceKindExecuteItemViewModel(),
                new ReportExecuteItemViewModel(),
                new NoConditionExecuteItemViewModel(licenseManager),
            };
            foreach (var item in ExecuteItems)
            {
                item.Config = config;
                item.IsSelected.Subscribe(IsSelectedChanged);
                if (item is ConditionExecuteItemViewModel conditionItem)
                {
                    conditionItem.ToggleConditionSelectedCommand.Subscribe(selected =>
                    {
                        using (new SaveBlocker(this))
                        {
                            foreach (var cond in conditionItem.Conditions)
                            {
                                cond.IsSelected.Value = selected;
                            }
                            SaveModelState();
                        }
                    });
                }
            }

            var isIdle = IsBusy.Select(x => !x);
            ExecuteCommand = isIdle.ToAsyncReactiveCommand().WithSubscribe(Execute);
            CancelCommand = IsBusy.ToReactiveCommand().WithSubscribe(Cancel);
            OpenExplorerCommand = new Reactive.Bindings.ReactiveCommand().WithSubscribe(OpenExplorer);
            LoadConditionCommand = isIdle.ToAsyncReactiveCommand().WithSubscribe(LoadCondition);
            LoadModelStateCommand = new Reactive.Bindings.ReactiveCommand().WithSubscribe(LoadModelState);
            ToggleAllExecuteItemSelectedCommand = new Reactive.Bindings.ReactiveCommand<bool>().WithSubscribe(ToggleAllExecuteItemSelected);
            ToggleAllConditionSelectedCommand = new Reactive.Bindings.ReactiveCommand<bool>().WithSubscribe(ToggleAllConditionSelected);
        }

        /// <summary>
        /// Reads every item's conditions from the server, applies the saved selection and the
        /// old-condition filter, and saves once at the end.
        /// </summary>
        private async Task LoadCondition()
        {
            using (new SaveBlocker(this))
            {
                try
                {
                    foreach (var item in ExecuteItems.OfType<ConditionExecuteItemViewModel>())
                    {
                        await item.LoadCondition();
                        foreach (var cond in item.Conditions)
                        {
                            cond.IsSelected.Subscribe(IsSelectedChanged);
                        }
                    }
                }
                catch (Exception ex)
                {
                    AddErrorMessage($"条件の取得でエラーが発生しました。{ex.Message}");
                }
                LoadModelState();
                IsOldConditionVisibleChanged(IsOldConditionVisible.Value);
            }
        }

        /// <summary>
        /// Sets every item inside a SaveBlocker, so per-item changes do not each write settings,
        /// then saves once.
        /// </summary>
        private void ToggleAllExecuteItemSelected(bool selected)
        {
            using (new SaveBlocker(this))
            {
                foreach (var item in ExecuteItems)
                {
                    item.IsSelected.Value = selected;
                }

                SaveModelState();
            }
        }

        private void ToggleAllConditionSelected(bool selected)
        {
            using (new SaveBlocker(this))
            {
                // Only ExecuteConditionViewModel conditions under ConditionExecuteItemViewModel
                // items are changed; other items are left alone.
                var conditions = ExecuteItems.OfType<ConditionExecuteItemViewModel>().SelectMany(x => x.Conditions.OfType<ExecuteConditionViewModel>());
                foreach (var cond in conditions)
                {
                    cond.IsSelected.Value = selected;
                }
                SaveModelState();
            }
        }

        private void IsOldConditionVisibleChanged(bool isVisible)
        {
            var conditions = ExecuteItems.OfType<ConditionExecuteItemViewModel>().SelectMany(x => x.Conditions.OfType<YearsConditionViewModel>());

            if (isVisible)
            {
                foreach (var cond in conditions)
                {
                    cond.IsVisible.Value = true;
                }
            }
            else
            {
                // The cutoff keeps today's day of month. So the condition for the month two years
                // back, dated day 1, is never strictly later and stays hidden, even when today is
                // the 1st; the month after it stays visible.
                var today = DateTime.Today.AddYears(-2);
                foreach (var cond in conditions)
                {
                    // Year and Month must be numeric strings, or int.Parse throws.
                    var date = new DateTime(int.Parse(cond.Year), int.Parse(cond.Month), 1);
                    cond.IsVisible.Value = today < date;
                }
            }

            SaveModelState();
        }

        private void IsSelectedChanged(bool selected)
        {
            if (conditionSave)
            {
                SaveModelState();
            }
        }

        /// <summary>
        /// Later calls do nothing because the source is cleared. The token already copied into
        /// cancelToken stays cancelled, so Download sees it at its next check.
        /// </summary>
        private void Cancel()
        {
            if (cancelSource != null)
            {
                AddMessage("中断します。（今のが終わったら止まります）");
                cancelSource.Cancel();
                cancelSource = null;
            }
        }

        private CancellationTokenSource cancelSource;

        private CancellationToken cancelToken;

        /// <summary>
        /// Each call logs the finished step's name and advances ProgressValue by one.
        /// </summary>
        public void Report(string value)
        {
            AddMessage($"　{value} 完了");
            ProgressValue.Value++;
        }

        /// <summary>
        /// Rebuilds the whole snapshot from the current view models and overwrites the stored JSON;
        /// condition names are kept only for ConditionExecuteItemViewModel items.
        /// </summary>
        private void SaveModelState()
        {
            var saveData = new SaveData
            {
                IsOldConditionVisible = IsOldConditionVisible.Value
            };

            foreach (var item in ExecuteItems)
            {
                var saveItem = new SaveItem
                {
                    Name = item.Name,
                    IsSelected = item.IsSelected.Value
                };
                if (item is ConditionExecuteItemViewModel dateItem)
                {
                    saveItem.SelectedConditionNames = dateItem.Conditions.Where(x => x.IsSelected.Value).Select(x => x.Name).ToList();
                }
                saveData.Items.Add(saveItem);
            }

            var jsonData = saveDataSerializer.Serialize(saveData);
            Settings.Default.DataDownloadSaveData = jsonData;
            Settings.Default.Save();
        }

        /// <summary>
        /// Returns unchanged when nothing was saved. Items with no saved entry keep their current
        /// state, and if two saved entries share a name the first one wins.
        /// </summary>
        private void LoadModelState()
        {
            if (string.IsNullOrEmpty(Settings.Default.DataDownloadSaveData))
            {
                return;
            }

            var saveData = saveDataSerializer.Deserialize(Settings.Default.DataDownloadSaveData);

            IsOldConditionVisible.Value = saveData.IsOldConditionVisible;

            foreach (var item in ExecuteItems)
            {
                var saveItem = saveData.Items.FirstOrDefault(x => x.Name == item.Name);
                if (saveItem != null)
                {
                    item.IsSelected.Value = saveItem.IsSelected;

                    if (item is ConditionExecuteItemViewModel dateItem)
                    {
                        foreach (var cond in dateItem.Conditions)
                        {
                            cond.IsSelected.Value = saveItem.SelectedConditionNames.Any(x => x == cond.Name);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Cancellation ends with a cancel message and any other exception with an error message.
        /// Either way the timer stops, IsBusy clears and progress resets.
        /// </summary>
        private async Task Execute()
        {
            IsBusy.Value = true;

            // A new source is made for each run; Cancel clears the field, so it must be set before
            // any work starts.
            cancelSource = new CancellationTokenSource();
            cancelToken = this.cancelSource.Token;

            DateTime start = DateTime.Now;
            // Ticks once a second to show elapsed time and is disposed in finally.
            var timer = Observable.Interval(System.TimeSpan.FromSeconds(1))
                .Subscribe(_ => { ProcessTime.Value = DateTime.Now - start; });

            // Counts selected, visible conditions under selected condition items. For example, two
            // selected items with 3 and 2 such conditions give 5; other item types add nothing.
            ProgressMaxValue.Value = ExecuteItems.Where(x => x.IsSelected.Value).OfType<ConditionExecuteItemViewModel>().SelectMany(x => x.Conditions.Where(c => c.IsSelected.Value && c.IsVisible.Value)).Count();
            ProgressValue.Value = 0;

            try
            {
                await Task.Run(async () =>
                {
                    foreach (var item in ExecuteItems.Where(x => x.IsSelected.Value))
                    {
                        AddMessage($"{item.Name} 開始");

                        item.IsExecuting.Value = true;

                        try
                        {
                            await Download((c, p) => item.Execute(c, p));
                        }
                        finally
                        {
                            // Cleared in finally so the flag drops even on cancel or error.
                            item.IsExecuting.Value = false;
                        }
                    }
                });

                AddMessage("完了しました。");
            }
            catch (OperationCanceledException)
            {
                AddMessage("中断しました。");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                AddMessage($"エラーが発生しました。{ex.Message}");
            }
            finally
            {
                timer.Dispose();

                IsBusy.Value = false;

                ProgressMaxValue.Value = 0;
                ProgressValue.Value = 0;
            }
        }

        /// <summary>
        /// Runs the action until it succeeds. Every exception, even a cancellation raised inside
        /// the action, is caught and retried after a 5 second Thread.Sleep. Once the token is
        /// cancelled, the check at the top of the loop throws OperationCanceledException out to
        /// Execute.
        /// </summary>
        private async Task Download(Func<CancellationToken, IProgress<string>, Task> downloadAction)
        {
            int retryCount = 0;
            while (true)
            {
                cancelToken.ThrowIfCancellationRequested();

                try
                {
                    await downloadAction(cancelToken, this);
                    return;
                }
                catch (Exception ex)
                {
                    // After 31 retries retryCount is 31, so the 32nd failure gives up: 32 attempts
                    // in all. The thrown exception has an empty message, so the cause is only in
                    // the line logged above.
                    if (retryCount > 30)
                    {
                        AddErrorMessage($"エラーが出過ぎたので中断 {ex.Message}");
                        throw new Exception("");
                    }
                    retryCount++;
                    AddErrorMessage($"エラーが出たのでリトライ {retryCount}回目 {ex.Message}");
                    SelectedTabIndex.Value = (int)TabIndex.Log;
                    Thread.Sleep(5000);
                }
            }
        }

        private void AddMessage(string message)
        {
            Messages.Insert(0, new MigrateMessage() { Message = message });
        }

        private void AddErrorMessage(string message)
        {
            Messages.Insert(0, new MigrateMessage() { Message = message, IsError = true });
        }

        private void OpenExplorer()
        {
            System.Diagnostics.Process.Start("EXPLORER.EXE", DbPath);
        }

        /// <summary>
        /// Turns off per-item saving for the length of a using block. Dispose always sets the flag
        /// to true, whatever it was before.
        /// </summary>
        private class SaveBlocker : IDisposable
        {
            private readonly DataDownloadViewModel owner;
            public SaveBlocker(DataDownloadViewModel owner)
            {
                this.owner = owner;
                this.owner.conditionSave = false;
            }

            public void Dispose()
            {
                this.owner.conditionSave = true;
            }
        }
    }
}
