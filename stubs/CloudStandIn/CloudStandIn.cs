// Plain stand-in for the vendor's cloud (the servers that RenvetecClient, RenvetecV3Client and the cloud attribution call),
// on the ServiceStack stand-in's self-host. It stores nothing and computes no metadata: the attribution gives its own
// address, the version file the cloud version, a licence is always refused, and every other call gets the plain
// "nothing known" answer of its result ({"ErrorCode":"NotFound"}, with an empty TechnicalInfo for the best technical
// info of a hash), an upload the "not done" one ({"ErrorCode":"Failed"}).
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
