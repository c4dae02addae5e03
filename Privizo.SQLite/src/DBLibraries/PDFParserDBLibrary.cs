/*
 * Reads the PDF parsers of an orderer.
 */
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using Privizo.SQLite.Dao;
using System.Collections.Generic;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// Lists the PDF parser rows of one orderer code through a PDFParserDao built on the inherited
    /// Connection.
    /// </summary>
    public sealed class PDFParserDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// The path comes from a new PDFDBFile instance, not a static member.
        /// </summary>
        public PDFParserDBLibrary() : base(new PDFDBFile().DatabaseFilePath) { }

        public IEnumerable<PDFParserDBEntity> Select(string ordererCode)
        {
            var dao = new PDFParserDao(Connection);
            return dao.SelectList(ordererCode);
        }
    }
}
