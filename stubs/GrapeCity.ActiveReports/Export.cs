// Stand-in for GrapeCity ActiveReports' rendering and export types (the library is not served here):
// the output settings and targets that the project builds before it renders. Rendering itself fails
// in PageDocument.Render.
using System.Collections.Specialized;
using System.IO;

namespace GrapeCity.ActiveReports.Extensibility.Rendering
{
    public interface IRenderingExtension
    {
    }
}

namespace GrapeCity.ActiveReports.Rendering.IO
{
    public class FileStreamProvider
    {
        public FileStreamProvider(DirectoryInfo destinationDirectory, string baseName)
        {
            DestinationDirectory = destinationDirectory;
            BaseName = baseName;
        }

        public DirectoryInfo DestinationDirectory { get; }

        public string BaseName { get; }

        public bool OverwriteOutputFile { get; set; }
    }
}

namespace GrapeCity.ActiveReports.Export.Pdf.Page
{
    public class PdfRenderingExtension : GrapeCity.ActiveReports.Extensibility.Rendering.IRenderingExtension
    {
    }

    /// <summary>PDF output settings, as the name/value pairs handed to Render.</summary>
    public class Settings : NameValueCollection
    {
    }
}

namespace GrapeCity.ActiveReports.Export.Excel.Page
{
    public enum FileFormat
    {
        Xls,
        Xlsx,
    }

    public enum OpenXmlStandard
    {
        Transitional,
        Strict,
    }

    public class ExcelRenderingExtension : GrapeCity.ActiveReports.Extensibility.Rendering.IRenderingExtension
    {
    }

    public class ExcelRenderingExtensionSettings : ISettings
    {
        public FileFormat FileFormat { get; set; }

        public bool UseDefaultPalette { get; set; }

        public bool MultiSheet { get; set; }

        public string SheetName { get; set; }

        public OpenXmlStandard OpenXmlStandard { get; set; }

        public bool EnableToggles { get; set; }

        /// <summary>The settings as name/value pairs, under their property names.</summary>
        public NameValueCollection GetSettings()
        {
            return new NameValueCollection
            {
                { nameof(FileFormat), FileFormat.ToString() },
                { nameof(UseDefaultPalette), UseDefaultPalette.ToString() },
                { nameof(MultiSheet), MultiSheet.ToString() },
                { nameof(SheetName), SheetName },
                { nameof(OpenXmlStandard), OpenXmlStandard.ToString() },
                { nameof(EnableToggles), EnableToggles.ToString() },
            };
        }
    }
}

namespace GrapeCity.ActiveReports.Export.Excel.Section
{
    // Imported by the project with nothing used from it; a namespace only exists once it holds a type.
    internal static class NamespaceMarker
    {
    }
}
