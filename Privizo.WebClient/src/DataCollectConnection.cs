/*
 * Sends collected data to the server. UploadUserFile posts a multipart form holding the request
 * entity as JSON plus every listed file. AddLog wraps its arguments in a LogEntity and sends it
 * through the base class's MessagePack Post.
 */
using Newtonsoft.Json;
using Privizo.WebAPI.Entities.DataCollects;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.WebClient
{
    public class DataCollectConnection : ConnectionBase
    {

        public async Task UploadUserFile(UserFileEntity request, IEnumerable<string> filePaths)
        {
            var path = this.WebApi("DataCollect/UploadUserFile");
            var json = JsonConvert.SerializeObject(request);
            using (var form = new MultipartFormDataContent())
            {
                // The entity travels as JSON text in a part named json, not as MessagePack like
                // the other calls.
                form.Add(new StringContent(json), "json");

                List<ByteArrayContent> files = new List<ByteArrayContent>();
                foreach (string filePath in filePaths)
                {
                    // Each file is read fully into memory, so a missing path throws before
                    // anything is sent. All files share the part name file and keep their own file
                    // names.
                    var byteContent = new ByteArrayContent(File.ReadAllBytes(filePath));
                    byteContent.Headers.ContentType = MediaTypeHeaderValue.Parse("multipart/form-data");
                    form.Add(byteContent, "file", Path.GetFileName(filePath));
                    files.Add(byteContent);
                }

                try
                {

                    using (var response = await Client.PostAsync(path, form))
                    {
                        // This is HttpResponseMessage's own check, so any 2xx status passes and
                        // failures raise HttpRequestException rather than ApiRequestException.
                        response.EnsureSuccessStatusCode();
                    }
                }
                finally
                {
                    foreach (var byteContent in files)
                    {
                        byteContent.Dispose();
                    }
                }
            }
        }

        public Task AddLog(string productKey, string log, CancellationToken cancellationToken)
        {
            var request = new LogEntity()
            {
                ProductKey = productKey,
                Log = log
            };
            // The key is sent in the body here, separately from the header the handler adds when
            // ProductKey is set.
            return Post(this.WebApi("DataCollect/InsertLog"), request);
        }
    }
}
