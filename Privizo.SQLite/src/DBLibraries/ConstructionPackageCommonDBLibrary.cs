/*
 * Reads package data from one revision's package database. The constructor works out the file
 * path, and every method then builds a fresh DAO over the inherited Connection and returns that
 * DAO's result unchanged. The class puts in one object the reads that the single-purpose libraries
 * in this folder spread over separate classes. A caller holding one instance can therefore fetch a
 * package and its conditions, corrections, remarks and selections from the same file without
 * building several libraries. No method filters, sorts or caches anything, and nothing but the
 * connection is kept between calls.
 */
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBLibraries.Bases;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.SQLite.DBLibraries
{
    public sealed class ConstructionPackageCommonDBLibrary :BaseDBLibrary
    {
        /// <summary>
        /// The five arguments go straight into a ConstructionPackageDBFile, and only its
        /// DatabaseFilePath reaches the base constructor. Two instances built from the same five
        /// values point at the same file, and a change in any one value selects another revision's
        /// file.
        /// </summary>
        public ConstructionPackageCommonDBLibrary(string constructionPackageYear,
                                string constructionPackageMonth,
                                short constructionPackageRevision,
                                string constructionPackageOrdererCategoryCode,
                                string constructionPackageStandardCategoryCode)
            : base(new DBFiles.ConstructionPackageDBFile(constructionPackageYear,
                                constructionPackageMonth,
                                constructionPackageRevision,
                                constructionPackageOrdererCategoryCode,
                                constructionPackageStandardCategoryCode).DatabaseFilePath)
        { }

        /// <summary>
        /// Returns a single entity rather than a collection. What comes back when no row has this
        /// code is decided by ConstructionPackageDao.Select.
        /// </summary>
        public ConstructionPackageDBEntity SelectConstructionPackege(string constructionPackageCode)
        {
            var dao = new ConstructionPackageDao(Connection);
            return dao.Select(constructionPackageCode);
        }
        public IEnumerable<ConstructionPackageRemarksDBEntity> SelectRemarks(string constructionPackageCode)
        {
            var dao = new ConstructionPackageRemarksDao(Connection);
            return dao.Select(constructionPackageCode);
        }
        /// <summary>
        /// Calls SelectList, not Select, on the aggregate DAO. The DAOs in this class expose
        /// different method names, so each call must keep the name its own DAO offers.
        /// </summary>
        public IEnumerable<ExpenseKindAggregateSettingDBEntity> SelectAggregates(string constructionPackageCode)
        {
            var dao = new ConstructionPackageToExpenseKindAggregateDao(Connection);
            return dao.SelectList(constructionPackageCode);
        }
        public IEnumerable<ConstructionPackageToCorrectionDBEntity> SelectCorrections(string constructionPackageCode)
        {
            var dao = new ConstructionPackageToCorrectionDao(Connection);
            return dao.SelectList(constructionPackageCode);
        }
        /// <summary>
        /// Takes no package code, so formula types, like the formulas below, are read for the whole
        /// file rather than for one package.
        /// </summary>
        public IEnumerable<ConstructionPackageFormulaTypeDBEntity> SelectFormulaTypes()
        {
            var dao = new ConstructionPackageFormulaTypeDao(Connection);
            return dao.Select();
        }
        public IEnumerable<ConstructionPackageFormulaDBEntity> SelectFormulas()
        {
            var dao = new ConstructionPackageFormulaDao(Connection);
            return dao.SelectAll();
        }
        /// <summary>
        /// Uses the All variant of the condition extension DAO, the same one
        /// ConstructionPackageConditionExtensionAllDBLibrary uses, not
        /// ConstructionPackageConditionExtensionDao.
        /// </summary>
        public IEnumerable<ConstructionPackageConditionExtensionDBEntity> SelectConditions(string constructionPackageCode)
        {
            var dao = new ConstructionPackageConditionExtensionAllDao(Connection);
            return dao.SelectList(constructionPackageCode);
        }
        public IEnumerable<ConstructionPackageConditionInheritedConditionDBEntity> SelectInheritations(string constructionPackageCode)
        {
            var dao = new ConstructionPackageConditionInheritedConditionDao(Connection);
            return dao.Select(constructionPackageCode);
        }
        public IEnumerable<ConstructionPackageConditionDisableConditionDBEntity> SelectDisables(string constructionPackageCode)
        {
            var dao = new ConstructionPackageConditionDisableConditionDao(Connection);
            return dao.Select(constructionPackageCode);
        }
        public IEnumerable<ConstructionPackageCorrectionConditionDBEntity> SelectCorrectionConditions(string constructionPackageCode)
        {
            var dao = new ConstructionPackageCorrectionConditionDao(Connection);
            return dao.Select(constructionPackageCode);
        }
        /// <summary>
        /// Passes the package code to the DAO's SelectAll. Despite the method name, the call
        /// carries the code, and how the code is used is left to the DAO.
        /// </summary>
        public IEnumerable<ConstructionPackageConditionMaterialSelectionDBEntity> SelectMaterials(string constructionPackageCode)
        {
            var dao = new ConstructionPackageConditionMaterialSelectionDao(Connection);
            return dao.SelectAll(constructionPackageCode);
        }
        public IEnumerable<ConstructionPackageFreeLoanMachineSelectionDBEntity> SelectFreeLoanMachineSelections(string constructionPackageCode)
        {
            var dao = new ConstructionPackageFreeLoanMachineSelectionDao(Connection);
            return dao.Select(constructionPackageCode);
        }
        public IEnumerable<ConstructionPackageFreeLoanMachineValuationDBEntity> SelectFreeLoanMachineValuations(string constructionPackageCode)
        {
            var dao = new ConstructionPackageFreeLoanMachineValuationDao(Connection);
            return dao.Select(constructionPackageCode);
        }
        public IEnumerable<ConstructionPackageSuppliedGoodsSelectionDBEntity> SelectSuppliedGoodsSelections(string constructionPackageCode)
        {
            var dao = new ConstructionPackageSuppliedGoodsSelectionDao(Connection);
            return dao.Select(constructionPackageCode);
        }
        /// <summary>
        /// Like SelectConstructionPackege, returns one entity, while the details method below
        /// returns a collection for the same code.
        /// </summary>
        public ConstructionPackagePDFConditionDBEntity SelectConstructionPackagePDFCondition(string constructionPackegeCode)
        {
            var dao = new ConstructionPackagePDFConditionDao(Connection);
            return dao.Select(constructionPackegeCode);
        }
        public IEnumerable<ConstructionPackagePDFConditionDetailDBEntity> SelectConstructionPackagePDFConditionDetails(string constructionPackageCode)
        {
            var dao = new ConstructionPackagePDFConditionDetailDao(Connection);
            return dao.Select(constructionPackageCode);
        }
        public IEnumerable<ConstructionPackageConditionDeploymentDBEntity> SelectConditionDeployments(string constructionPackageCode)
        {
            var dao = new ConstructionPackageConditionDeploymentDao(Connection);
            return dao.Select(constructionPackageCode);
        }
    }
}
