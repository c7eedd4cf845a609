using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using FenvaRo;
using RDService;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RDService.Tests
{
    /// <summary>Service1 started and stopped as the service controller does.</summary>
    public class TestService : Service1
    {
        /// <summary>
        /// OnStart and OnStop are protected, so these wrappers let the fixture call them.
        /// </summary>
        public void Start() { OnStart(null); }
        public void StopService() { OnStop(); }
    }

    /// <summary>
    /// The management server stand-in, then the service on test ports (written into the test's
    /// Settings.ini through IniRW) with the scanner stand-in's sample folder and a new device record.
    /// </summary>
    public class ServiceFixture : IDisposable
    {
        public const int Port = 11190;
        /// <summary>
        /// Four folders up from the test output folder, then into stubs.
        /// </summary>
        public static readonly string Stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs"));
        public static readonly string Samples = Path.Combine(Stubs, "scanner");
        public readonly TestService Service = new TestService();
        private readonly Process server;
        /// <summary>
        /// The first line is taken as the start signal; later lines are read by PrintedOtp in the
        /// order printed.
        /// </summary>
        private readonly BlockingCollection<string> serverLines = new BlockingCollection<string>();

        public ServiceFixture()
        {
            server = Process.Start(new ProcessStartInfo("/usr/bin/python3", Path.Combine(Stubs, "management_server.py"))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            server.OutputDataReceived += (o, e) => { if (e.Data != null) serverLines.Add(e.Data); };
            server.BeginOutputReadLine();
            string started;
            Assert.True(serverLines.TryTake(out started, 60000), "the management server stand-in did not start");
            // Without the file, LoadNode starts from a new, empty record.
            File.Delete(AppDomain.CurrentDomain.BaseDirectory + "serialnumber_node.json");
            // Must precede Start, because Main_start reads the settings when the service starts.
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
            server.Kill();
        }

        public static T Channel<T>(string endpoint)
        {
            return new System.ServiceModel.ChannelFactory<T>(new System.ServiceModel.BasicHttpBinding(),
                "http://127.0.0.1:8790/" + endpoint).CreateChannel();
        }

        /// <summary>The OTP that the stand-in printed for the last phone verification.</summary>
        public string PrintedOtp()
        {
            string line;
            Assert.True(serverLines.TryTake(out line, 10000), "no OTP printed");
            // The OTP is the last space-separated word of the next unread line.
            return line.Substring(line.LastIndexOf(' ') + 1);
        }

        /// <summary>Phone verification, OTP validation and registration of env through the tray contract.</summary>
        public void Register(string env)
        {
            IRegister tray = Channel<IRegister>("IRegister");
            Assert.Contains("\"result_code\":0", tray.Invoke_Register("phone_verification", "9876543210"));
            Assert.Contains("\"result_code\":0", tray.Invoke_Register("otp_validation", PrintedOtp()));
            Assert.Contains("\"result_code\":0", tray.Invoke_Register("register", env));
        }

        public static void WaitForPort(bool open)
        {
            // Up to 100 tries, 100 ms apart, so about 10 seconds. The sleep runs after each try
            // that did not return.
            for (int i = 0; i < 100; i++, Thread.Sleep(100))
            {
                // A successful connection ends the wait for open; a refused one ends the wait for
                // closed.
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
                // The method goes where an HTTP verb would. Content-Length is the body's byte
                // count, so IsComplete accepts the request once it is all sent.
                byte[] request = Encoding.UTF8.GetBytes(method + " / HTTP/1.1\r\nHost: 127.0.0.1\r\nContent-Length: "
                    + Encoding.UTF8.GetByteCount(body) + "\r\n\r\n" + body);
                stream.Write(request, 0, request.Length);
                // ReadToEnd returns once the service shuts down and closes the socket after
                // answering.
                return new StreamReader(stream, Encoding.UTF8).ReadToEnd();
            }
        }
    }

    /// <summary>
    /// Binds [Collection("service")] to one ServiceFixture, created before the collection's first
    /// test and disposed after its last.
    /// </summary>
    [CollectionDefinition("service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture> { }
}
