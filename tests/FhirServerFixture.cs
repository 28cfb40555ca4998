using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Stubs.Fhir;

namespace Elvetia.Tests
{
    /// <summary>The FHIR server stand-in, seeded from tests/seed, on a free loopback port for the whole test class.</summary>
    public sealed class FhirServerFixture : IDisposable
    {
        public FhirServer Server { get; }
        public string BaseUrl => Server.BaseUrl;

        public FhirServerFixture()
        {
            Server = new FhirServer(FreePort(), Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed"));
            Server.Start();
        }

        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public void Dispose() => Server.Stop();
    }
}
