/*
 * Hosts the server in this test process for the Server collection. It points XDG_DATA_HOME at a
 * new temporary folder, starts the two loopback HTTP servers on ports the system picks, and writes
 * a Configuration.xml that sends every outside URL to them. It then runs the server assembly's
 * entry point on a background thread and waits for IsAlive. Tests call the server through Get,
 * Post and PutMovie, which build /api/1.2 URLs from BaseUrl and map JSON with ServiceStack.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Renvetec.Api.Common;
using Renvetec.Api.Common.Requests;
using Renvetec.Api.Common.Results;
using Renvetec.BusinessLayer;
using Renvetec.StandIns;
using ServiceStack;
using Xunit;

namespace Renvetec.Tests
{
    /// <summary>
    /// The server started as Program.Main starts it, with its data folder in a temporary folder, its port
    /// (in Configuration.xml) free on this machine, and the hosts of the outside servers pointing at the stand-ins
    /// of stubs/ on loopback (the cloud, and TMDB and IMDb, with the catalogue Data/tmdb-catalogue.json).
    /// One server for all the tests of the collection.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        /// <summary>
        /// ApiKey of every test request: sent as this string in query strings and parsed to a Guid
        /// in request bodies.
        /// </summary>
        public const string Unity = "00000000-0000-0000-0000-000000000003";

        private readonly string _root;
        public string DataFolder { get; }
        public string BaseUrl { get; }
        /// <summary>
        /// The helpers block on .Result, so this 120 s timeout bounds each call.
        /// </summary>
        public HttpClient Http { get; } = new HttpClient { Timeout = TimeSpan.FromSeconds(120) };
        /// <summary>
        /// Built at field initialization, before the constructor body runs; Tmdb is built in the
        /// constructor instead.
        /// </summary>
        public CloudStandIn Cloud { get; } = new CloudStandIn(cataloguePath: Path.Combine(AppContext.BaseDirectory, "Data", "tmdb-catalogue.json"));
        public TmdbStandIn Tmdb { get; }

        public ServerFixture()
        {
            // A new folder for each fixture, so separate runs share no data. The variable is set
            // for the whole process before the server's entry point runs in it.
            var root = _root = Path.Combine(Path.GetTempPath(), "renvetec-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", root);
            DataFolder = Path.Combine(root, "Renvetec");
            Directory.CreateDirectory(DataFolder);

            // Start(0) lets the system choose a port and returns the base URL; its Authority
            // (host:port) fills the host-format settings.
            var cloud = Cloud.Start(0);
            Tmdb = new TmdbStandIn(Path.Combine(AppContext.BaseDirectory, "Data", "tmdb-catalogue.json"));
            var tmdb = Tmdb.Start(0);
            var cloudHost = new Uri(cloud).Authority;

            var port = FreePort();
            // Every outside URL points at one of the two loopback servers; ImdbUrl reuses the TMDB
            // server under imdb/.
            File.WriteAllText(Path.Combine(DataFolder, "Configuration.xml"),
                "<?xml version=\"1.0\"?><Configuration><Port>" + port + "</Port>" +
                "<CloudServerHostFormat>" + cloudHost + "</CloudServerHostFormat><OldCloudServerHostFormat>" + cloudHost + "</OldCloudServerHostFormat>" +
                "<CloudVersionUrl>" + cloud + "download/cloud-version.txt</CloudVersionUrl><SharingApiUrl>" + cloud + "api/1.1/json/app/</SharingApiUrl>" +
                "<PictureCdnUrl>" + cloud + "pictures/</PictureCdnUrl><DownloadsUrl>" + cloud + "download/</DownloadsUrl>" +
                "<TmdbApiUrl>" + tmdb + "</TmdbApiUrl><TmdbImageUrl>" + Tmdb.ImageBaseUrl + "</TmdbImageUrl><ImdbUrl>" + tmdb + "imdb/</ImdbUrl></Configuration>");
            BaseUrl = "http://127.0.0.1:" + port + "/";

            var main = typeof(LocalRenvetecController).Assembly.EntryPoint;
            // A background thread does not keep the process alive when the tests end; Main is
            // given an empty argument array.
            new Thread(() => main.Invoke(null, new object[] { new string[0] })) { IsBackground = true }.Start();

            // Waits up to 120 rounds of 500 ms, about 60 s. If the server never answers, the
            // constructor still returns and the first request fails instead.
            for (var i = 0; i < 120 && !IsAlive(); i++)
                Thread.Sleep(500);
        }

        public bool IsAlive()
        {
            try
            {
                return Http.GetAsync(BaseUrl + "api/1.2/IsAlive?ApiKey=" + Unity).Result.StatusCode == HttpStatusCode.OK;
            }
            catch (Exception)
            {
                // Any exception, such as a refused connection while the server is starting, counts
                // as not alive.
                return false;
            }
        }

        public static int FreePort()
        {
            // Port 0 asks the system for a free loopback port, read back from LocalEndpoint before
            // the listener stops.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>The query string of a request of the Unity client on the collection Default of a user</summary>
        public static string Query(Guid authKey)
        {
            return "ApiKey=" + Unity + "&AuthKey=" + authKey + "&Collection=Default";
        }

        /// <summary>GET /api/1.2/{name}?{query} read as T</summary>
        public T Get<T>(string name, string query)
        {
            // GetStringAsync throws on a status other than success, so a failing call surfaces in
            // the test as an exception.
            var json = Http.GetStringAsync(BaseUrl + "api/1.2/" + name + "?" + query).Result;
            return json.FromJson<T>();
        }

        /// <summary>POST /api/1.2/{name} with the DTO as JSON, read as T</summary>
        public T Post<T>(string name, object request)
        {
            var content = new StringContent(request.ToJson(), System.Text.Encoding.UTF8, "application/json");
            // Unlike Get, the body is read whatever the status code.
            var json = Http.PostAsync(BaseUrl + "api/1.2/" + name, content).Result.Content.ReadAsStringAsync().Result;
            return json.FromJson<T>();
        }

        /// <summary>A movie with its video, written as a client writes it</summary>
        public PutItemResult PutMovie(Guid authKey, Guid id, string title, string path, string hash)
        {
            return Post<PutItemResult>("PutItem", new PutItemRequest
            {
                ApiKey = Guid.Parse(Unity), AuthKey = authKey, Collection = "Default",
                PutItem = new PutItem { Id = id, Title = title, Type = ItemType.Movie, Creation = DateTime.UtcNow.Ticks, Modification = DateTime.UtcNow.Ticks, SeenState = SeenState.Unseen },
                PutVideo = new PutVideo { Id = id, Path = path, Hash = hash, TechnicalInfo = new TechnicalInfo() }
            });
        }

        public void Dispose()
        {
            // Null-conditional, so Dispose also works when the controller never started.
            RenvetecController.Instance?.StopService();
            Tmdb.Dispose();
            Cloud.Dispose();
            // The data is kept when RENVETEC_KEEP_TEST_DATA is set to any value; an IOException
            // during deletion is ignored.
            if (Environment.GetEnvironmentVariable("RENVETEC_KEEP_TEST_DATA") == null) try { Directory.Delete(_root, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// Links the name used by [Collection("Server")] to this fixture, so xUnit builds one
    /// ServerFixture and hands it to every test class of the collection.
    /// </summary>
    [CollectionDefinition("Server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
