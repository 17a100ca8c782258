// Stand-in for ServiceStack.Client (ServiceStack 4.x), which no registry serves here: JsonServiceClient on
// System.Net.Http.HttpClient and WebServiceException. A request DTO goes to {BaseUri}/json/reply/{TypeName}
// (GET/DELETE: its properties in the query string, with ServiceStack.Text's QueryStringSerializer; POST/PUT/PATCH:
// as a JSON body); responses are read with ServiceStack.Text; a non-success status throws WebServiceException.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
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
    /// <summary>The error of a service call: the HTTP status and what the body said (its ResponseStatus).</summary>
    public class WebServiceException : Exception
    {
        public WebServiceException()
        {
        }

        public WebServiceException(string message)
            : base(message)
        {
        }

        public WebServiceException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public int StatusCode { get; set; }
        public string StatusDescription { get; set; }
        public NameValueCollection ResponseHeaders { get; set; } = new NameValueCollection();
        /// <summary>The body deserialized as the expected response type, when it could be.</summary>
        public object ResponseDto { get; set; }
        public string ResponseBody { get; set; }
        public ResponseStatus ResponseStatus { get; set; }

        public string ErrorCode => ResponseStatus?.ErrorCode ?? StatusDescription;
        public string ErrorMessage => ResponseStatus?.Message;
        public string ServerStackTrace => ResponseStatus?.StackTrace;
        public List<ResponseError> GetFieldErrors() => ResponseStatus?.Errors ?? new List<ResponseError>();

        public override string Message => ErrorMessage ?? base.Message;

        public bool IsAny400() => StatusCode >= 400 && StatusCode < 500;
        public bool IsAny500() => StatusCode >= 500 && StatusCode < 600;

        public override string ToString() =>
            $"{GetType().Name}: {StatusCode} {StatusDescription}: {Message}" + (ResponseBody == null ? "" : Environment.NewLine + ResponseBody);
    }

    /// <summary>A JSON client of ServiceStack services.</summary>
    public class JsonServiceClient : IDisposable
    {
        private static readonly HttpClient SharedClient = CreateSharedClient();

        public JsonServiceClient()
        {
            Headers = new NameValueCollection();
            UserAgent = "ServiceStack .NET Client";
        }

        public JsonServiceClient(string baseUri)
            : this()
        {
            SetBaseUri(baseUri);
        }

        public JsonServiceClient(string syncReplyBaseUri, string asyncOneWayBaseUri)
            : this()
        {
            SetBaseUri(syncReplyBaseUri);
            SyncReplyBaseUri = syncReplyBaseUri;
            AsyncOneWayBaseUri = asyncOneWayBaseUri;
        }

        public string Format => "json";
        public string ContentType => MimeTypes.Json;
        public string BaseUri { get; set; }
        /// <summary>Where a request DTO is sent: {BaseUri}/json/reply/.</summary>
        public string SyncReplyBaseUri { get; set; }
        public string AsyncOneWayBaseUri { get; set; }
        /// <summary>Per request (default: 100 s, as HttpWebRequest).</summary>
        public TimeSpan? Timeout { get; set; }
        public NameValueCollection Headers { get; }
        public string UserAgent { get; set; }
        public string BearerToken { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public bool AlwaysSendBasicAuthHeader { get; set; }
        public Action<HttpRequestMessage> RequestFilter { get; set; }
        public Action<HttpResponseMessage> ResponseFilter { get; set; }

        public void SetBaseUri(string baseUri)
        {
            BaseUri = baseUri;
            SyncReplyBaseUri = baseUri == null ? null : baseUri.TrimEnd('/') + "/" + Format + "/reply/";
            AsyncOneWayBaseUri = baseUri == null ? null : baseUri.TrimEnd('/') + "/" + Format + "/oneway/";
        }

        public void SetCredentials(string userName, string password)
        {
            UserName = userName;
            Password = password;
        }

        // ---- GET ----

        public TResponse Get<TResponse>(object requestDto) =>
            Send<TResponse>(HttpMethods.Get, ResolveTypedUrl(HttpMethods.Get, requestDto), null);

        public TResponse Get<TResponse>(string relativeOrAbsoluteUrl) =>
            Send<TResponse>(HttpMethods.Get, ToAbsoluteUrl(relativeOrAbsoluteUrl), null);

        public Task<TResponse> GetAsync<TResponse>(object requestDto, CancellationToken token = default) =>
            SendAsync<TResponse>(HttpMethods.Get, ResolveTypedUrl(HttpMethods.Get, requestDto), null, token);

        public Task<TResponse> GetAsync<TResponse>(string relativeOrAbsoluteUrl, CancellationToken token = default) =>
            SendAsync<TResponse>(HttpMethods.Get, ToAbsoluteUrl(relativeOrAbsoluteUrl), null, token);

        // ---- DELETE ----

        public TResponse Delete<TResponse>(object requestDto) =>
            Send<TResponse>(HttpMethods.Delete, ResolveTypedUrl(HttpMethods.Delete, requestDto), null);

        public TResponse Delete<TResponse>(string relativeOrAbsoluteUrl) =>
            Send<TResponse>(HttpMethods.Delete, ToAbsoluteUrl(relativeOrAbsoluteUrl), null);

        public Task<TResponse> DeleteAsync<TResponse>(object requestDto, CancellationToken token = default) =>
            SendAsync<TResponse>(HttpMethods.Delete, ResolveTypedUrl(HttpMethods.Delete, requestDto), null, token);

        public Task<TResponse> DeleteAsync<TResponse>(string relativeOrAbsoluteUrl, CancellationToken token = default) =>
            SendAsync<TResponse>(HttpMethods.Delete, ToAbsoluteUrl(relativeOrAbsoluteUrl), null, token);

        // ---- POST / PUT / PATCH ----

        public TResponse Post<TResponse>(object requestDto) =>
            Send<TResponse>(HttpMethods.Post, ResolveTypedUrl(HttpMethods.Post, requestDto), requestDto);

        public TResponse Post<TResponse>(string relativeOrAbsoluteUrl, object requestDto) =>
            Send<TResponse>(HttpMethods.Post, ToAbsoluteUrl(relativeOrAbsoluteUrl), requestDto);

        public Task<TResponse> PostAsync<TResponse>(object requestDto, CancellationToken token = default) =>
            SendAsync<TResponse>(HttpMethods.Post, ResolveTypedUrl(HttpMethods.Post, requestDto), requestDto, token);

        public Task<TResponse> PostAsync<TResponse>(string relativeOrAbsoluteUrl, object requestDto, CancellationToken token = default) =>
            SendAsync<TResponse>(HttpMethods.Post, ToAbsoluteUrl(relativeOrAbsoluteUrl), requestDto, token);

        public TResponse Put<TResponse>(object requestDto) =>
            Send<TResponse>(HttpMethods.Put, ResolveTypedUrl(HttpMethods.Put, requestDto), requestDto);

        public TResponse Put<TResponse>(string relativeOrAbsoluteUrl, object requestDto) =>
            Send<TResponse>(HttpMethods.Put, ToAbsoluteUrl(relativeOrAbsoluteUrl), requestDto);

        public Task<TResponse> PutAsync<TResponse>(object requestDto, CancellationToken token = default) =>
            SendAsync<TResponse>(HttpMethods.Put, ResolveTypedUrl(HttpMethods.Put, requestDto), requestDto, token);

        public Task<TResponse> PutAsync<TResponse>(string relativeOrAbsoluteUrl, object requestDto, CancellationToken token = default) =>
            SendAsync<TResponse>(HttpMethods.Put, ToAbsoluteUrl(relativeOrAbsoluteUrl), requestDto, token);

        public TResponse Patch<TResponse>(object requestDto) =>
            Send<TResponse>(HttpMethods.Patch, ResolveTypedUrl(HttpMethods.Patch, requestDto), requestDto);

        public Task<TResponse> PatchAsync<TResponse>(object requestDto, CancellationToken token = default) =>
            SendAsync<TResponse>(HttpMethods.Patch, ResolveTypedUrl(HttpMethods.Patch, requestDto), requestDto, token);

        /// <summary>POSTs the request DTO to its reply URL (as the real client's Send).</summary>
        public TResponse Send<TResponse>(object requestDto) => Post<TResponse>(requestDto);

        public Task<TResponse> SendAsync<TResponse>(object requestDto, CancellationToken token = default) =>
            PostAsync<TResponse>(requestDto, token);

        /// <summary>Sends with any verb: GET/DELETE/HEAD/OPTIONS put the DTO in the query string, others in a JSON body.</summary>
        public TResponse Send<TResponse>(string httpMethod, string absoluteUrl, object requestDto)
        {
            using (var cts = CreateTimeout(default))
            using (var request = CreateRequest(httpMethod, absoluteUrl, requestDto))
            using (var response = SharedClient.Send(request, HttpCompletionOption.ResponseContentRead, cts.Token))
            {
                ResponseFilter?.Invoke(response);
                byte[] body;
                using (var stream = response.Content.ReadAsStream(cts.Token))
                using (var ms = new MemoryStream())
                {
                    stream.CopyTo(ms);
                    body = ms.ToArray();
                }
                return HandleResponse<TResponse>(response, body);
            }
        }

        public async Task<TResponse> SendAsync<TResponse>(string httpMethod, string absoluteUrl, object requestDto,
            CancellationToken token = default)
        {
            using (var cts = CreateTimeout(token))
            using (var request = CreateRequest(httpMethod, absoluteUrl, requestDto))
            using (var response = await SharedClient.SendAsync(request, HttpCompletionOption.ResponseContentRead, cts.Token).ConfigureAwait(false))
            {
                ResponseFilter?.Invoke(response);
                var body = await response.Content.ReadAsByteArrayAsync(cts.Token).ConfigureAwait(false);
                return HandleResponse<TResponse>(response, body);
            }
        }

        // ---- files ----

        /// <summary>POSTs multipart/form-data: the DTO's properties as fields, then the file under fieldName.</summary>
        public TResponse PostFileWithRequest<TResponse>(string relativeOrAbsoluteUrl, FileInfo fileToUpload, object request,
            string fieldName = "upload")
        {
            using (var stream = fileToUpload.OpenRead())
                return PostFileWithRequest<TResponse>(relativeOrAbsoluteUrl, stream, fileToUpload.Name, request, fieldName);
        }

        public TResponse PostFileWithRequest<TResponse>(FileInfo fileToUpload, object request, string fieldName = "upload") =>
            PostFileWithRequest<TResponse>(ResolveTypedUrl(HttpMethods.Post, request), fileToUpload, request, fieldName);

        public TResponse PostFileWithRequest<TResponse>(Stream fileToUpload, string fileName, object request, string fieldName = "upload") =>
            PostFileWithRequest<TResponse>(ResolveTypedUrl(HttpMethods.Post, request), fileToUpload, fileName, request, fieldName);

        public TResponse PostFileWithRequest<TResponse>(string relativeOrAbsoluteUrl, Stream fileToUpload, string fileName,
            object request, string fieldName = "upload")
        {
            var url = ToAbsoluteUrl(relativeOrAbsoluteUrl);
            using (var cts = CreateTimeout(default))
            using (var message = new HttpRequestMessage(HttpMethod.Post, url))
            {
                var content = new MultipartFormDataContent();
                if (request != null)
                {
                    var fields = System.Web.HttpUtility.ParseQueryString(QueryStringSerializer.SerializeToString(request), Encoding.UTF8);
                    foreach (var key in fields.AllKeys.Where(k => k != null))
                        content.Add(new StringContent(fields[key] ?? string.Empty, Encoding.UTF8), QuoteValue(key));
                }
                var fileContent = new StreamContent(fileToUpload);
                fileContent.Headers.ContentType = MediaTypeHeaderValue.Parse(MimeTypes.GetMimeType(fileName ?? "file"));
                content.Add(fileContent, QuoteValue(fieldName), QuoteValue(fileName ?? "file"));
                message.Content = content;
                ApplyHeaders(message);
                using (var response = SharedClient.Send(message, HttpCompletionOption.ResponseContentRead, cts.Token))
                {
                    ResponseFilter?.Invoke(response);
                    byte[] body;
                    using (var stream = response.Content.ReadAsStream(cts.Token))
                    using (var ms = new MemoryStream())
                    {
                        stream.CopyTo(ms);
                        body = ms.ToArray();
                    }
                    return HandleResponse<TResponse>(response, body);
                }
            }
        }

        public TResponse PostFile<TResponse>(string relativeOrAbsoluteUrl, FileInfo fileToUpload, string mimeType = null,
            string fieldName = "upload") =>
            PostFileWithRequest<TResponse>(relativeOrAbsoluteUrl, fileToUpload, null, fieldName);

        // ---- URLs ----

        /// <summary>{SyncReplyBaseUri}{TypeName}, with the DTO's properties in the query string for GET/DELETE/HEAD/OPTIONS.</summary>
        public virtual string ResolveTypedUrl(string httpMethod, object requestDto)
        {
            if (requestDto == null)
                throw new ArgumentNullException(nameof(requestDto));
            if (SyncReplyBaseUri == null)
                throw new InvalidOperationException("The client has no base URI");
            var url = SyncReplyBaseUri + requestDto.GetType().Name;
            if (HasNoBody(httpMethod))
            {
                var queryString = QueryStringSerializer.SerializeToString(requestDto);
                if (!string.IsNullOrEmpty(queryString))
                    url += "?" + queryString;
            }
            return url;
        }

        public string ToAbsoluteUrl(string relativeOrAbsoluteUrl)
        {
            if (relativeOrAbsoluteUrl == null)
                throw new ArgumentNullException(nameof(relativeOrAbsoluteUrl));
            if (relativeOrAbsoluteUrl.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
                || relativeOrAbsoluteUrl.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                return relativeOrAbsoluteUrl;
            if (BaseUri == null)
                throw new InvalidOperationException("The client has no base URI for " + relativeOrAbsoluteUrl);
            return BaseUri.TrimEnd('/') + "/" + relativeOrAbsoluteUrl.TrimStart('/');
        }

        // ---- internals ----

        private static bool HasNoBody(string httpMethod) =>
            httpMethod == HttpMethods.Get || httpMethod == HttpMethods.Delete || httpMethod == HttpMethods.Head || httpMethod == HttpMethods.Options;

        private HttpRequestMessage CreateRequest(string httpMethod, string absoluteUrl, object requestDto)
        {
            var message = new HttpRequestMessage(new HttpMethod(httpMethod), absoluteUrl);
            if (requestDto != null && !HasNoBody(httpMethod))
            {
                var json = requestDto is string text ? text : JsonSerializer.SerializeToString(requestDto, requestDto.GetType());
                message.Content = new StringContent(json, Encoding.UTF8, MimeTypes.Json);
            }
            ApplyHeaders(message);
            return message;
        }

        private void ApplyHeaders(HttpRequestMessage message)
        {
            message.Headers.Accept.ParseAdd(MimeTypes.Json);
            if (!string.IsNullOrEmpty(UserAgent))
                message.Headers.TryAddWithoutValidation("User-Agent", UserAgent);
            if (!string.IsNullOrEmpty(BearerToken))
                message.Headers.Authorization = new AuthenticationHeaderValue("Bearer", BearerToken);
            else if (!string.IsNullOrEmpty(UserName) && (AlwaysSendBasicAuthHeader || Password != null))
                message.Headers.Authorization = new AuthenticationHeaderValue("Basic",
                    Convert.ToBase64String(Encoding.UTF8.GetBytes(UserName + ":" + Password)));
            foreach (var key in Headers.AllKeys.Where(k => k != null))
            {
                var value = Headers[key];
                if (!message.Headers.TryAddWithoutValidation(key, value) && message.Content != null)
                {
                    message.Content.Headers.Remove(key);
                    message.Content.Headers.TryAddWithoutValidation(key, value);
                }
            }
            RequestFilter?.Invoke(message);
        }

        private CancellationTokenSource CreateTimeout(CancellationToken token)
        {
            var cts = CancellationTokenSource.CreateLinkedTokenSource(token);
            cts.CancelAfter(Timeout ?? TimeSpan.FromSeconds(100));
            return cts;
        }

        private static TResponse HandleResponse<TResponse>(HttpResponseMessage response, byte[] body)
        {
            if (!response.IsSuccessStatusCode)
                throw CreateException<TResponse>(response, body);

            var type = typeof(TResponse);
            if (type == typeof(byte[]))
                return (TResponse)(object)body;
            if (type == typeof(Stream) || type == typeof(MemoryStream))
                return (TResponse)(object)new MemoryStream(body, writable: false);
            var text = Encoding.UTF8.GetString(body);
            if (type == typeof(string))
                return (TResponse)(object)text;
            if (string.IsNullOrWhiteSpace(text))
                return default;
            return JsonSerializer.DeserializeFromString<TResponse>(text);
        }

        private static WebServiceException CreateException<TResponse>(HttpResponseMessage response, byte[] body)
        {
            var text = body == null || body.Length == 0 ? null : Encoding.UTF8.GetString(body);
            var exception = new WebServiceException(response.ReasonPhrase ?? ((int)response.StatusCode).ToString())
            {
                StatusCode = (int)response.StatusCode,
                StatusDescription = response.ReasonPhrase,
                ResponseBody = text,
            };
            foreach (var header in response.Headers.Concat(response.Content.Headers))
                exception.ResponseHeaders[header.Key] = string.Join(", ", header.Value);

            var mediaType = response.Content.Headers.ContentType?.MediaType ?? string.Empty;
            if (text != null && (mediaType.Contains("json") || text.TrimStart().StartsWith("{")))
            {
                try
                {
                    exception.ResponseStatus = JsonSerializer.DeserializeFromString<ErrorResponse>(text)?.ResponseStatus;
                }
                catch (Exception)
                {
                    // not an error DTO
                }
                try
                {
                    if (typeof(TResponse) != typeof(string) && typeof(TResponse) != typeof(byte[]))
                        exception.ResponseDto = JsonSerializer.DeserializeFromString<TResponse>(text);
                }
                catch (Exception)
                {
                    // not the response type
                }
            }
            return exception;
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
