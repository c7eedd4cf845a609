using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using RDService;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RDService.Tests
{
    /// <summary>Service1 started and stopped as the service controller does.</summary>
    public class TestService : Service1
    {
        public void Start() { OnStart(null); }
        public void StopService() { OnStop(); }
    }

    /// <summary>
    /// The service on test ports, written into the test's Settings.ini through IniRW, with the
    /// scanner stand-in's sample folder.
    /// </summary>
    public class ServiceFixture : IDisposable
    {
        public const int Port = 11190;
        public static readonly string Samples = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/scanner"));
        public readonly TestService Service = new TestService();

        public ServiceFixture()
        {
            IniRW.WriteSettingFromINI("RDService", "RD_SERVICE_PORT", Port.ToString());
            IniRW.WriteSettingFromINI("RDService", "WCF_PORT", "8790");
            Environment.SetEnvironmentVariable("FENVARO_SCANNER", Samples);
            Service.Start();
            WaitForPort(true);
        }

        public void Dispose()
        {
            Service.StopService();
            WaitForPort(false);
        }

        public static void WaitForPort(bool open)
        {
            for (int i = 0; i < 100; i++, Thread.Sleep(100))
            {
                try { using (new TcpClient("127.0.0.1", Port)) if (open) return; }
                catch (SocketException) { if (!open) return; }
            }
            throw new TimeoutException("port " + Port + (open ? " never opened" : " never closed"));
        }

        public static string Send(string method, string body = "")
        {
            using (TcpClient client = new TcpClient("127.0.0.1", Port))
            {
                NetworkStream stream = client.GetStream();
                byte[] request = Encoding.UTF8.GetBytes(method + " / HTTP/1.1\r\nHost: 127.0.0.1\r\nContent-Length: "
                    + Encoding.UTF8.GetByteCount(body) + "\r\n\r\n" + body);
                stream.Write(request, 0, request.Length);
                return new StreamReader(stream, Encoding.UTF8).ReadToEnd();
            }
        }
    }

    [CollectionDefinition("service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture> { }
}
