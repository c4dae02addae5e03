/*
 * Declares the command properties of the unit-price-kind registration screen and a private copy
 * field. Each command has a public getter and a private setter and is assigned in the constructor,
 * so the view can read but never replace them. All commands are null until that constructor has
 * run.
 */
using Microsoft.Practices.Unity;
using Prism.Services.Dialogs;
using Reactive.Bindings;
using Privizo.MasterMaintenance.Configurations;
using Privizo.MasterMaintenance.Entities;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Bases;
using Privizo.Types;
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using System.Windows;

namespace Privizo.MasterMaintenance.Pages.RegistrationUnitPriceKind.ViewModels
{
    partial class RegistrationUnitPriceKindViewModel : BaseViewModel
    {
        /// <summary>
        /// Not initialized here, so it holds its type's default until assigned.
        /// </summary>
        private CopyDatasStruct CopyDatas;
        /// <summary>戻るボタン押下処理</summary>
        public ReactiveCommand ReturnCommand
        {
            get;
            // The private setter means only this class can replace the command; the constructor
            // assigns it once.
            private set;
        }
        /// <summary>登録ボタン押下処理</summary>
        public ReactiveCommand EntryCommand
        {
            get;
            private set;
        }
        /// <summary>基本単価の追加ボタン押下処理</summary>
        public ReactiveCommand AddBasicUnitPriceCommand
        {
            get;
            private set;
        }
        /// <summary>基本単価の削除ボタン押下処理</summary>
        public ReactiveCommand RemoveBasicUnitPriceCommand
        {
            get;
            private set;
        }
        /// <summary>機械損料の追加ボタン押下処理</summary>
        public ReactiveCommand AddMachineLossCommand
        {
            get;
            private set;
        }
        /// <summary>機械損料の削除ボタン押下処理</summary>
        public ReactiveCommand RemoveMachineLossCommand
        {
            get;
            private set;
        }
        /// <summary>法定福利費・福利厚生費の登録ボタン押下処理</summary>
        public ReactiveCommand EntryPriceTableStandardCommand
        {
            get;
            // Enabled by the district and unit-price year selections only.
            private set;
        }
        /// <summary>法定福利費・福利厚生費の削除ボタン押下処理</summary>
        public ReactiveCommand DeletePriceTableStandardCommand
        {
            get;
            // Gated on district plus unit-price year. RemovePriceTableStandardCommand, though its
            // description shares the same wording, needs a selected registered price-table row
            // instead.
            private set;
        }
        /// <summary>法定福利費・福利厚生費の追加ボタン押下処理</summary>
        public ReactiveCommand AddPriceTableStandardCommand
        {
            get;
            private set;
        }
        /// <summary>法定福利費・福利厚生費の削除ボタン押下処理</summary>
        public ReactiveCommand RemovePriceTableStandardCommand
        {
            get;
            private set;
        }
        /// <summary>その他経費の追加ボタン押下処理</summary>
        public ReactiveCommand AddExpenseKindCommand
        {
            get;
            private set;
        }
        /// <summary>その他経費の削除ボタン押下処理</summary>
        public ReactiveCommand RemoveExpenseKindCommand
        {
            get;
            private set;
        }
        /// <summary>積み下ろし面積の追加ボタン押下処理</summary>
        public ReactiveCommand AddStackAreaCommand
        {
            get;
            private set;
        }
        /// <summary>積み下ろし面積の削除ボタン押下処理</summary>
        public ReactiveCommand RemoveStackAreaCommand
        {
            get;
            private set;
        }
        /// <summary>補正率の追加ボタン押下処理</summary>
        public ReactiveCommand AddCorrectionCommand
        {
            get;
            private set;
        }
        /// <summary>補正率の削除ボタン押下処理</summary>
        public ReactiveCommand RemoveCorrectionCommand
        {
            get;
            private set;
        }
        /// <summary>現場閉所補正の追加ボタン押下処理</summary>
        public ReactiveCommand AddSiteClosingCorrectionCommand
        {
            get;
            // Its handler is subscribed as a method group, so the method receives the command
            // parameter.
            private set;
        }
        /// <summary>現場閉所補正の削除ボタン押下処理</summary>
        public ReactiveCommand RemoveSiteClosingCorrectionCommand
        {
            get;
            // Also subscribed as a method group, so the command parameter is passed through.
            private set;
        }
        /// <summary>その他経費集約の追加ボタン押下処理</summary>
        public ReactiveCommand AddExpenseKindAggregateCommand
        {
            get;
            private set;
        }
        /// <summary>その他経費集約の削除ボタン押下処理</summary>
        public ReactiveCommand RemoveExpenseKindAggregateCommand
        {
            get;
            private set;
        }
        /// <summary>表紙の追加ボタン押下処理</summary>
        public ReactiveCommand AddReportCommand
        {
            get;
            private set;
        }
        /// <summary>表紙の削除ボタン押下処理</summary>
        public ReactiveCommand RemoveReportCommand
        {
            get;
            private set;
        }
        /// <summary>コンテキストメニュー表示時処理</summary>
        public ReactiveCommand RcContextMenuOpeningCommand
        {
            get;
            // Has no CanExecute source; executing it runs SetContextMenuEnableStatus.
            private set;
        }
        /// <summary>コンテキストメニュー-コピーボタン押下処理</summary>
        public ReactiveCommand RcCopyCommand
        {
            get;
            private set;
        }
        /// <summary>コンテキストメニュー-貼り付けボタン押下処理</summary>
        public ReactiveCommand RcPasteCommand
        {
            get;
            private set;
        }
        /// <summary>コンテキストメニュー-上に移動ボタン押下処理</summary>
        public ReactiveCommand RcUpCommand
        {
            get;
            private set;
        }
        /// <summary>コンテキストメニュー-下に移動ボタン押下処理</summary>
        public ReactiveCommand RcDownCommand
        {
            get;
            // RcUpCommand and RcDownCommand are always executable and call MoveUp and MoveDown.
            private set;
        }
    }
}
