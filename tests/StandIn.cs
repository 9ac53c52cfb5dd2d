using System;
using System.IO;
using System.Net;
using System.Net.HomeMatic;
using System.Net.Sockets;
using Stubs;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A fresh CCU stand-in on a free loopback port for each test.
    /// </summary>
    public class StandIn : IDisposable
    {
        private readonly CcuStandIn _standIn;
        private readonly StringWriter _requests = new StringWriter();

        public StandIn()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _standIn = new CcuStandIn(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ccu.xml"), _requests);
            _standIn.Start(port);
        }

        public string Url => _standIn.Url;

        /// <summary>
        /// The stand-in's lines so far, one per request.
        /// </summary>
        public string Requests => _requests.ToString();

        public QuariRia Connect() => new QuariRia(Url);

        public void Dispose() => _standIn.Stop();
    }
}
