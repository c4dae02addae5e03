/*
 * Fetches the PDF result for one orderer code. The member name comes from the parameter, so
 * renaming it changes the request.
 */
using Privizo.WebAPI.Entities.PDF;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Privizo.WebClient
{
    public class PDFConnection : ConnectionBase
    {
        public Task<PDFResultEntity> GetPDF(string ordererCode)
        {
            return Get<PDFResultEntity>(this.WebApi("PDF/GetPDF"),
                new
                {
                    ordererCode
                });
        }
    }
}
