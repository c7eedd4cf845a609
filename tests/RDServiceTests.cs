/*
 * Drives the running service through raw HTTP requests on its port, with one shared ServiceFixture
 * for the "service" collection. Tests that change the scanner environment variable or the live
 * settings put them back in finally, or by rereading Settings.ini, so later tests see the
 * defaults. ServiceLifeTests builds its own fixture to check shutdown. IniAndCipherTests exercises
 * IniRW and AesGcmCipher without the service.
 */
using System;
using System.IO;
using System.Windows.Forms;
using RDService;
using Xunit;

namespace RDService.Tests
{
    /// <summary>
    /// Tests in this collection reuse the one started service instead of starting a new one each
    /// time.
    /// </summary>
    [Collection("service")]
    public class RDServiceTests
    {
        [Fact]
        public void RdServiceIsReadyOnlyWhileTheScannerIsConnected()
        {
            string ready = ServiceFixture.Send("RDSERVICE");
            Assert.StartsWith("HTTP/1.1 200 OK", ready);
            Assert.Contains("<RDService status=\"READY\"", ready);
            Assert.Contains("<Interface id=\"DEVICEINFO\"", ready);
            Assert.Contains("<Interface id=\"CAPTURE\"", ready);
            // Without the variable, the scanner stub reports no scanner connected, so RD_Info
            // turns NOTREADY. The finally restores it for the other tests.
            Environment.SetEnvironmentVariable("FENVARO_SCANNER", null);
            try
            {
                Assert.Contains("<RDService status=\"NOTREADY\"", ServiceFixture.Send("RDSERVICE"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("FENVARO_SCANNER", ServiceFixture.Samples);
            }
        }

        [Fact]
        public void DeviceInfoCarriesTheSettings()
        {
            string answer = ServiceFixture.Send("DEVICEINFO");
            Assert.StartsWith("HTTP/1.1 200 OK", answer);
            // These values are not written by the fixture; they must already be in the [RDService]
            // section of the test's Settings.ini.
            Assert.Contains("<DeviceInfo rdsId=\"FENVARO.WIN.001\" rdsVer=\"1.0.3\" dpId=\"FENVARO.FENVARO\"", answer);
            Assert.Contains("mi=\"FNV100\"", answer);
        }

        [Fact]
        public void OptionsIsEmptyAndOtherMethodsAre405()
        {
            string options = ServiceFixture.Send("OPTIONS");
            Assert.StartsWith("HTTP/1.1 200 OK", options);
            // The empty OPTIONS answer still carries the default CORS origin, with '\n' line
            // endings and a closing blank line.
            Assert.EndsWith("Content-Length: 0\nContent-Type: text/xml\nConnection: Close\nACCESS-CONTROL-ALLOW-ORIGIN:http://localhost\n\n", options);
            // Any method outside the four known ones falls through to 405.
            Assert.StartsWith("HTTP/1.1 405 OK", ServiceFixture.Send("FOO"));
        }

        [Fact]
        public void CorsOriginComesFromTheSettings()
        {
            // Changes only the settings object in memory. LoadSettings rereads Settings.ini, which
            // the last assertion checks by expecting the default origin back.
            globcls.db_obj.fixed_val_o.CustOpts_cors = "https://bank.example";
            try
            {
                Assert.Contains("ACCESS-CONTROL-ALLOW-ORIGIN:https://bank.example\n", ServiceFixture.Send("RDSERVICE"));
            }
            finally
            {
                globcls.db_obj.LoadSettings();
            }
            Assert.Contains("ACCESS-CONTROL-ALLOW-ORIGIN:http://localhost\n", ServiceFixture.Send("RDSERVICE"));
        }

        [Fact]
        public void DeveloperLogOnlyWhenEnabled()
        {
            // The log file is named by date and hour under the startup folder's Logs.
            string file = Path.Combine(Application.StartupPath, "Logs", DateTime.Now.ToString("yyyyMMddHH") + ".txt");
            string on = Guid.NewGuid().ToString(), off = Guid.NewGuid().ToString();
            globcls.db_obj.fixed_val_o.Is_Developer_Log_Enabled = "true";
            loger.WriteLog("dev", on);
            // Only the exact lowercase "true" enables developer lines, so the entry written with
            // "True" must be absent.
            globcls.db_obj.fixed_val_o.Is_Developer_Log_Enabled = "True";
            loger.WriteLog("dev", off);
            globcls.db_obj.LoadSettings();
            string log = File.ReadAllText(file);
            Assert.Contains("\tDeveloper\t" + on, log);
            Assert.DoesNotContain(off, log);
        }
    }

    public class ServiceLifeTests
    {
        [Fact]
        public void StopClosesThePort()
        {
            // Disposing stops the service; afterwards a connection attempt is refused and Send
            // throws SocketException.
            using (ServiceFixture service = new ServiceFixture())
                Assert.Contains("status=\"READY\"", ServiceFixture.Send("RDSERVICE"));
            Assert.Throws<System.Net.Sockets.SocketException>(() => ServiceFixture.Send("RDSERVICE"));
        }
    }

    public class IniAndCipherTests
    {
        [Fact]
        public void IniWritesReplaceInPlaceAndReadsFollowWindowsRules()
        {
            IniRW.WriteSettingFromINI("Test", "Key", "first");
            // Section and key match case-insensitively, so this write replaces "first", and the
            // surrounding quotes are dropped on read.
            IniRW.WriteSettingFromINI("test", "KEY", "\"second value\"");
            IniRW.WriteSettingFromINI("Test", "Other", "x");
            Assert.Equal("second value", IniRW.ReadSettingFromINI("TEST", "key"));
            Assert.Equal("x", IniRW.ReadSettingFromINI("Test", "Other"));
            // A missing key or section reads as an empty string, not null.
            Assert.Equal("", IniRW.ReadSettingFromINI("Test", "missing"));
            Assert.Equal("", IniRW.ReadSettingFromINI("Nowhere", "RD_SERVICE_PORT"));
        }

        [Fact]
        public void AesGcmRoundTripsAndRefusesChanges()
        {
            AesGcmCipher cipher = new AesGcmCipher();
            byte[] key = cipher.generateSessionKey();
            string ts = cipher.getCurrentISOTimeInUTF8();
            Assert.InRange(DateTime.Now - DateTime.ParseExact(ts, "yyyy-MM-dd'T'HH:mm:ss", null), TimeSpan.Zero, TimeSpan.FromMinutes(1));
            byte[] data = System.Text.Encoding.UTF8.GetBytes("<Pid/>");
            byte[] encrypted = cipher.encrypt(data, key, ts);
            byte[] hmac = cipher.encryptDecryptUsingSessionKey(true, key, cipher.generateIv(ts), cipher.generateAad(ts), cipher.generateHash(data));
            Assert.Equal(32, key.Length);
            Assert.Equal(data, cipher.decrypt(encrypted, key, hmac));

            byte[] changed = (byte[])encrypted.Clone();
            // Flipping one bit of the ciphertext must make decrypt fail, as must an Hmac built
            // from the hash of other data.
            changed[changed.Length - 1] ^= 1;
            Assert.ThrowsAny<Exception>(() => cipher.decrypt(changed, key, hmac));
            byte[] otherHash = cipher.encryptDecryptUsingSessionKey(true, key, cipher.generateIv(ts), cipher.generateAad(ts), cipher.generateHash(new byte[1]));
            Assert.ThrowsAny<Exception>(() => cipher.decrypt(encrypted, key, otherHash));
            cipher.main1();
        }
    }
}
