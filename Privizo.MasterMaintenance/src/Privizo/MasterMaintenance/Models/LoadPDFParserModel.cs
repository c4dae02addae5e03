/*
 * Replaces the whole PDF-parser master and the orderer-to-parser links from one Excel file. Both
 * tables are emptied and filled again in one ModelHelper.Write call, and each parser's orderer
 * links are written right after the parser.
 */
using System;
using Privizo.Elements;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Excels;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// PDFパーサー読み込みのモデル
    /// </summary>
    public class LoadPDFParserModel
    {
        /// <summary>
        /// PDFパーサーと発注元への割り当てを置き換えます。
        /// </summary>
        public void Load(string path, PDFParserExcelVersion excelVersion, int userCode, DateTime now)
        {
            var excel = new PDFParserExcel(new FilePathElement(path), excelVersion);

            ModelHelper.Write((connection, transaction) =>
            {
                var parserDao = new PDFParserDao(connection);
                var ordererDao = new OrdererToPDFParserDao(connection);
                // Both deletes are unkeyed: every parser and every link is removed before the
                // file's content is inserted.
                parserDao.Delete();
                ordererDao.Delete();
                // Display order counts up from 1 in file order: the first parser gets 1, the
                // second gets 2.
                long displayOrder = 0;
                foreach (var parser in excel.PDFParsers)
                {
                    parserDao.Insert(new PDFParserDBEntity
                    {
                        PDFParserType = parser.PDFParserType,
                        PDFParserName = parser.PDFParserName,
                        Remarks = parser.Remarks,
                        DisplayOrder = ++displayOrder,
                        Enabled = true,
                        UpdateUserCode = userCode,
                        UpdateTimestamp = now,
                    });
                    // Links carry the parser type, so they join back to the parser row inserted
                    // just above.
                    foreach (var orderer in parser.Orderers)
                    {
                        ordererDao.Insert(new OrdererToPDFParserDBEntity { OrdererCode = orderer.OrdererCode, PDFParserType = parser.PDFParserType });
                    }
                }
            });
        }
    }
}
