/*
 * Shows fixed result messages, each owned by the application's main window: success notices for
 * PDF and Excel output that quote the written file path, and error notices for a failed save or
 * print.
 */
using System;
using System.Windows;

namespace Privizo.Common
{
    public class ReportMessageBox
    {
        public static void ShowMessageBoxPDFOutput(string filePath)
        {
            MessageBox.Show(App.PrivizoMainWindow, filePath + "をPDFで出力しました。", "PDF出力成功", MessageBoxButton.OK, MessageBoxImage.Information);
        }
        public static void ShowMessageBoxExcelOutput(string filePath)
        {
            MessageBox.Show(App.PrivizoMainWindow, filePath + "をExcelで出力しました。", "Excelで出力しました", MessageBoxButton.OK, MessageBoxImage.Information);
        }
        public static void ShowMessageBoxPDFExcelException()
        {
            // One message serves both PDF and Excel write failures; it asks the user to close the
            // target file if it is open and then try again.
            MessageBox.Show(App.PrivizoMainWindow, "ファイルを保存出来ませんでした" + Environment.NewLine +
                                          "保存先ファイルを実行してる場合、ファイルを終了してから再度実行してください。", "保存エラー", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        public static void ShowMessageBoxPrintException()
        {
            MessageBox.Show(App.PrivizoMainWindow, "ドキュメントを印刷出来ませんでした", "印刷エラー", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
