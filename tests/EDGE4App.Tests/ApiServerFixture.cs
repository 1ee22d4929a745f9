using System;
using System.Net;
using System.Net.Sockets;
using EdgeApi;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace EDGE4App.Tests
{
    /// <summary>
    /// Runs the web API stand-in (stubs/EdgeApi) once in the test process on a free loopback port and
    /// points the app's WebApiCall at it through EDGE_API_URL. Changes made by one test (acknowledged
    /// alerts, thresholds, passwords, widget order) stay for the later tests of the collection.
    /// </summary>
    public class ApiServerFixture : IDisposable
    {
        public WebApplication App { get; }
        public string Url { get; }

        public ApiServerFixture()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = $"http://127.0.0.1:{port}/";
            App = ApiServer.Start(Url.TrimEnd('/'));
            Environment.SetEnvironmentVariable("EDGE_API_URL", Url);
        }

        public void Dispose()
        {
            App.StopAsync().GetAwaiter().GetResult();
        }
    }

    [CollectionDefinition("ApiServer")]
    public class ApiServerCollection : ICollectionFixture<ApiServerFixture>
    {
    }
}
