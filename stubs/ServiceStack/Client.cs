// Stand-in for ServiceStack.Client (ServiceStack 4.x), which no registry serves here: JsonServiceClient on
// System.Net.Http.HttpClient and WebServiceException, with the members the project calls. A request DTO goes to
// {BaseUri}/json/reply/{TypeName} (GET: its properties in the query string, with ServiceStack.Text's
// QueryStringSerializer; POST: as a JSON body); responses are read with ServiceStack.Text; a non-success status
// throws WebServiceException.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ServiceStack.Text;

namespace ServiceStack
{
    /// <summary>The error of a service call: the HTTP status and the body.</summary>
    public class WebServiceException : Exception
    {
        /// <summary>
        /// Only the status and the raw body are kept here; ServiceStack's WebServiceException also
        /// reads the body's ResponseStatus and offers ErrorCode, ErrorMessage and ResponseDto.
        /// </summary>
        public WebServiceException(string message)
            : base(message)
        {
        }

        public int StatusCode { get; set; }
        public string StatusDescription { get; set; }
        public string ResponseBody { get; set; }

        public override string ToString() =>
            $"{GetType().Name}: {StatusCode} {StatusDescription}: {Message}" + (ResponseBody == null ? "" : Environment.NewLine + ResponseBody);
    }

    /// <summary>A JSON client of ServiceStack services.</summary>
    public class JsonServiceClient : IDisposable
    {
        private static readonly HttpClient SharedClient = CreateSharedClient();
        /// <summary>Per request, as HttpWebRequest.</summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(100);

        public JsonServiceClient(string baseUri)
        {
            BaseUri = baseUri;
        }

        public string BaseUri { get; }

        public TResponse Get<TResponse>(object requestDto) =>
            Send<TResponse>(new HttpRequestMessage(HttpMethod.Get, ReplyUrl(requestDto, true)));

        public Task<TResponse> GetAsync<TResponse>(object requestDto) =>
            SendAsync<TResponse>(new HttpRequestMessage(HttpMethod.Get, ReplyUrl(requestDto, true)));

        public Task<TResponse> GetAsync<TResponse>(string relativeOrAbsoluteUrl) =>
            SendAsync<TResponse>(new HttpRequestMessage(HttpMethod.Get, ToAbsoluteUrl(relativeOrAbsoluteUrl)));

        public TResponse Post<TResponse>(object requestDto) =>
            Send<TResponse>(new HttpRequestMessage(HttpMethod.Post, ReplyUrl(requestDto, false))
            {
                Content = new StringContent(JsonSerializer.SerializeToString(requestDto, requestDto.GetType()), Encoding.UTF8, MimeTypes.Json)
            });

        /// <summary>POSTs multipart/form-data: the DTO's properties as fields, then the file under fieldName.</summary>
        public TResponse PostFileWithRequest<TResponse>(string relativeOrAbsoluteUrl, FileInfo fileToUpload, object request,
            string fieldName = "upload")
        {
            using (var stream = fileToUpload.OpenRead())
            {
                var content = new MultipartFormDataContent();
                var fields = System.Web.HttpUtility.ParseQueryString(QueryStringSerializer.SerializeToString(request), Encoding.UTF8);
                foreach (var key in fields.AllKeys.Where(k => k != null))
                    content.Add(new StringContent(fields[key] ?? string.Empty, Encoding.UTF8), QuoteValue(key));
                var fileContent = new StreamContent(stream);
                fileContent.Headers.ContentType = MediaTypeHeaderValue.Parse(MimeTypes.GetMimeType(fileToUpload.Name));
                content.Add(fileContent, QuoteValue(fieldName), QuoteValue(fileToUpload.Name));
                return Send<TResponse>(new HttpRequestMessage(HttpMethod.Post, ToAbsoluteUrl(relativeOrAbsoluteUrl)) { Content = content });
            }
        }

        /// <summary>{BaseUri}/json/reply/{TypeName}, with the DTO's properties in the query string for a GET.</summary>
        private string ReplyUrl(object requestDto, bool inQueryString)
        {
            if (BaseUri == null)
                throw new InvalidOperationException("The client has no base URI");
            // This is always the predefined route; ServiceStack's client uses a [Route] attribute
            // on the DTO's type when one fits and falls back to the predefined route only
            // otherwise.
            var url = BaseUri.TrimEnd('/') + "/json/reply/" + requestDto.GetType().Name;
            var queryString = inQueryString ? QueryStringSerializer.SerializeToString(requestDto) : null;
            return string.IsNullOrEmpty(queryString) ? url : url + "?" + queryString;
        }

        private string ToAbsoluteUrl(string relativeOrAbsoluteUrl)
        {
            if (relativeOrAbsoluteUrl.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
                || relativeOrAbsoluteUrl.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                return relativeOrAbsoluteUrl;
            if (BaseUri == null)
                throw new InvalidOperationException("The client has no base URI for " + relativeOrAbsoluteUrl);
            return BaseUri.TrimEnd('/') + "/" + relativeOrAbsoluteUrl.TrimStart('/');
        }

        private static TResponse Send<TResponse>(HttpRequestMessage request) =>
            SendAsync<TResponse>(request).GetAwaiter().GetResult();

        private static async Task<TResponse> SendAsync<TResponse>(HttpRequestMessage request)
        {
            using (request)
            using (var cts = new CancellationTokenSource(Timeout))
            {
                request.Headers.Accept.ParseAdd(MimeTypes.Json);
                request.Headers.TryAddWithoutValidation("User-Agent", "ServiceStack .NET Client");
                using (var response = await SharedClient.SendAsync(request, HttpCompletionOption.ResponseContentRead, cts.Token).ConfigureAwait(false))
                {
                    var body = await response.Content.ReadAsByteArrayAsync(cts.Token).ConfigureAwait(false);
                    var text = Encoding.UTF8.GetString(body);
                    if (!response.IsSuccessStatusCode)
                        throw new WebServiceException(response.ReasonPhrase ?? ((int)response.StatusCode).ToString())
                        {
                            StatusCode = (int)response.StatusCode,
                            StatusDescription = response.ReasonPhrase,
                            ResponseBody = body.Length == 0 ? null : text,
                        };
                    if (typeof(TResponse) == typeof(string))
                        return (TResponse)(object)text;
                    return string.IsNullOrWhiteSpace(text) ? default : JsonSerializer.DeserializeFromString<TResponse>(text);
                }
            }
        }

        private static string QuoteValue(string value) => "\"" + (value ?? string.Empty).Replace("\"", "\\\"") + "\"";

        private static HttpClient CreateSharedClient()
        {
            var handler = new SocketsHttpHandler
            {
                AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate,
                UseCookies = false,
                PooledConnectionLifetime = TimeSpan.FromMinutes(5),
            };
            // As on .NET Framework, where the real client ran: ServicePointManager's callback decides about certificates.
            handler.SslOptions.RemoteCertificateValidationCallback = (sender, certificate, chain, errors) =>
            {
#pragma warning disable SYSLIB0014
                var callback = ServicePointManager.ServerCertificateValidationCallback;
#pragma warning restore SYSLIB0014
                return callback != null ? callback(sender, certificate, chain, errors) : errors == SslPolicyErrors.None;
            };
            return new HttpClient(handler) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
        }

        /// <summary>Nothing to release: connections are pooled and shared; requests in flight finish.</summary>
        public void Dispose()
        {
        }
    }
}
