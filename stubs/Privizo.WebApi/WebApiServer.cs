/*
 * Stand-in for the program's web API, which is the maker's server and can't be had. A small
 * HttpListener server on 127.0.0.1 that answers the routes Privizo.WebClient's connections call
 * (<root>/<Area>/<Method>, GET with a query string, POST with a MessagePack map) in the same
 * MessagePack format (LZ4 block array; the resolvers of ContentConverterBase), with master data it
 * reads from the MariaDB master database (MasterReader). The reply type of a route is the return
 * type of the connection method of the same name. The collected error logs and user files are kept
 * in a folder. As a licence server stand-in, it refuses every licence activation, start of use and
 * deactivation.
 */
using MessagePack;
using MessagePack.Resolvers;
using Privizo.Types;
using Privizo.WebAPI.Entities.Licenses;
using Privizo.WebClient;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace Privizo.WebApi
{
    /// <summary>
    /// Start opens the listener and runs Listen in the background, which hands each request to
    /// Handle on its own task until Dispose closes the listener, and the error that GetContextAsync
    /// then raises ends the loop. Handle sends uploads straight to SaveUpload, and reads every
    /// other request's keys as strings, from a MessagePack body for POST or from the decoded query
    /// otherwise. Answer serves a few fixed routes itself, and for any other route it finds the
    /// WebClient connection method by name and asks MasterReader for that method's generic result
    /// type, giving 404 when there is none. A null reply type leaves the body empty, an exception
    /// becomes a 500 carrying its message, and the response is closed in every case.
    /// </summary>
    public sealed class WebApiServer : IDisposable
    {
        private static readonly MessagePackSerializerOptions options = MessagePackSerializerOptions.Standard
            .WithResolver(CompositeResolver.Create(NativeDateTimeResolver.Instance, ContractlessStandardResolverAllowPrivate.Instance, StandardResolver.Instance))
            .WithCompression(MessagePackCompression.Lz4BlockArray);

        private readonly HttpListener listener = new HttpListener();
        private readonly MasterReader reader;
        private readonly string dataCollectDirectory;

        public WebApiServer(int port, string connectionString, string dataCollectDirectory)
        {
            this.dataCollectDirectory = dataCollectDirectory;
            this.RootUrl = "http://127.0.0.1:" + port + "/";
            this.listener.Prefixes.Add(this.RootUrl);
            this.reader = new MasterReader(connectionString);
        }

        public string RootUrl { get; }

        public void Start()
        {
            this.listener.Start();
            Task.Run(this.Listen);
        }

        public void Dispose()
        {
            this.listener.Close();
        }

        private async Task Listen()
        {
            while (this.listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await this.listener.GetContextAsync();
                }
                catch (Exception) when (!this.listener.IsListening)
                {
                    return;
                }
                _ = Task.Run(() => this.Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                var route = context.Request.Url.AbsolutePath.Trim('/').Split('/');
                if (route.Length > 1 && route[0] == "DataCollect" && route[1] == "UploadUserFile")
                {
                    this.SaveUpload(context.Request);
                    return;
                }
                var keys = context.Request.HttpMethod == "POST" ? ReadBody(context.Request) : ReadQuery(context.Request.Url.Query);
                var status = this.Answer(route[0], route.Length > 1 ? route[1] : "", keys, out var type, out var value);
                response.StatusCode = (int)status;
                if (type != null)
                {
                    response.ContentType = "application/x-msgpack";
                    Write(response, MessagePackSerializer.Serialize(type, value, options));
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                response.StatusCode = (int)HttpStatusCode.InternalServerError;
                Write(response, Encoding.UTF8.GetBytes(ex.Message));
            }
            finally
            {
                response.Close();
            }
        }

        private HttpStatusCode Answer(string area, string method, IDictionary<string, string> keys, out Type type, out object value)
        {
            type = null;
            value = null;
            switch (area + "/" + method)
            {
                case "License/ActivateLicense":
                    type = typeof(ActivateLicenseResultEntity);
                    value = new ActivateLicenseResultEntity(default(LicenseKind), false, "This licence server stand-in activates no licence.");
                    return HttpStatusCode.OK;
                case "License/StartUsingLicense":
                    return HttpStatusCode.Unauthorized;
                case "License/DeactivateLicense":
                    return HttpStatusCode.Forbidden;
                case "License/GetLicenseDistrict":
                    type = typeof(LicenseDistrictEntity);
                    value = this.reader.ReadLicenseDistrict(keys["productKey"]);
                    return value == null ? HttpStatusCode.NotFound : HttpStatusCode.OK;
                case "DataCollect/InsertLog":
                    Directory.CreateDirectory(this.dataCollectDirectory);
                    File.AppendAllText(Path.Combine(this.dataCollectDirectory, keys["ProductKey"] + ".log"), keys["Log"] + Environment.NewLine);
                    return HttpStatusCode.OK;
                case "System/GetNow":
                    type = typeof(DateTime);
                    value = DateTime.Now;
                    return HttpStatusCode.OK;
                case "Notification/GetNotifications":
                    type = typeof(IList<WebAPI.Entities.Notifications.NotificationEntity>);
                    value = this.reader.ReadNotifications(keys["productKey"]);
                    return HttpStatusCode.OK;
            }
            var connection = typeof(ConnectionBase).Assembly.GetType("Privizo.WebClient." + area + "Connection");
            var call = connection?.GetMethod(method);
            if (call == null || !call.ReturnType.IsGenericType)
            {
                return HttpStatusCode.NotFound;
            }
            type = call.ReturnType.GetGenericArguments()[0];
            value = this.reader.Read(area, type, keys);
            return HttpStatusCode.OK;
        }

        /// <summary>DataCollect/UploadUserFile: keeps the request (part "json") and the files of one upload in a folder of their own.</summary>
        private void SaveUpload(HttpListenerRequest request)
        {
            var content = new StreamContent(request.InputStream);
            content.Headers.ContentType = MediaTypeHeaderValue.Parse(request.ContentType);
            var folder = Directory.CreateDirectory(Path.Combine(this.dataCollectDirectory, DateTime.Now.ToString("yyyyMMddHHmmssfff"))).FullName;
            foreach (var part in content.ReadAsMultipartAsync().Result.Contents)
            {
                var disposition = part.Headers.ContentDisposition;
                var name = Path.GetFileName((disposition.FileName ?? disposition.Name + ".json").Trim('"'));
                File.WriteAllBytes(Path.Combine(folder, name), part.ReadAsByteArrayAsync().Result);
            }
        }

        private static IDictionary<string, string> ReadQuery(string query)
        {
            return query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(pair => pair.Split(new[] { '=' }, 2))
                .ToDictionary(pair => Decode(pair[0]), pair => pair.Length > 1 ? Decode(pair[1]) : "");
        }

        private static string Decode(string text)
        {
            return Uri.UnescapeDataString(text.Replace('+', ' '));
        }

        private static IDictionary<string, string> ReadBody(HttpListenerRequest request)
        {
            using (var body = new MemoryStream())
            {
                request.InputStream.CopyTo(body);
                var map = MessagePackSerializer.Deserialize<Dictionary<string, object>>(body.ToArray(), options);
                return map.ToDictionary(p => p.Key, p => Convert.ToString(p.Value));
            }
        }

        private static void Write(HttpListenerResponse response, byte[] bytes)
        {
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
