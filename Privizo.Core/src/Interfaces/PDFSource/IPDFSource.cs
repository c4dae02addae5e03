/*
 * Where a row came from in an imported PDF document.
 */
namespace Privizo.Core.Interfaces.PDFSource
{
    public interface IPDFSource
    {
    }
}
