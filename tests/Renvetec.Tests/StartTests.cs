/*
 * Checks that the server started by the shared fixture answers its API and its web page, refuses
 * an unknown API key, resolves every interface its Ninject modules bind, and can run its start
 * steps again. The binding test reads the modules' source files from the repository, found by
 * climbing from the test output folder to the solution file, so the source tree must sit above the
 * build output.
 */
using System;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using Ninject.Modules;
using Renvetec.Api.Common.Results;
using Renvetec.BusinessLayer;
using Xunit;

namespace Renvetec.Tests
{
    [Collection("Server")]
    public class StartTests
    {
        private readonly ServerFixture _server;

        public StartTests(ServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public void TheServerAnswersIsAliveAndTheWebPage()
        {
            var isAlive = _server.Get<IsAliveResult>("IsAlive", "ApiKey=" + ServerFixture.Unity);
            Assert.Equal(Renvetec.Api.Common.ErrorCode.Success, isAlive.ErrorCode);
            Assert.Equal("4.27.278", isAlive.ServerVersion);

            // A path the server has no route for still returns the web page HTML, so only its
            // title is checked.
            var page = _server.Http.GetStringAsync(_server.BaseUrl + "any/unknown/page").Result;
            Assert.Contains("<title>Renvetec</title>", page);
        }

        [Fact]
        public void IsAliveRefusesAnUnknownApiKey()
        {
            var isAlive = _server.Get<IsAliveResult>("IsAlive", "ApiKey=" + Guid.NewGuid());
            Assert.Equal(Renvetec.Api.Common.ErrorCode.BadApiKey, isAlive.ErrorCode);
        }

        [Fact]
        public void TheKernelResolvesEveryBoundInterface()
        {
            // Each concrete Ninject module in the business layer assembly is taken, and the bound
            // names come from the text of its source file, not from the kernel, by matching
            // Bind<Name> with a plain or dotted name.
            var modules = typeof(LocalRenvetecController).Assembly.GetTypes()
                .Where(t => typeof(NinjectModule).IsAssignableFrom(t) && !t.IsAbstract);
            var bound = modules.SelectMany(t => System.Text.RegularExpressions.Regex
                    .Matches(System.IO.File.ReadAllText(FindSource(t.Name + ".cs")), @"Bind<([\w.]+)>")
                    .Select(m => m.Groups[1].Value))
                .ToArray();
            // Keeps a regex or source lookup that finds nothing from letting the loop below pass
            // with no checks.
            Assert.True(bound.Length > 20);

            var types = typeof(LocalRenvetecController).Assembly.GetTypes().Concat(typeof(ServiceStack.Logging.ILog).Assembly.GetTypes()).Concat(typeof(ServiceStack.Service).Assembly.GetTypes());
            foreach (var name in bound)
            {
                // A name matches an interface by simple name or by namespace suffix, searched in
                // the business layer and two ServiceStack assemblies; First throws when none
                // matches, which fails the test.
                var type = types.First(t => t.IsInterface && (t.Name == name || t.FullName.EndsWith("." + name)));
                Assert.NotNull(ServiceLocator.Current.GetInstance(type));
            }
        }

        [Fact]
        public void TheStartRunsItsStepsAndReportsTheLicenceOfTheFramework()
        {
            // The service is started again by the same steps; the placeholder licence of the web framework is refused last
            Assert.Equal(StartResult.RegisterLicense, RenvetecController.Instance.Start());
            // After the restart the service must report as running, and IsAlive with the fixture's
            // key must still succeed.
            Assert.True(RenvetecController.Instance.StatusService());
            Assert.Equal(Renvetec.Api.Common.ErrorCode.Success, _server.Get<IsAliveResult>("IsAlive", "ApiKey=" + ServerFixture.Unity).ErrorCode);
        }

        private static string FindSource(string fileName)
        {
            var dir = new System.IO.DirectoryInfo(AppContext.BaseDirectory);
            // Climbs parent folders from the output folder until one holds Renvetec.sln, taken as
            // the repository root.
            while (!System.IO.File.Exists(System.IO.Path.Combine(dir.FullName, "Renvetec.sln")))
                dir = dir.Parent;
            // Searches the server project's source tree recursively for the file name and takes
            // the first match; First throws when no file has that name.
            return System.IO.Directory.GetFiles(System.IO.Path.Combine(dir.FullName, "src", "Renvetec.Server.NAS"), fileName, System.IO.SearchOption.AllDirectories).First();
        }
    }
}
