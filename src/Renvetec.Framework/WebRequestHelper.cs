/*
 * Downloads a URL into memory with HttpClient. It sends a GET when no body is given and otherwise
 * POSTs the raw bytes, with optional Basic credentials and extra headers. GetDataAsync does the
 * work, GetData blocks on it and GetStringUtf8 decodes its bytes, so all three share the same
 * checks and events. OnStart fires once with the announced length when the headers arrive.
 * OnProgress then fires with the running total after each read in ReadFully.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace Renvetec.Framework
{
    public interface IWebRequestHelper
    {
        /// <summary>Raised with the length of the download when it starts.</summary>
        event Action<long> OnStart;

        /// <summary>Raised with the number of bytes read so far.</summary>
        event Action<long> OnProgress;

        /// <summary>
        /// timeout is in milliseconds; the default 100000 is 100 seconds.
        /// </summary>
        Task<byte[]> GetDataAsync(string url, string user = null, string password = null, int timeout = 100000, byte[] postData = null, Dictionary<HttpRequestHeader, string> headers = null);

        byte[] GetData(string url, string user = null, string password = null, int timeout = 100000, byte[] postData = null, Dictionary<HttpRequestHeader, string> headers = null);

        string GetStringUtf8(string url, string user = null, string password = null, int timeout = 100000, byte[] postData = null, Dictionary<HttpRequestHeader, string> headers = null);

        byte[] ReadFully(Stream stream, long length);
    }

    /// <summary>
    /// Downloads over HTTP (GET, or POST when data is given), with basic credentials, headers, timeout and progress.
    /// </summary>
    public class WebRequestHelper : IWebRequestHelper
    {
        public event Action<long> OnStart;

        public event Action<long> OnProgress;

        public async Task<byte[]> GetDataAsync(string url, string user = null, string password = null, int timeout = 100000, byte[] postData = null, Dictionary<HttpRequestHeader, string> headers = null)
        {
            using (var client = new HttpClient { Timeout = TimeSpan.FromMilliseconds(timeout) })
            using (var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url))
            {
                if (postData != null)
                    request.Content = new ByteArrayContent(postData);
                // Basic scheme: "user:password" in UTF-8, then base64. A null password gives
                // "user:", because concatenation treats null as empty.
                if (user != null)
                    request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password)));
                if (headers != null)
                {
                    foreach (var header in headers)
                    {
                        // A header name comes from the HttpRequestHeader enum name; only
                        // AcceptLanguage is rewritten to its hyphenated form.
                        request.Headers.TryAddWithoutValidation(header.Key.ToString().Replace("AcceptLanguage", "Accept-Language"), header.Value);
                    }
                }

                // ResponseHeadersRead returns once the headers arrive, so the body is streamed
                // through ReadFully with progress instead of being buffered first.
                using (var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead))
                {
                    // A non-success status throws HttpRequestException before OnStart is raised.
                    response.EnsureSuccessStatusCode();
                    // A missing Content-Length gives 0, which is what OnStart receives.
                    var length = response.Content.Headers.ContentLength ?? 0;
                    OnStart?.Invoke(length);
                    using (var stream = await response.Content.ReadAsStreamAsync())
                    {
                        return ReadFully(stream, length);
                    }
                }
            }
        }

        public byte[] GetData(string url, string user = null, string password = null, int timeout = 100000, byte[] postData = null, Dictionary<HttpRequestHeader, string> headers = null)
        {
            // Blocks the calling thread until the download ends; GetAwaiter().GetResult() throws
            // the exception itself, not an AggregateException.
            return GetDataAsync(url, user, password, timeout, postData, headers).GetAwaiter().GetResult();
        }

        public string GetStringUtf8(string url, string user = null, string password = null, int timeout = 100000, byte[] postData = null, Dictionary<HttpRequestHeader, string> headers = null)
        {
            var data = GetData(url, user, password, timeout, postData, headers);
            // The bytes are decoded as UTF-8 whatever charset the response declares.
            return data == null ? null : Encoding.UTF8.GetString(data);
        }

        public byte[] ReadFully(Stream stream, long length)
        {
            // A positive length presizes the memory stream; 0 or less starts it empty and lets it
            // grow.
            using (var memory = length > 0 ? new MemoryStream((int)length) : new MemoryStream())
            {
                // 81920 bytes is also the default buffer size of Stream.CopyTo.
                var buffer = new byte[81920];
                int read;
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    memory.Write(buffer, 0, read);
                    // The total so far is reported, not the size of this read: reads of 81920 and
                    // then 1000 bytes report 81920 and then 82920.
                    OnProgress?.Invoke(memory.Length);
                }
                return memory.ToArray();
            }
        }
    }
}
