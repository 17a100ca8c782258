// Starts the stand-ins of the outside servers for tries:
//   dotnet run --project stubs -- cloud [port] [catalogue.json]
//   dotnet run --project stubs -- tmdb <catalogue.json> [port]
using System;
using System.Threading;
using Renvetec.StandIns;

namespace Renvetec.StandIns
{
    public static class StandInsProgram
    {
        public static int Main(string[] args)
        {
            if (args.Length >= 1 && args[0] == "cloud")
            {
                var cloud = new CloudStandIn(cataloguePath: args.Length > 2 ? args[2] : null);
                Console.WriteLine("Cloud stand-in on " + cloud.Start(args.Length > 1 ? int.Parse(args[1]) : 0));
            }
            else if (args.Length >= 2 && args[0] == "tmdb")
            {
                var tmdb = new TmdbStandIn(args[1]);
                Console.WriteLine("TMDB stand-in on " + tmdb.Start(args.Length > 2 ? int.Parse(args[2]) : 0));
            }
            else
            {
                Console.WriteLine("usage: cloud [port] [catalogue.json] | tmdb <catalogue.json> [port]");
                return 1;
            }

            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
