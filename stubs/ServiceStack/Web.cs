// Stand-in for the HTTP side of the ServiceStack 4.x framework (ServiceStack.dll), which no registry serves here:
// HttpResult, RequestContext (per-request Items), the IResponse.EndRequest() extension, Stream.Write(string),
// and the System.Net.HttpListener-backed IRequest/IResponse (ServiceStack.Host.HttpListener) used by AppSelfHostBase.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using ServiceStack.Web;

namespace ServiceStack
{
    /// <summary>A service result that sets the status, content type, headers and body of the response itself.</summary>
    public class HttpResult : IHttpResult
    {
        public HttpResult()
            : this((object)null, null, HttpStatusCode.OK)
        {
        }

        public HttpResult(object response)
            : this(response, null, HttpStatusCode.OK)
        {
        }

        public HttpResult(object response, string contentType)
            : this(response, contentType, HttpStatusCode.OK)
        {
        }

        public HttpResult(object response, HttpStatusCode statusCode)
            : this(response, null, statusCode)
        {
        }

        public HttpResult(object response, string contentType, HttpStatusCode statusCode)
        {
            Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            Response = response;
            ContentType = contentType;
            StatusCode = statusCode;
        }

        public HttpResult(HttpStatusCode statusCode, string statusDescription = null)
            : this((object)null, null, statusCode)
        {
            StatusDescription = statusDescription;
        }

        public HttpResult(string responseText, string contentType)
            : this((object)null, contentType, HttpStatusCode.OK)
        {
            ResponseText = responseText;
        }

        public HttpResult(byte[] responseBytes, string contentType)
            : this((object)responseBytes, contentType, HttpStatusCode.OK)
        {
        }

        public HttpResult(Stream responseStream, string contentType)
            : this((object)null, contentType, HttpStatusCode.OK)
        {
            ResponseStream = responseStream;
        }

        public HttpResult(FileInfo fileResponse, bool asAttachment)
            : this(fileResponse, MimeTypes.GetMimeType(fileResponse.Name), asAttachment)
        {
        }

        public HttpResult(FileInfo fileResponse, string contentType = null, bool asAttachment = false)
            : this((object)null, contentType ?? MimeTypes.GetMimeType(fileResponse.Name), HttpStatusCode.OK)
        {
            FileInfo = fileResponse ?? throw new ArgumentNullException(nameof(fileResponse));
            if (asAttachment)
                Headers[HttpHeaders.ContentDisposition] = "attachment; filename=\"" + fileResponse.Name + "\"";
        }

        /// <summary>The body: a string, byte[], Stream, or an object serialized in the request's response content type.</summary>
        public object Response { get; set; }
        public string ResponseText { get; set; }
        public Stream ResponseStream { get; set; }
        public FileInfo FileInfo { get; set; }
        public string ContentType { get; set; }
        public HttpStatusCode StatusCode { get; set; }
        public string StatusDescription { get; set; }
        public Dictionary<string, string> Headers { get; }
        public Dictionary<string, string> Options => Headers;
        public List<Cookie> Cookies { get; } = new List<Cookie>();

        public int Status
        {
            get => (int)StatusCode;
            set => StatusCode = (HttpStatusCode)value;
        }

        public string Location
        {
            set
            {
                if (StatusCode == HttpStatusCode.OK)
                    StatusCode = HttpStatusCode.Redirect;
                Headers[HttpHeaders.Location] = value;
            }
        }

        public static HttpResult Redirect(string newLocationUri, HttpStatusCode redirectStatus = HttpStatusCode.Found)
        {
            var result = new HttpResult(redirectStatus);
            result.Headers[HttpHeaders.Location] = newLocationUri;
            return result;
        }
    }

    public static class HttpResponseExtensions
    {
        /// <summary>Ends the request: what was written is sent and nothing else (no service, no other writer) answers.</summary>
        public static void EndRequest(this IResponse httpRes, bool skipHeaders = false)
        {
            // skipHeaders is ignored in this stub, which only closes the response. ServiceStack
            // also adds the host's global response headers unless skipHeaders is true, and runs
            // the host's end-request handlers.
            if (httpRes == null || httpRes.IsClosed)
                return;
            httpRes.Close();
        }
    }

    public static class StreamWriteExtensions
    {
        /// <summary>Writes the text as UTF-8 (ServiceStack's <c>Stream.Write(string)</c>).</summary>
        public static void Write(this Stream stream, string text)
        {
            if (string.IsNullOrEmpty(text))
                return;
            var bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }
    }

    /// <summary>Per-request state: <c>RequestContext.Instance.Items</c> is the current request's own dictionary.</summary>
    public class RequestContext
    {
        public static readonly RequestContext Instance = new RequestContext();

        private static readonly AsyncLocal<IDictionary> CurrentItems = new AsyncLocal<IDictionary>();

        /// <summary>
        /// The items of the current request (a dictionary whose indexer gives null for a missing key).
        /// Outside a request, a dictionary of the current async flow.
        /// </summary>
        public virtual IDictionary Items
        {
            get
            {
                var items = CurrentItems.Value;
                if (items == null)
                    CurrentItems.Value = items = CreateItems();
                return items;
            }
            set => CurrentItems.Value = value;
        }

        /// <summary>Starts the items of a new request (called by the host in the request's async flow).</summary>
        public virtual void StartRequestContext()
        {
            CurrentItems.Value = CreateItems();
        }

        /// <summary>Forgets the items of the current request.</summary>
        public virtual void EndRequest()
        {
            var items = CurrentItems.Value;
            items?.Clear();
            CurrentItems.Value = null;
        }

        public T GetOrCreate<T>(Func<T> createFn)
        {
            var key = typeof(T).FullName;
            if (Items.Contains(key))
                return (T)Items[key];
            var value = createFn();
            Items[key] = value;
            return value;
        }

        private static IDictionary CreateItems() => Hashtable.Synchronized(new Hashtable());
    }
}

namespace ServiceStack.Host.HttpListener
{
    /// <summary>IRequest over a <see cref="HttpListenerRequest"/>; the body is read once and kept.</summary>
    public class ListenerRequest : IRequest
    {
        private readonly HttpListenerRequest request;
        private byte[] body;
        private NameValueCollection queryString;
        private NameValueCollection formData;
        private IHttpFile[] files;
        private string remoteIp;

        public ListenerRequest(HttpListenerContext context, string operationName = null)
        {
            Context = context ?? throw new ArgumentNullException(nameof(context));
            request = context.Request;
            OperationName = operationName;
            Response = new ListenerResponse(context.Response, this);
            PathInfo = NormalizePathInfo(request.Url);
        }

        public HttpListenerContext Context { get; }
        public object OriginalRequest => request;
        public IResponse Response { get; }
        public string OperationName { get; set; }
        public string Verb => request.HttpMethod?.ToUpperInvariant();
        public string HttpMethod => Verb;
        public string ContentType => request.ContentType;
        public string ResponseContentType { get; set; }
        public object Dto { get; set; }
        public Dictionary<string, object> Items { get; } = new Dictionary<string, object>();
        public NameValueCollection Headers => request.Headers;

        public NameValueCollection QueryString =>
            queryString ??= HttpUtility.ParseQueryString(request.Url?.Query ?? string.Empty, Encoding.UTF8);

        public NameValueCollection FormData
        {
            get
            {
                if (formData == null)
                    ParseForm();
                return formData;
            }
        }

        public IHttpFile[] Files
        {
            get
            {
                if (formData == null)
                    ParseForm();
                return files;
            }
        }

        public string RawUrl => request.RawUrl;
        public string AbsoluteUri => request.Url?.AbsoluteUri;
        public string PathInfo { get; }
        public string UserHostAddress => request.UserHostAddress;

        public string RemoteIp => remoteIp ??= XForwardedFor ?? XRealIp ?? request.RemoteEndPoint?.Address.ToString();

        public string XForwardedFor
        {
            get
            {
                var value = request.Headers[HttpHeaders.XForwardedFor];
                if (string.IsNullOrWhiteSpace(value))
                    return null;
                return value.Split(',')[0].Trim();
            }
        }

        public string XRealIp
        {
            get
            {
                var value = request.Headers[HttpHeaders.XRealIp];
                return string.IsNullOrWhiteSpace(value) ? null : value.Trim();
            }
        }

        public string UserAgent => request.UserAgent;
        public Uri UrlReferrer => request.UrlReferrer;
        public bool IsLocal => request.IsLocal;
        public bool IsSecureConnection => request.IsSecureConnection;

        public string[] AcceptTypes => request.AcceptTypes ?? Array.Empty<string>();

        public IDictionary<string, Cookie> Cookies
        {
            get
            {
                var map = new Dictionary<string, Cookie>(StringComparer.OrdinalIgnoreCase);
                foreach (Cookie cookie in request.Cookies)
                    map[cookie.Name] = cookie;
                return map;
            }
        }

        public Stream InputStream => new MemoryStream(GetRawBytes(), writable: false);
        public long ContentLength => request.ContentLength64 >= 0 ? request.ContentLength64 : GetRawBytes().Length;

        public byte[] GetRawBytes()
        {
            if (body != null)
                return body;
            if (!request.HasEntityBody)
                return body = Array.Empty<byte>();
            using (var ms = new MemoryStream())
            {
                request.InputStream.CopyTo(ms);
                body = ms.ToArray();
            }
            return body;
        }

        public string GetRawBody()
        {
            var bytes = GetRawBytes();
            var encoding = request.ContentEncoding ?? Encoding.UTF8;
            return bytes.Length == 0 ? string.Empty : encoding.GetString(bytes);
        }

        private void ParseForm()
        {
            formData = new NameValueCollection(StringComparer.OrdinalIgnoreCase);
            files = Array.Empty<IHttpFile>();
            var contentType = request.ContentType ?? string.Empty;
            if (contentType.StartsWith(MimeTypes.FormUrlEncoded, StringComparison.OrdinalIgnoreCase))
            {
                formData.Add(HttpUtility.ParseQueryString(GetRawBody(), Encoding.UTF8));
            }
            else if (contentType.StartsWith(MimeTypes.MultiPartFormData, StringComparison.OrdinalIgnoreCase))
            {
                var boundary = MultipartParser.GetBoundary(contentType);
                if (boundary != null)
                    files = MultipartParser.Parse(GetRawBytes(), boundary, formData).ToArray();
            }
        }

        private static string NormalizePathInfo(Uri url)
        {
            var path = url == null ? "/" : Uri.UnescapeDataString(url.AbsolutePath);
            if (string.IsNullOrEmpty(path))
                return "/";
            return path[0] == '/' ? path : "/" + path;
        }
    }

    /// <summary>IResponse over a <see cref="HttpListenerResponse"/>: writes are buffered and sent on Close.</summary>
    public class ListenerResponse : IResponse
    {
        private readonly HttpListenerResponse response;
        private readonly MemoryStream buffer = new MemoryStream();
        private readonly object closeLock = new object();
        private int statusCode = 200;
        private string statusDescription;
        private string contentType;

        public ListenerResponse(HttpListenerResponse response, IRequest request)
        {
            this.response = response ?? throw new ArgumentNullException(nameof(response));
            Request = request;
        }

        public object OriginalResponse => response;
        public IRequest Request { get; }
        public object Dto { get; set; }
        public Dictionary<string, object> Items { get; } = new Dictionary<string, object>();
        public bool IsClosed { get; private set; }

        public int StatusCode
        {
            get => statusCode;
            set => statusCode = value;
        }

        public string StatusDescription
        {
            get => statusDescription;
            set => statusDescription = value;
        }

        public string ContentType
        {
            get => contentType;
            set => contentType = value;
        }

        public bool KeepAlive
        {
            get => response.KeepAlive;
            set => response.KeepAlive = value;
        }

        /// <summary>The buffer of the body (sent on Close).</summary>
        public Stream OutputStream => buffer;

        public void AddHeader(string name, string value)
        {
            if (IsClosed)
                return;
            if (string.Equals(name, HttpHeaders.ContentType, StringComparison.OrdinalIgnoreCase))
            {
                ContentType = value;
                return;
            }
            if (string.Equals(name, HttpHeaders.ContentLength, StringComparison.OrdinalIgnoreCase))
                return;
            response.Headers[name] = value;
        }

        public void RemoveHeader(string name) => response.Headers.Remove(name);

        public string GetHeader(string name) =>
            string.Equals(name, HttpHeaders.ContentType, StringComparison.OrdinalIgnoreCase) ? ContentType : response.Headers[name];

        public void Redirect(string url)
        {
            StatusCode = (int)HttpStatusCode.Redirect;
            AddHeader(HttpHeaders.Location, url);
        }

        public void Write(string text)
        {
            if (IsClosed || string.IsNullOrEmpty(text))
                return;
            var bytes = Encoding.UTF8.GetBytes(text);
            buffer.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Empty in this stub, so the value given is dropped. ServiceStack sets the response's
        /// Content-Length here; this class sets it from the buffer length on Close or
        /// WriteStreamAndClose.
        /// </summary>
        public void SetContentLength(long contentLength)
        {
        }

        /// <summary>
        /// Empty in this stub, so nothing reaches the client before Close or WriteStreamAndClose.
        /// ServiceStack's Flush pushes what was written so far to the client.
        /// </summary>
        public void Flush()
        {
        }

        public void Close()
        {
            lock (closeLock)
            {
                if (IsClosed)
                    return;
                IsClosed = true;
            }
            try
            {
                WriteHeaders();
                response.ContentLength64 = buffer.Length;
                if (buffer.Length > 0)
                    response.OutputStream.Write(buffer.GetBuffer(), 0, (int)buffer.Length);
            }
            finally
            {
                CloseUnderlying();
            }
        }

        public void End() => Close();

        /// <summary>Sends the headers, then the stream (not buffered), and ends the response.</summary>
        public void WriteStreamAndClose(Stream stream)
        {
            lock (closeLock)
            {
                if (IsClosed)
                    return;
                IsClosed = true;
            }
            try
            {
                WriteHeaders();
                if (stream.CanSeek)
                    response.ContentLength64 = buffer.Length + (stream.Length - stream.Position);
                else
                    response.SendChunked = true;
                if (buffer.Length > 0)
                    response.OutputStream.Write(buffer.GetBuffer(), 0, (int)buffer.Length);
                stream.CopyTo(response.OutputStream);
            }
            finally
            {
                CloseUnderlying();
            }
        }

        /// <summary>Ends the response without a body (e.g. when the client went away).</summary>
        public void Abort()
        {
            lock (closeLock)
            {
                if (IsClosed)
                    return;
                IsClosed = true;
            }
            try
            {
                response.Abort();
            }
            catch (Exception)
            {
                // already gone
            }
        }

        private void WriteHeaders()
        {
            response.StatusCode = statusCode;
            if (!string.IsNullOrEmpty(statusDescription))
                response.StatusDescription = statusDescription;
            if (!string.IsNullOrEmpty(contentType))
                response.ContentType = contentType;
        }

        private void CloseUnderlying()
        {
            try
            {
                response.OutputStream.Close();
                response.Close();
            }
            catch (Exception)
            {
                // the client went away: nothing left to send to
            }
        }
    }

    /// <summary>A part of a multipart/form-data body that carried a file.</summary>
    public class HttpFile : IHttpFile
    {
        public string Name { get; set; }
        public string FileName { get; set; }
        public long ContentLength { get; set; }
        public string ContentType { get; set; }
        public Stream InputStream { get; set; }
    }

    internal static class MultipartParser
    {
        public static string GetBoundary(string contentType)
        {
            foreach (var part in contentType.Split(';'))
            {
                var kv = part.Trim();
                if (kv.StartsWith("boundary=", StringComparison.OrdinalIgnoreCase))
                    return kv.Substring("boundary=".Length).Trim('"');
            }
            return null;
        }

        public static List<IHttpFile> Parse(byte[] body, string boundary, NameValueCollection fields)
        {
            var files = new List<IHttpFile>();
            var delimiter = Encoding.ASCII.GetBytes("--" + boundary);
            var pos = IndexOf(body, delimiter, 0);
            while (pos >= 0)
            {
                pos += delimiter.Length;
                if (pos + 1 < body.Length && body[pos] == '-' && body[pos + 1] == '-')
                    break; // closing delimiter
                pos = SkipCrLf(body, pos);
                var headersEnd = IndexOf(body, new byte[] { 13, 10, 13, 10 }, pos);
                if (headersEnd < 0)
                    break;
                var headerText = Encoding.UTF8.GetString(body, pos, headersEnd - pos);
                var contentStart = headersEnd + 4;
                var next = IndexOf(body, delimiter, contentStart);
                if (next < 0)
                    break;
                var contentEnd = next;
                if (contentEnd >= 2 && body[contentEnd - 2] == 13 && body[contentEnd - 1] == 10)
                    contentEnd -= 2;

                string name = null, fileName = null, partContentType = null;
                foreach (var line in headerText.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var colon = line.IndexOf(':');
                    if (colon < 0)
                        continue;
                    var headerName = line.Substring(0, colon).Trim();
                    var headerValue = line.Substring(colon + 1).Trim();
                    if (headerName.Equals("Content-Disposition", StringComparison.OrdinalIgnoreCase))
                    {
                        name = GetParameter(headerValue, "name");
                        fileName = GetParameter(headerValue, "filename");
                    }
                    else if (headerName.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                    {
                        partContentType = headerValue;
                    }
                }

                var length = Math.Max(0, contentEnd - contentStart);
                if (fileName != null)
                {
                    var bytes = new byte[length];
                    Buffer.BlockCopy(body, contentStart, bytes, 0, length);
                    files.Add(new HttpFile
                    {
                        Name = name,
                        FileName = fileName,
                        ContentType = partContentType ?? MimeTypes.GetMimeType(fileName),
                        ContentLength = length,
                        InputStream = new MemoryStream(bytes, writable: false),
                    });
                }
                else if (name != null)
                {
                    fields.Add(name, Encoding.UTF8.GetString(body, contentStart, length));
                }
                pos = next;
            }
            return files;
        }

        private static string GetParameter(string headerValue, string parameter)
        {
            foreach (var part in headerValue.Split(';'))
            {
                var kv = part.Trim();
                var eq = kv.IndexOf('=');
                if (eq < 0)
                    continue;
                if (kv.Substring(0, eq).Trim().Equals(parameter, StringComparison.OrdinalIgnoreCase))
                    return kv.Substring(eq + 1).Trim().Trim('"');
            }
            return null;
        }

        private static int SkipCrLf(byte[] body, int pos)
        {
            if (pos + 1 < body.Length && body[pos] == 13 && body[pos + 1] == 10)
                return pos + 2;
            return pos;
        }

        private static int IndexOf(byte[] haystack, byte[] needle, int start)
        {
            for (var i = start; i <= haystack.Length - needle.Length; i++)
            {
                var found = true;
                for (var j = 0; j < needle.Length; j++)
                {
                    if (haystack[i + j] != needle[j])
                    {
                        found = false;
                        break;
                    }
                }
                if (found)
                    return i;
            }
            return -1;
        }
    }
}
