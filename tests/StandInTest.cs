using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using ElrobexServer;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Starts the server stand-in on a free loopback port with its own data file, and points a
    /// DrateNo client at it as a caller does.
    /// </summary>
    public abstract class StandInTest : IDisposable
    {
        protected readonly string BaseUrl = "http://127.0.0.1:" + FreePort() + "/";
        protected readonly StandInServer Server;
        protected readonly DrateNo.DrateNo Api;

        protected StandInTest()
        {
            Server = new StandInServer(BaseUrl, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json")));
            Server.Start();
            Api = new DrateNo.DrateNo("1.0") { InstanceUrl = BaseUrl };
        }

        protected static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        protected async Task SignIn()
        {
            Assert.True((await Api.Server.LoginAsync("anna", "secret")).Success);
        }

        public void Dispose()
        {
            Server.Stop();
        }
    }
}
