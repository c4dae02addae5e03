// Stand-in for GrapeCity ActiveReports' report model, GrapeCity.ActiveReports.PageReportModel (the
// library is not served here): the parts of a report definition that the project reads and edits.
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.PageReportModel
{
    public class Report
    {
        public List<DataSource> DataSources { get; } = new List<DataSource>();

        public List<IDataSet> DataSets { get; } = new List<IDataSet>();

        public PageHeaderFooter PageHeader { get; set; }

        public PageHeaderFooter PageFooter { get; set; }

        public Body Body { get; } = new Body();

        public Length PageWidth { get; set; }

        public Length PageHeight { get; set; }
    }

    public class DataSource
    {
        public string Name { get; set; }
    }

    public interface IDataSet
    {
        string Name { get; set; }
    }

    public class Body
    {
        public List<ReportItem> ReportItems { get; } = new List<ReportItem>();
    }

    /// <summary>
    /// Empty in this stub; the library's Style carries font, color and border settings.
    /// </summary>
    public class Style
    {
    }

    public class PageHeaderFooter
    {
        public Length Height { get; set; }

        public bool PrintOnFirstPage { get; set; }

        public bool PrintOnLastPage { get; set; }

        public Style Style { get; set; } = new Style();

        public List<ReportItem> ReportItems { get; } = new List<ReportItem>();
    }

    public class ReportItem
    {
        public string Name { get; set; }

        public Length Top { get; set; }
    }

    public class FixedPage : ReportItem
    {
        public List<ReportItem> ReportItems { get; } = new List<ReportItem>();
    }

    public class Tablix : ReportItem
    {
        public TablixBody TablixBody { get; } = new TablixBody();

        public Length FixedWidth { get; set; }

        public Length FixedHeight { get; set; }
    }

    public class TablixBody
    {
        public List<TablixColumn> TablixColumns { get; } = new List<TablixColumn>();

        public List<TablixRow> TablixRows { get; } = new List<TablixRow>();
    }

    public class TablixColumn
    {
        public Length Width { get; set; }
    }

    public class TablixRow
    {
        public Length Height { get; set; }
    }

    /// <summary>A size written as a number and a unit, e.g. "1.5in".</summary>
    public struct Length
    {
        private readonly string value;

        public Length(string value)
        {
            this.value = value;
        }

        public static implicit operator Length(string value) => new Length(value);

        public override string ToString() => value ?? "0in";
    }
}
