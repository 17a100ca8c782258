// Plain stand-in for the vendor's cloud (the servers that RenvetecClient, RenvetecV3Client and the cloud attribution call),
// on the ServiceStack stand-in's self-host. It computes no metadata: the attribution gives its own address, the version
// file the cloud version, a licence is always refused, and every other call gets the plain "nothing known" answer of its
// result ({"ErrorCode":"NotFound"}, with an empty TechnicalInfo for the best technical info of a hash), an upload the
// "not done" one ({"ErrorCode":"Failed"}).
// But its id service (ScraperIdRequest), a small working replacement: a registry in memory that gives a TMDB, IMDB or
// TheTVDB id its ZMediaDb id (a new number the first time, the same one after) and keeps the link; asked from ZMediaDb
// to another kind, or from one kind to another, it answers the linked id, else NotFound. Started with the TMDB stand-in's
// catalogue, it knows which ids stand for the same movie or TV show (TMDB "id", "imdb_id", "tvdb_id") and links them to
// one ZMediaDb id, as the vendor's media database does. GetImdbRegexRequest gives the expressions that read the title
// page of the IMDb replacement (TmdbStandIn.ImdbRegex).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using ServiceStack;
using ServiceStack.Web;

namespace Renvetec.StandIns
{
    public class CloudStandIn : AppSelfHostBase
    {
        private readonly string _cloudVersion;
        /// <summary>The id registry: "{kind}:{id}" -> ZMediaDb id, and ZMediaDb id -> kind -> id of each linked id</summary>
        private readonly Dictionary<string, string> _zMediaDbIds = new Dictionary<string, string>();
        private readonly Dictionary<string, Dictionary<string, string>> _linkedIds = new Dictionary<string, Dictionary<string, string>>();
        /// <summary>"{kind}:{id}" -> the "{kind}:{id}" of the same catalogue entry</summary>
        private readonly Dictionary<string, string[]> _sameItem = new Dictionary<string, string[]>();
        private long _lastZMediaDbId;

        public CloudStandIn(string cloudVersion = "4.27.278", string cataloguePath = null)
            : base("Renvetec cloud stand-in")
        {
            _cloudVersion = cloudVersion;
            if (cataloguePath == null)
                return;
            var catalogue = JsonNode.Parse(File.ReadAllText(cataloguePath), null, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
            foreach (var entry in new[] { "movies", "tv" }.SelectMany(k => catalogue[k] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
            {
                var ids = new[] { "TMDB:" + entry["id"], "IMDB:" + entry["imdb_id"], "TheTVDB:" + entry["tvdb_id"] }.Where(k => !k.EndsWith(":")).ToArray();
                foreach (var id in ids)
                    _sameItem[id] = ids;
            }
        }

        /// <summary>The address of the stand-in, ending with '/'</summary>
        public string BaseUrl { get; private set; }

        /// <summary>The paths it was asked, in order</summary>
        public ConcurrentQueue<string> Requests { get; } = new ConcurrentQueue<string>();

        public override void Configure(Funq.Container container)
        {
            CustomErrorHttpHandlers[HttpStatusCode.NotFound] = new CloudAnswers(this);
        }

        /// <summary>Listens on http://127.0.0.1:{port}/ (0: a free port) and gives the address</summary>
        public string Start(int port)
        {
            if (port == 0)
            {
                var listener = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
            }
            BaseUrl = "http://127.0.0.1:" + port + "/";
            Init();
            Start(BaseUrl);
            return BaseUrl;
        }

        /// <summary>The id of the kind typeResult linked to the id of the kind typeRequest; a new ZMediaDb id for an id not yet known</summary>
        private string ScraperId(string value, string typeRequest, string typeResult)
        {
            if (string.IsNullOrWhiteSpace(value) || string.IsNullOrWhiteSpace(typeRequest) || string.IsNullOrWhiteSpace(typeResult))
                return null;
            lock (_linkedIds)
            {
                var key = typeRequest + ":" + value;
                string zMediaDbId;
                if (typeRequest == "ZMediaDb")
                    zMediaDbId = _linkedIds.ContainsKey(value) ? value : null;
                else if (!_zMediaDbIds.TryGetValue(key, out zMediaDbId) && (typeResult == "ZMediaDb" || _sameItem.ContainsKey(key)))
                {
                    zMediaDbId = (++_lastZMediaDbId).ToString();
                    _linkedIds[zMediaDbId] = new Dictionary<string, string>();
                    foreach (var id in _sameItem.TryGetValue(key, out var same) ? same : new[] { key })
                    {
                        _zMediaDbIds[id] = zMediaDbId;
                        _linkedIds[zMediaDbId][id.Substring(0, id.IndexOf(':'))] = id.Substring(id.IndexOf(':') + 1);
                    }
                }
                if (zMediaDbId == null || typeResult == "ZMediaDb")
                    return zMediaDbId;
                string result;
                return _linkedIds[zMediaDbId].TryGetValue(typeResult, out result) ? result : null;
            }
        }

        private class CloudAnswers : IServiceStackHandler
        {
            private readonly CloudStandIn _cloud;

            public CloudAnswers(CloudStandIn cloud)
            {
                _cloud = cloud;
            }

            public string RequestName => "Cloud";

            public Task ProcessRequestAsync(IRequest httpReq, IResponse httpRes, string operationName)
            {
                var path = httpReq.PathInfo ?? string.Empty;
                _cloud.Requests.Enqueue(path);

                string contentType = "application/json", body;
                if (path.EndsWith("cloud-version.txt", StringComparison.OrdinalIgnoreCase))
                {
                    contentType = "text/plain";
                    body = _cloud._cloudVersion;
                }
                else if (path.EndsWith("/ServerAttributionRequest", StringComparison.OrdinalIgnoreCase))
                    body = "{\"ErrorCode\":\"Success\",\"ServerAddress\":\"" + _cloud.BaseUrl + "\"}";
                else if (path.EndsWith("/LicenceRequest", StringComparison.OrdinalIgnoreCase))
                    body = "{\"ErrorCode\":\"InvalidLicence\"}";
                else if (path.EndsWith("/BestTechnicalInfoRequest", StringComparison.OrdinalIgnoreCase))
                    body = "{\"ErrorCode\":\"NotFound\",\"TechnicalInfo\":{}}"; // nothing known of the hash: empty technical info
                else if (path.EndsWith("/GetImdbRegexRequest", StringComparison.OrdinalIgnoreCase))
                    body = JsonSerializer.Serialize(new { ErrorCode = "Success", Regex = TmdbStandIn.ImdbRegex });
                else if (path.EndsWith("/ScraperIdRequest", StringComparison.OrdinalIgnoreCase))
                {
                    var id = _cloud.ScraperId(httpReq.QueryString["ScraperIdValueRequest"], httpReq.QueryString["ScraperIdTypeRequest"], httpReq.QueryString["ScraperIdTypeResult"]);
                    body = id == null ? "{\"ErrorCode\":\"NotFound\"}" : "{\"ErrorCode\":\"Success\",\"ScraperIdValueResult\":\"" + id + "\"}";
                }
                else if (path.IndexOf("Upload", StringComparison.OrdinalIgnoreCase) >= 0)
                    body = "{\"ErrorCode\":\"Failed\"}";
                else
                    body = "{\"ErrorCode\":\"NotFound\"}";

                httpRes.StatusCode = 200;
                httpRes.ContentType = contentType;
                httpRes.OutputStream.Write(body);
                httpRes.EndRequest();
                return Task.CompletedTask;
            }
        }
    }
}
