// Plain stand-in for the vendor's cloud (the servers that RenvetecClient, RenvetecV3Client and the cloud attribution call),
// on the ServiceStack stand-in's self-host. It computes no metadata: the attribution gives its own address, the version
// file the cloud version, a licence is always refused, and every other call gets the plain "nothing known" answer of its
// result ({"ErrorCode":"NotFound"}, with an empty TechnicalInfo for the best technical info of a hash), an upload the
// "not done" one ({"ErrorCode":"Failed"}).
// But its id service (ScraperIdRequest), a small working replacement: a registry in memory that gives a TMDB, IMDB or
// TheTVDB id its ZMediaDb id (a new number the first time, the same one after) and keeps the link; asked from ZMediaDb
// to another kind, or from one kind to another, it answers the linked id, else NotFound.
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Threading.Tasks;
using ServiceStack;
using ServiceStack.Web;

namespace Renvetec.StandIns
{
    public class CloudStandIn : AppSelfHostBase
    {
        private readonly string _cloudVersion;
        /// <summary>The id registry: "{kind}:{id}" -> ZMediaDb id, and "ZMediaDb:{id}" -> "{kind}:{id}" of each linked id</summary>
        private readonly ConcurrentDictionary<string, string> _zMediaDbIds = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<string, ConcurrentDictionary<string, string>> _linkedIds = new ConcurrentDictionary<string, ConcurrentDictionary<string, string>>();
        private long _lastZMediaDbId;

        public CloudStandIn(string cloudVersion = "4.27.278")
            : base("Renvetec cloud stand-in")
        {
            _cloudVersion = cloudVersion;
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
            string zMediaDbId;
            if (typeRequest == "ZMediaDb")
                zMediaDbId = _linkedIds.ContainsKey(value) ? value : null;
            else if (typeResult == "ZMediaDb")
            {
                zMediaDbId = _zMediaDbIds.GetOrAdd(typeRequest + ":" + value, key => System.Threading.Interlocked.Increment(ref _lastZMediaDbId).ToString());
                _linkedIds.GetOrAdd(zMediaDbId, key => new ConcurrentDictionary<string, string>())[typeRequest] = value;
            }
            else
                _zMediaDbIds.TryGetValue(typeRequest + ":" + value, out zMediaDbId);
            if (zMediaDbId == null || typeResult == "ZMediaDb")
                return zMediaDbId;
            string result;
            return _linkedIds[zMediaDbId].TryGetValue(typeResult, out result) ? result : null;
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
