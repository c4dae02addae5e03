/*
 * Encodes request bodies and decodes response bodies for the connection classes. Each converter
 * builds a fresh HttpRequestMessage with no address or method, and the caller sets both
 * afterwards. One variant uses Newtonsoft.Json text. The other uses LZ4-compressed MessagePack
 * with a resolver chain that also handles types without serialization attributes.
 */
using MessagePack;
using MessagePack.Resolvers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace Privizo.WebClient
{
    abstract class ContentConverterBase
    {
        public abstract Task<HttpRequestMessage> CreateRequest(object content);
        public abstract Task<T> ParseResponse<T>(HttpResponseMessage response); 
    }
    class JsonContentConverter : ContentConverterBase
    {

        public override Task<HttpRequestMessage> CreateRequest(object content)
        {
            // JsonConvert turns null content into the text null, so this variant always attaches a
            // body, even for a GET.
            var request = new HttpRequestMessage();
            var buff = JsonConvert.SerializeObject(content);
            request.Content = new StringContent(buff, Encoding.UTF8, "application/json");
            return Task.FromResult(request);
        }

        public override async Task<T> ParseResponse<T>(HttpResponseMessage response)
        {
            return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
        }
    }
    class MessagePackContentConverter : ContentConverterBase
    {
        static readonly MessagePackSerializerOptions options;

        static MessagePackContentConverter()
        {
            // Resolvers are tried in order: native DateTime encoding first, then attribute-free
            // handling that includes private members, then the standard set.
            var resolver = CompositeResolver.Create(
                NativeDateTimeResolver.Instance,
                ContractlessStandardResolverAllowPrivate.Instance,
                StandardResolver.Instance
            );
            // Serialization compresses with Lz4BlockArray, and the same options object is used
            // when reading responses.
            options = MessagePackSerializerOptions.Standard.WithResolver(resolver)
                .WithCompression(MessagePackCompression.Lz4BlockArray);
        }

        public override Task<HttpRequestMessage> CreateRequest(object content)
        {
            var request = new HttpRequestMessage();
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/x-msgpack"));
            // Null content leaves the request without a body, which is the case Get relies on.
            if (content != null)
            {
                var requestContent = new ByteArrayContent(MessagePackSerializer.Serialize(content, options));
                // Any existing Content-Type is removed first, so the header holds only the
                // MessagePack media type.
                requestContent.Headers.Remove("Content-Type");
                requestContent.Headers.Add("Content-Type", "application/x-msgpack");
                request.Content = requestContent;
            }
            return Task.FromResult(request);
        }

        public override async Task<T> ParseResponse<T>(HttpResponseMessage response)
        {
            // The whole response body is buffered in memory before it is deserialized.
            var buff = await response.Content.ReadAsByteArrayAsync();
            try
            {
                return MessagePackSerializer.Deserialize<T>(buff, options);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
