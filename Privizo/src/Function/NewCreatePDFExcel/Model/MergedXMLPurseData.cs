/*
 * Collects the parse results of several documents into one set of lists, walking the inputs in
 * order and skipping any input whose ParseData is null and any list that is null. Each usable
 * input adds at most one overview record and appends all of its other records, so record order
 * follows input order. The combine type comes from the first usable input that is not Normal. All
 * properties are set once here and stay fixed afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using XMLParserLibrary.Entities;
using Privizo.Types;

namespace Privizo.Function.NewCreatePDFExcel.Model
{
    public class MergedXMLPurseData
    {
        /// <summary>
        /// The loop, Any and First each enumerate xmlParses, so it must give the same items on
        /// every pass. An empty sequence leaves every list empty and the combine type Normal.
        /// </summary>
        public MergedXMLPurseData(IEnumerable<XMLExcelParse> xmlParses)
        {
            var overViewEntitys = new List<OverViewEntity>();
            var expenseValuEntities = new List<ExpenseValueEntity>();
            var uchiwakeEntities = new List<UchiwakeEntity>();
            var daikahyoEntities = new List<DaikahyouEntity>();
            var tourokutankaEntities = new List<TourokutankaEntity>();
            var sekisanSuuryoEntities = new List<SekisanSuuryoEntity>();

            foreach (var xmlParse in xmlParses)
            {
                if (xmlParse.ParseData != null)
                {
                    if (xmlParse.ParseData.OverViewData != null)
                    {
                        // Only one overview record comes from each document, so OverViewDatas has
                        // one entry per document that supplies one. The other kinds are
                        // concatenated.
                        overViewEntitys.Add(xmlParse.ParseData.OverViewData);
                    }

                    if (xmlParse.ParseData.Expenses != null)
                    {
                        expenseValuEntities.AddRange(xmlParse.ParseData.Expenses);
                    }

                    if (xmlParse.ParseData.UchiwakeDatas != null)
                    {
                        uchiwakeEntities.AddRange(xmlParse.ParseData.UchiwakeDatas);
                    }

                    if(xmlParse.ParseData.DaikahyouDatas != null)
                    {
                        daikahyoEntities.AddRange(xmlParse.ParseData.DaikahyouDatas);
                    }

                    if(xmlParse.ParseData.TourokutankaDatas != null)
                    {
                        tourokutankaEntities.AddRange(xmlParse.ParseData.TourokutankaDatas);
                    }

                    if(xmlParse.ParseData.SekisanSuuryoDatas != null)
                    {
                        sekisanSuuryoEntities.AddRange(xmlParse.ParseData.SekisanSuuryoDatas);
                    }
                }
            }

            OverViewDatas = overViewEntitys;
            // Example: if the inputs carry Normal, A and B in that order, the result is A, and
            // later non-Normal values are ignored. If every input is Normal or has null ParseData,
            // the result is Normal. First repeats the Any test, so it always finds a match when it
            // runs.
            CombineType = xmlParses.Any(x => x.ParseData != null && x.ParseData.CombineType != CombineType.Normal)
                ? xmlParses.First(x => x.ParseData != null && x.ParseData.CombineType != CombineType.Normal).ParseData.CombineType
                : CombineType.Normal;
            ExpenseValueDatas = expenseValuEntities;
            UchiwakeDatas = uchiwakeEntities;
            DaikahyouDatas = daikahyoEntities;
            TourokutankaDatas = tourokutankaEntities;
            SekisanSuuryoDatas = sekisanSuuryoEntities;
        }

        /// <summary>
        /// Each property holds the List built above, typed as IEnumerable for callers.
        /// </summary>
        public IEnumerable<OverViewEntity> OverViewDatas { get; private set; }
        public CombineType CombineType { get; private set; }
        public IEnumerable<ExpenseValueEntity> ExpenseValueDatas { get; private set; }
        public IEnumerable<UchiwakeEntity> UchiwakeDatas { get; private set; }
        public IEnumerable<DaikahyouEntity> DaikahyouDatas { get; private set; }
        public IEnumerable<TourokutankaEntity> TourokutankaDatas { get; private set; }
        public IEnumerable<SekisanSuuryoEntity> SekisanSuuryoDatas { get; private set; }
    }
}
