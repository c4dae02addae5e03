/*
 * Reads the PDF parser rows for one orderer code into a list before the connection opened by
 * ModelHelper.Read is disposed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// PDFパーサーのモデル
    /// </summary>
    public class PDFParserModel
    {
        public List<PDFParserDBEntity> Get(string ordererCode)
        {
            return ModelHelper.Read(connection => new PDFParserDao(connection).Select(ordererCode).ToList());
        }
    }
}
