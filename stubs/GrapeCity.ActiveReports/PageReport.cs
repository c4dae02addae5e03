// Stand-in for GrapeCity ActiveReports' PageReport, PageDocument and printing (the library is not
// served here). The report engine is not rebuilt: a report keeps its template and the names of its
// data sources and data sets; rendering and printing ask the LocateDataSource handlers for each
// data set, as the engine would, and then fail with NotSupportedException, since no page can be
// laid out here.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.IO;

namespace GrapeCity.ActiveReports
{
    public class PageReport : IDisposable
    {
        public PageReport()
        {
            Document = new PageDocument(this);
        }

        public PageReport(TextReader reader)
            : this()
        {
            Load(reader);
        }

        public Report Report { get; private set; } = new Report();

        public PageDocument Document { get; }

        /// <summary>The reports combined into this one by ReportCombiner.</summary>
        internal List<PageReport> Parts { get; } = new List<PageReport>();

        /// <summary>Reads the template (report definition XML): only the names of its data sources and data sets are kept.</summary>
        public void Load(TextReader reader)
        {
            var definition = XDocument.Load(reader);
            var report = new Report();
            report.DataSources.AddRange(definition.Descendants().Where(x => x.Name.LocalName == "DataSource")
                .Select(x => new DataSource { Name = (string)x.Attribute("Name") }));
            report.DataSets.AddRange(definition.Descendants().Where(x => x.Name.LocalName == "DataSet")
                .Select(x => (IDataSet)new NamedDataSet((string)x.Attribute("Name"))));
            Report = report;
        }

        public void Dispose()
        {
        }

        internal IEnumerable<IDataSet> AllDataSets() => Report.DataSets.Concat(Parts.SelectMany(x => x.AllDataSets()));

        private sealed class NamedDataSet : IDataSet
        {
            public NamedDataSet(string name)
            {
                Name = name;
            }

            public string Name { get; set; }
        }
    }

    public delegate void LocateDataSourceEventHandler(object sender, LocateDataSourceEventArgs args);

    public class LocateDataSourceEventArgs : EventArgs
    {
        public LocateDataSourceEventArgs(IDataSet dataSet)
        {
            DataSet = dataSet;
        }

        public IDataSet DataSet { get; }

        /// <summary>The rows of the data set: a DataTable or an enumerable of objects; set by the handler.</summary>
        public object Data { get; set; }
    }

    public interface ISettings
    {
        NameValueCollection GetSettings();
    }

    public static class PrintExtension
    {
        /// <summary>Asks the handlers for the data, then fails: no printer output can be made here.</summary>
        public static void Print(this PageDocument document, bool showPrintDialog, bool showPrintProgressDialog, bool usePrintingThread = true)
        {
            document.LocateAllData();
            throw new NotSupportedException("Printing a report needs GrapeCity ActiveReports, which is not available in this build (stand-in); nothing was printed.");
        }
    }
}

namespace GrapeCity.ActiveReports.Document
{
    public class PageDocument
    {
        internal PageDocument(PageReport pageReport)
        {
            PageReport = pageReport;
        }

        public event LocateDataSourceEventHandler LocateDataSource;

        public PageReport PageReport { get; }

        /// <summary>Asks the handlers for the data, then fails: no PDF or Excel file can be made here.</summary>
        public void Render(IRenderingExtension renderingExtension, FileStreamProvider streams, NameValueCollection settings)
        {
            LocateAllData();
            throw new NotSupportedException($"Rendering a report ({renderingExtension?.GetType().Name}) needs GrapeCity ActiveReports, which is not available in this build (stand-in); no file was written.");
        }

        /// <summary>Raises LocateDataSource once for each data set of the report and of the reports combined into it.</summary>
        internal void LocateAllData()
        {
            foreach (var dataSet in PageReport.AllDataSets())
            {
                LocateDataSource?.Invoke(this, new LocateDataSourceEventArgs(dataSet));
            }
        }
    }
}
