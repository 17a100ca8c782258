using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Renvetec.BusinessLayer;
using ServiceStack;
using Xunit;

namespace Renvetec.Tests
{
    /// <summary>
    /// The server started as Program.Main starts it, with its data folder in a temporary folder and its port
    /// (in Configuration.xml) free on this machine. One server for all the tests of the collection.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        public const string Unity = "00000000-0000-0000-0000-000000000003";

        public string DataFolder { get; }
        public string BaseUrl { get; }
        public HttpClient Http { get; } = new HttpClient { Timeout = TimeSpan.FromSeconds(120) };

        public ServerFixture()
        {
            var root = Path.Combine(Path.GetTempPath(), "renvetec-tests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", root);
            DataFolder = Path.Combine(root, "Renvetec");
            Directory.CreateDirectory(DataFolder);

            var port = FreePort();
            File.WriteAllText(Path.Combine(DataFolder, "Configuration.xml"),
                "<?xml version=\"1.0\"?><Configuration><Port>" + port + "</Port></Configuration>");
            BaseUrl = "http://127.0.0.1:" + port + "/";

            var main = typeof(LocalRenvetecController).Assembly.EntryPoint;
            new Thread(() => main.Invoke(null, new object[] { new string[0] })) { IsBackground = true }.Start();

            for (var i = 0; i < 120 && !IsAlive(); i++)
                Thread.Sleep(500);
        }

        private bool IsAlive()
        {
            try
            {
                return Http.GetAsync(BaseUrl + "api/1.2/IsAlive?ApiKey=" + Unity).Result.StatusCode == HttpStatusCode.OK;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>GET /api/1.2/{name}?{query} read as T</summary>
        public T Get<T>(string name, string query)
        {
            var json = Http.GetStringAsync(BaseUrl + "api/1.2/" + name + "?" + query).Result;
            return json.FromJson<T>();
        }

        /// <summary>POST /api/1.2/{name} with the DTO as JSON, read as T</summary>
        public T Post<T>(string name, object request)
        {
            var content = new StringContent(request.ToJson(), System.Text.Encoding.UTF8, "application/json");
            var json = Http.PostAsync(BaseUrl + "api/1.2/" + name, content).Result.Content.ReadAsStringAsync().Result;
            return json.FromJson<T>();
        }

        public void Dispose()
        {
            RenvetecController.Instance?.StopService();
        }
    }

    [CollectionDefinition("Server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
