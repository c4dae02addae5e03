/*
 * Reads a template's name and version from its version sheet once, while the record is being
 * built, and never lets an error escape: a failure is kept in HasError and DisplayString instead.
 * Each derived record passes its fixed name, which both locates ExcelTemplates\{name}.xlsx beside
 * the program and must equal cell B1.
 */
using ClosedXML.Excel;
using System;
using System.IO;

namespace Privizo.MasterMaintenance.ExcelVersions
{
    /// <summary>
    /// Excelテンプレートのバージョン
    /// テンプレートはプログラムと同じフォルダの「ExcelTemplates\{名称}.xlsx」に置き、
    /// その「バージョン」シートのB1に名称、B2にバージョン番号を持つ。
    /// </summary>
    public abstract record BaseExcelVersion
    {
        /// <summary>
        /// テンプレートを置くフォルダ
        /// </summary>
        public static string TemplateDirectory => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ExcelTemplates");

        protected BaseExcelVersion(string name)
        {
            Name = name;

            try
            {
                using (var workbook = new XLWorkbook(Path.Combine(TemplateDirectory, name + ".xlsx")))
                {
                    var sheet = workbook.Worksheet("バージョン");

                    // Cell(1, 2) is B1 and Cell(2, 2) is B2; B2 holding "3" gives Version 3 and "…
                    // ver.3", while "3.1" or an empty cell fails the check.
                    if (sheet.Cell(1, 2).GetString() != name || !int.TryParse(sheet.Cell(2, 2).GetString(), out int version))
                    {
                        throw new FormatException("バージョンシートが不正です。");
                    }

                    Version = version;
                    DisplayString = $"{Name} ver.{Version}";
                }
            }
            catch (Exception ex)
            {
                // Every failure lands here, including a missing file or sheet; Version then stays
                // 0.
                HasError = true;
                DisplayString = $"{Name} テンプレート読み込みエラー：{ex.Message}";
            }
        }

        /// <summary>
        /// 名称（「バージョン」シートのB1）
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// バージョン番号（「バージョン」シートのB2）
        /// </summary>
        public int Version { get; }

        /// <summary>
        /// テンプレートを読み込めなかったか
        /// </summary>
        public bool HasError { get; }

        /// <summary>
        /// 表示用文字列
        /// </summary>
        public string DisplayString { get; }
    }
}
