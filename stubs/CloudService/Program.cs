// Stand-in for the app's cloud web service. Usage:
//   calrolix-cloud [--urls http://127.0.0.1:5055] [--store <folder>]
// The store folder holds store.json and files/; a missing store starts from the seed data.
using System;
using System.Linq;
using Microsoft.Extensions.Hosting;

namespace CloudService
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string Arg(string name, string fallback)
            {
                int i = Array.IndexOf(args, name);
                return i >= 0 && i + 1 < args.Length ? args[i + 1] : fallback;
            }
            var server = CloudServer.Start(Arg("--urls", "http://127.0.0.1:5055"), Arg("--store", "cloud-store"));
            Console.WriteLine($"cloud service on {server.Url} (api {server.Url}/api/, files {server.Url}/printerconfigfiles/), store {server.StoreFolder}");
            server.App.WaitForShutdown();
        }
    }
}
