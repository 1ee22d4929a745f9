// Stands in for the app's web API server: `dotnet run --project stubs/EdgeApi [url]` serves it until stopped.
using System;
using Microsoft.Extensions.Hosting;

namespace EdgeApi
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string url = args.Length > 0 ? args[0] : "http://127.0.0.1:5080";
            var app = ApiServer.Start(url);
            Console.WriteLine("EdgeApi listening on " + url);
            app.WaitForShutdown();
        }
    }
}
