/*
 * Base of every connection class. Each instance owns one HttpClient, created lazily over a
 * DelegatingHandler that adds the product key header, turns cookies off and accepts gzip or
 * deflate responses. Derived classes build addresses with WebApi and call Get or Post. These
 * create the request through one static MessagePack converter, send it, throw ApiRequestException
 * for any status other than 200, and deserialize the body. ProductKey can change at any time,
 * because the handler reads it on each request.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Threading;
using System.Threading.Tasks;
using MessagePack;
using MessagePack.Resolvers;

namespace Privizo.WebClient
{
    public abstract class ConnectionBase
    {
        /// <summary>
        /// Lazy delays creating the HttpClient until Client is first read, and the default Lazy
        /// mode lets concurrent first reads share one instance.
        /// </summary>
        private readonly Lazy<HttpClient> clientLazy;

        internal PathBuilder PathBuilder { get; } = new PathBuilder();
        /// <summary>
        /// The instance's HttpClient and the ProductKey property share this handler, so a key set
        /// after the first request still applies to later ones.
        /// </summary>
        private readonly CustomHandler messageHandler = new CustomHandler();

        private class CustomHandler : DelegatingHandler
        {
            public CustomHandler()
            {
                this.InnerHandler = new HttpClientHandler()
                {
                    UseCookies = false,
                    AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate
                };
            }
            public string ProductKey { get; set; }
            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                // The header is added only when a key is set, so with a null key requests go out
                // without it.
                if (this.ProductKey != null)
                {
                    request.Headers.Add("X-Privizo-Key", this.ProductKey);
                }
                var sw = Stopwatch.StartNew();
                try
                {
                    return await base.SendAsync(request, cancellationToken);
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }
        public ConnectionBase()
        {
            // The client wraps this instance's handler, so each connection object sends through
            // its own handler and key.
            this.clientLazy = new Lazy<HttpClient>(() => new HttpClient(this.messageHandler)
            {
                //タイムアウトを200秒に設定する
                Timeout = TimeSpan.FromMilliseconds(2000 * 100)
            });
        }

        protected HttpClient Client
        {
            get
            {
                return this.clientLazy.Value;
            }
        }

        /// <summary>
        /// Static, so every connection instance of every derived type shares this one MessagePack
        /// converter.
        /// </summary>
        static readonly ContentConverterBase contentConverter = new MessagePackContentConverter();

        public string ProductKey
        {
            get
            {
                return this.messageHandler.ProductKey;
            }
            set
            {
                this.messageHandler.ProductKey = value;
            }
        }

        protected string WebApi(string actionPath)
        {
            return this.PathBuilder.GetWebApiPath(actionPath);
        }

        static ConnectionBase()
        {
            // Runs once per process, before the first ConnectionBase is used. It sets the
            // process-wide ServicePointManager callback so a certificate is accepted only when no
            // SSL policy errors are reported.
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; };
        }



        protected Task<T> Get<T>(string address)
        {
            return this.Get<T>(address, null);
        }

        protected async Task<T> Get<T>(string address, object query)
        {
            var path = address;
            // A null query leaves the address unchanged. Otherwise the string returned by
            // PathBuilder.CombineQuery becomes the request address.
            if (query != null)
            {
                path = await this.PathBuilder.CombineQuery(path, query);
            }
            // With null content the converter returns a request that has only the MessagePack
            // Accept header and no body, as a GET needs.
            using (var request = await contentConverter.CreateRequest(null))
            {
                request.RequestUri = new Uri(path);
                request.Method = System.Net.Http.HttpMethod.Get;

                using (var response = await this.Client.SendAsync(request))
                {
                    // The status is checked before parsing, so an error body is never passed to
                    // the deserializer.
                    this.EnsureSuccessStatusCode(response);
                    return await contentConverter.ParseResponse<T>(response);
                }
            }
        }
        protected async Task<T> Post<T>(string address, object content)
        {
            using (var request = await contentConverter.CreateRequest(content))
            {
                request.RequestUri = new Uri(address);
                request.Method = System.Net.Http.HttpMethod.Post;

                using (var response = await this.Client.SendAsync(request))
                {
                    this.EnsureSuccessStatusCode(response);
                    return await contentConverter.ParseResponse<T>(response);
                }
            }
        }
        /// <summary>
        /// Same as Post&lt;T&gt;, but discards the response body once the status is confirmed.
        /// </summary>
        protected async Task Post(string address, object content)
        {
            using (var request = await contentConverter.CreateRequest(content))
            {
                request.RequestUri = new Uri(address);
                request.Method = System.Net.Http.HttpMethod.Post;

                using (var response = await this.Client.SendAsync(request))
                {
                    this.EnsureSuccessStatusCode(response);
                }
            }
        }

        protected void EnsureSuccessStatusCode(System.Net.Http.HttpResponseMessage response)
        {
            // A 503 whose body is exactly the maintenance text becomes an ApiRequestException with
            // that text as its message. Any other 503 falls through to the generic branch below.
            if (response.StatusCode == HttpStatusCode.ServiceUnavailable && response.Content.ReadAsStringAsync().Result == "メンテナンス中...")
            {
                throw new ApiRequestException("メンテナンス中...", response.StatusCode);
            }
            // Only 200 counts as success, so 201, 204 and other 2xx codes also throw here. This
            // differs from HttpResponseMessage.EnsureSuccessStatusCode.
            if (response.StatusCode != HttpStatusCode.OK)
            {

                throw new ApiRequestException($"HTTPエラー {response.RequestMessage.RequestUri} {response.StatusCode}", response.StatusCode);
            }
        }
    }
}
