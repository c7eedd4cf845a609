/*
 * Drives the running service through its text request protocol and checks the PID data it returns
 * for a fingerprint capture. The success test registers device "P", sends CAPTURE, and parses the
 * XML that follows the header break. It then unwraps the session key with the RSA private key from
 * the stubs folder, decrypts the payload with AES-GCM and compares each biometric record with the
 * sample files. The failure test sends bad options and changes FENVARO_SCANNER to reach each error
 * code, then restores the samples folder so later tests in the same collection see it again.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.OpenSsl;
using FenvaRo;
using RDService;
using Xunit;

namespace RDService.Tests
{
    [Collection("service")]
    public class CaptureTests
    {
        /// <summary>
        /// The {0} placeholder takes the env value, which must match a name given to Register: "P"
        /// is accepted, while the unregistered "PP" answers 740.
        /// </summary>
        private const string Options = "<PidOptions ver=\"1.0\"><Opts fCount=\"2\" fType=\"2\" format=\"0\" pidVer=\"2.0\" timeout=\"10000\" posh=\"UNKNOWN\" env=\"{0}\"/></PidOptions>";
        /// <summary>
        /// Held so tests can call Register on the fixture that the "service" collection shares.
        /// </summary>
        private readonly ServiceFixture service;

        public CaptureTests(ServiceFixture service)
        {
            this.service = service;
        }

        private static PidData Parse(string answer)
        {
            // The body starts after the first blank line; with no "\n\n", IndexOf gives -1 and
            // Substring(1) would only drop the first character, so headerless replies must have
            // one prepended.
            string xml = answer.Substring(answer.IndexOf("\n\n") + 2);
            return (PidData)new XmlSerializer(typeof(PidData)).Deserialize(new StringReader(xml));
        }

        [Fact]
        public void CaptureEncryptsTheFingersForUidai()
        {
            // Registering first makes env "P" known to CAPTURE.
            service.Register("P");
            string answer = ServiceFixture.Send("CAPTURE", string.Format(Options, "P"));
            Assert.StartsWith("HTTP/1.1 200 OK", answer);
            PidData pidData = Parse(answer);
            Assert.Equal("0", pidData.Resp.errCode);
            Assert.Equal("2", pidData.Resp.fCount);
            Assert.Equal("32,27", pidData.Resp.nmPoints);
            Assert.Equal("72", pidData.Resp.qScore);
            Assert.Equal(globcls.serialnumber_node_obj_P.ModelCertificateP, pidData.DeviceInfo.ModelCertificate);

            // Skey is the session key encrypted with the UIDAI public key, so only the matching
            // private key from the stubs folder can recover it.
            AsymmetricKeyParameter uidaiKey;
            using (StreamReader pem = File.OpenText(Path.Combine(ServiceFixture.Stubs, "uidai_key.pem")))
                uidaiKey = (AsymmetricKeyParameter)new PemReader(pem).ReadObject();
            Pkcs1Encoding rsa = new Pkcs1Encoding(new RsaEngine());
            // In BouncyCastle, false sets the engine to decrypt, and PKCS#1 padding is stripped
            // from the result.
            rsa.Init(false, uidaiKey);
            byte[] sessionKey = rsa.ProcessBlock(pidData.Skey.Value, 0, pidData.Skey.Value.Length);
            // The ciphertext, the recovered key and the Hmac field all go to decrypt together.
            byte[] pidBytes = new AesGcmCipher().decrypt(pidData.Data.Value, sessionKey, pidData.Hmac);
            Pid pid = (Pid)new XmlSerializer(typeof(Pid)).Deserialize(new MemoryStream(pidBytes));

            // Records come back per finger in capture order, template before image; Base64 strings
            // let the two sequences compare by value rather than by array reference.
            string[] expected = { "1.fmr", "1.fir", "2.fmr", "2.fir" };
            Assert.Equal(expected.Select(f => Convert.ToBase64String(File.ReadAllBytes(Path.Combine(ServiceFixture.Samples, f)))),
                pid.Bios.Records.Select(b => Convert.ToBase64String(b.Value)));
            Assert.Equal(new[] { bioMetricType.FMR, bioMetricType.FIR, bioMetricType.FMR, bioMetricType.FIR }, pid.Bios.Records.Select(b => b.Type).ToArray());

            // The tray channel answers bare XML with no header, hence the prepended break for
            // Parse.
            PidData tray = Parse("\n\n" + ServiceFixture.Channel<ITestContract>("ITestContract").capture_face(1, 5000));
            Assert.Equal("0", tray.Resp.errCode);
            Assert.Equal("1", tray.Resp.fCount);
        }

        [Fact]
        public void FailuresAnswerOnlyResp()
        {
            // CreateDirectory does nothing if the folder already exists, so reruns reuse the same
            // empty folder.
            string empty = Path.Combine(Path.GetTempPath(), "no-fingers");
            Directory.CreateDirectory(empty);
            Func<string, PidData> capture = body => Parse(ServiceFixture.Send("CAPTURE", body));
            try
            {
                // Both truncated XML and an fType of 5 give 100, while format 1 gives 140.
                Assert.Equal("100", capture("<PidOptions ver=").Resp.errCode);
                Assert.Equal("100", capture("<PidOptions><Opts fType=\"5\"/></PidOptions>").Resp.errCode);
                Assert.Equal("140", capture("<PidOptions><Opts format=\"1\"/></PidOptions>").Resp.errCode);
                Assert.Equal("740", capture(string.Format(Options, "PP")).Resp.errCode);
                // With no scanner folder set the capture answers 720; an existing but empty folder
                // answers 730.
                Environment.SetEnvironmentVariable("FENVARO_SCANNER", null);
                Assert.Equal("720", capture(string.Format(Options, "P")).Resp.errCode);
                Environment.SetEnvironmentVariable("FENVARO_SCANNER", empty);
                PidData failed = capture(string.Format(Options, "P"));
                Assert.Equal("730", failed.Resp.errCode);
                // A failed capture carries only Resp, with no encrypted Data or Skey.
                Assert.Null(failed.Data);
                Assert.Null(failed.Skey);
            }
            finally
            {
                Environment.SetEnvironmentVariable("FENVARO_SCANNER", ServiceFixture.Samples);
            }
        }
    }
}
