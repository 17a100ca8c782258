using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Practices.ServiceLocation;
using Newtonsoft.Json;
using ServiceStack.Logging;
using Renvetec.Common.Cache;
using Renvetec.Framework;

namespace Renvetec.Plugin.TMDB
{
    /// <summary>
    /// Calls of TMDB's web API (v3): GET {TmdbApiUrl}{path}?{query}[&amp;api_key=...], answers kept in the web cache
    /// </summary>
    internal class TmdbWebApi
    {
        /// <summary>
        /// Dates stay as text because Json.NET does not parse them, unknown fields are skipped, and
        /// null values leave the property at its default.
        /// </summary>
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            DateParseHandling = DateParseHandling.None,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            NullValueHandling = NullValueHandling.Ignore
        };

        /// <summary>
        /// Passed as a function so that a changed setting is read on each call.
        /// </summary>
        private readonly Func<int> _cacheDurationDays;

        public TmdbWebApi(Func<int> cacheDurationDays)
        {
            _cacheDurationDays = cacheDurationDays;
        }

        /// <summary>
        /// The answer of path (relative to the API base) read as T; null when TMDB has no such resource or cannot be reached
        /// </summary>
        public async Task<T> GetAsync<T>(string path, params KeyValuePair<string, string>[] parameters) where T : class
        {
            // Parameters with a null or empty value are dropped, and only the values are escaped.
            // Example: P("query", "a b") and P("year", null) give "query=a%20b".
            var query = string.Join("&", parameters
                .Where(p => !string.IsNullOrEmpty(p.Value))
                .Select(p => p.Key + "=" + Uri.EscapeDataString(p.Value)));
            // The key is left out of the address used as cache key
            var cacheKey = TmdbSettings.ApiUrl + path + (query.Length > 0 ? "?" + query : "");

            // The API key is added only to the fetched address, never to cacheKey, so one cache
            // entry serves any key.
            var url = cacheKey;
            Dictionary<HttpRequestHeader, string> headers = new Dictionary<HttpRequestHeader, string>
            {
                { HttpRequestHeader.Accept, "application/json" }
            };
            var apiKey = TmdbSettings.ApiKey;
            if (apiKey != null)
            {
                // A read access token goes in the header, which leaves the fetched address equal
                // to the cache key.
                if (IsReadAccessToken(apiKey))
                    headers[HttpRequestHeader.Authorization] = "Bearer " + apiKey;
                else
                    url += (query.Length > 0 ? "&" : "?") + "api_key=" + Uri.EscapeDataString(apiKey);
            }

            try
            {
                var reader = Resolve<IWebRequestHelper>() ?? new WebRequestHelper();
                var cache = Resolve<IWebCache>();
                byte[] data;
                if (cache != null)
                {
                    // A negative duration setting counts as 0 days.
                    var item = await cache.Get(cacheKey, TimeSpan.FromDays(Math.Max(0, _cacheDurationDays())), k => reader.GetDataAsync(url, null, null, 30000, null, headers));
                    data = item?.Data;
                }
                else
                {
                    data = await reader.GetDataAsync(url, null, null, 30000, null, headers);
                }

                // An empty answer counts as missing, just as a 404 does.
                if (data == null || data.Length == 0)
                    return null;
                return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(data), JsonSettings);
            }
            catch (HttpRequestException e) when (e.StatusCode == HttpStatusCode.NotFound)
            {
                // TMDB answers 404 for an unknown id
                return null;
            }
            catch (Exception e)
            {
                // Any other failure, such as a timeout, bad JSON or a server error, is logged and
                // also gives null, so callers cannot tell it from a missing resource.
                LogManager.GetLogger(typeof(TmdbScraper)).Warn("TMDB: " + cacheKey + ": " + e.Message, e);
                return null;
            }
        }

        public static KeyValuePair<string, string> P(string name, string value)
        {
            return new KeyValuePair<string, string>(name, value);
        }

        /// <summary>
        /// A v4 read access token (a JWT) goes in the Authorization header; a v3 key goes in the query
        /// </summary>
        private static bool IsReadAccessToken(string key)
        {
            // Example: a 32-character key with no dots goes in the query, while a long token with
            // three dot-separated parts goes in the header.
            return key.Length > 64 && key.Count(c => c == '.') == 2;
        }

        /// <summary>
        /// Any failure of the service locator gives null, not only its absence.
        /// </summary>
        private static T Resolve<T>() where T : class
        {
            try
            {
                return ServiceLocator.Current.GetInstance<T>();
            }
            catch (Exception)
            {
                // No service locator (tests and tries): plain downloads, no cache
                return null;
            }
        }
    }
}
