/*
 * Runs the RD service end to end. Main_start fills the shared globcls state (db_obj settings, then
 * the device record with the scanner's serial number), has Init post the device bundle to the
 * management server and store its licence answer, opens the WCF host, and then accepts connections
 * on loopback. Each connection goes through AcceptCallback and ReadCallback until IsComplete sees
 * a whole HTTP request. Respond dispatches on the request's first word, and the answer goes back
 * with an HTTP header before the socket closes. Capture turns PidOptions into an encrypted
 * PidData. It reads the shared state, so that state must be set before the first request arrives.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Linq;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using FenvaRo;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NITGEN.SDK.NBioBSP;

namespace RDService
{
    /// <summary>
    /// The service's work: loads the settings and the device record, sends Init to the management
    /// server, hosts the tray's WCF contracts, then answers the RD service methods on
    /// 127.0.0.1:RD_SERVICE_PORT until its thread is aborted.
    /// </summary>
    class RDService_mainclass
    {
        /// <summary>
        /// Gates the accept loop so that only one BeginAccept is pending at a time. AcceptCallback
        /// sets it, which lets the loop post the next accept.
        /// </summary>
        private static readonly ManualResetEvent allDone = new ManualResetEvent(false);

        /// <summary>
        /// Blocks until its thread is aborted. db_obj must be created first, because LoadNode,
        /// Init, Post and Bundle all read it through globcls.
        /// </summary>
        public static void Main_start()
        {
            Socket listener = null;
            ServiceHost host = null;
            try
            {
                loger.WriteLog("sts", "Main_start");
                globcls.db_obj = new Database();
                globcls.serialnumber_node_obj_P = globcls.db_obj.LoadNode();
                // The stored serial number is replaced only when a scanner is connected. Otherwise
                // the record keeps whatever it loaded, which is nothing for a new record.
                if (Scanner.IsConnected())
                    globcls.serialnumber_node_obj_P.SR_Number = Scanner.SerialNumber();
                // Init catches and logs its own failures, so an unreachable server does not stop
                // the listener from starting.
                Init();

                host = new ServiceHost(typeof(WCF_Server), new Uri("http://127.0.0.1:" + globcls.db_obj.WCF_PORT + "/"));
                host.AddServiceEndpoint(typeof(IRegister), new BasicHttpBinding(), "IRegister");
                host.AddServiceEndpoint(typeof(ITestContract), new BasicHttpBinding(), "ITestContract");
                host.Open();

                listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // An empty or non-numeric RD_SERVICE_PORT makes int.Parse throw. The general catch
                // logs it, and finally aborts the already opened WCF host. Binding to Loopback
                // keeps the port unreachable from other machines.
                listener.Bind(new IPEndPoint(IPAddress.Loopback, int.Parse(globcls.db_obj.RD_SERVICE_PORT)));
                listener.Listen(100);
                loger.WriteLog("sts", "listening on " + globcls.db_obj.RD_SERVICE_PORT);
                while (true)
                {
                    // Reset comes before BeginAccept, so a connection that completes at once still
                    // sets the event after the reset and WaitOne returns.
                    allDone.Reset();
                    listener.BeginAccept(AcceptCallback, listener);
                    allDone.WaitOne();
                }
            }
            catch (ThreadAbortException)
            {
                // The runtime re-raises ThreadAbortException at the end of this catch, but the
                // finally below still runs first.
                loger.WriteLog("sts", "Main_start stopped");
            }
            catch (Exception ex)
            {
                loger.WriteLog("err", "Main_start " + ex.ToString());
            }
            finally
            {
                // Closing the listener makes the pending accept's EndAccept throw
                // ObjectDisposedException, which AcceptCallback swallows. Abort closes the host
                // without waiting for calls in progress.
                if (listener != null)
                    listener.Close();
                if (host != null)
                    host.Abort();
            }
        }

        /// <summary>
        /// The licence answer from the management server, kept in globcls.InitAPIResponse and in the
        /// device record. A server that does not answer is logged and the service goes on.
        /// </summary>
        private static void Init()
        {
            try
            {
                // Any exception in this block, whether from the network, from JSON, or from Bundle
                // finding no IPv4 address, skips SaveNode, so the record on disk keeps its earlier
                // values.
                InitAPI.Response r = Post<InitAPI.Response>(new InitAPI.Request { q = "init", info = Bundle() });
                globcls.InitAPIResponse = r;
                serialnumber_node node = globcls.serialnumber_node_obj_P;
                node.result_code_init = r.result_code.ToString();
                node.result_init = r.result;
                node.activation_link = r.activation_link;
                // A missing obj_data is treated as empty, so all three blocks below are skipped
                // and only the top-level result fields change.
                InitAPI.data data = r.obj_data ?? new InitAPI.data();
                if (data.obj_activation_info != null)
                {
                    node.activation_client = data.obj_activation_info.client;
                    node.activation_from = data.obj_activation_info.from;
                    node.activation_to = data.obj_activation_info.to;
                    node.activation_days_for_warning = data.obj_activation_info.days_for_warning.ToString();
                    node.activation_warning_msg = data.obj_activation_info.warning_msg;
                    // A link inside the activation info overrides the top-level activation_link
                    // set above; a null one leaves it as it was.
                    node.activation_link = data.obj_activation_info.activation_link ?? node.activation_link;
                }
                if (data.obj_otpv_info != null)
                {
                    node.otp_phone_no = data.obj_otpv_info.phone_no;
                    node.otp_from = data.obj_otpv_info.from;
                    node.otp_to = data.obj_otpv_info.to;
                    node.otp_days_for_warning = data.obj_otpv_info.days_for_warning.ToString();
                    node.otp_warning_msg = data.obj_otpv_info.warning_msg;
                }
                if (data.obj_version_info != null)
                {
                    node.version_code = data.obj_version_info.version_code;
                    node.version_path = data.obj_version_info.path;
                    node.version_days_for_warning = data.obj_version_info.days_for_warning.ToString();
                    node.version_warning_msg = data.obj_version_info.warning_msg;
                }
                // The whole record is written, including the SR_Number taken from the scanner in
                // Main_start.
                globcls.db_obj.SaveNode(node);
                loger.WriteLog("sts", "Init " + r.result_code + " " + r.result);
            }
            catch (Exception ex)
            {
                loger.WriteLog("err", "Init " + ex.ToString());
            }
        }

        /// <summary>
        /// Posts the request as JSON to the management server's URL from the settings.
        /// </summary>
        public static T Post<T>(object request)
        {
            // UploadString sends a POST. A non-success HTTP status throws WebException, and the
            // caller is left to catch it.
            using (WebClient client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                return JsonConvert.DeserializeObject<T>(client.UploadString(globcls.db_obj.SERVER_URL, JsonConvert.SerializeObject(request)));
            }
        }

        /// <summary>
        /// What the management server is told about this scanner, service and machine.
        /// </summary>
        public static DeviceInfoBundle Bundle()
        {
            // The internal version strings are fixed here. machine_ip is the first IPv4 address of
            // the host name; with none, First throws InvalidOperationException.
            return new DeviceInfoBundle
            {
                device_info = new device_info { serial_no = globcls.serialnumber_node_obj_P.SR_Number },
                rds_info = new rds_info
                {
                    uidai_dpid = globcls.db_obj.dpId,
                    uidai_mi = globcls.db_obj.mi,
                    uidai_rds_ver = globcls.db_obj.rdsVer,
                    internal_ver_name = "1.0.3",
                    internal_ver_code = "1.0.34",
                },
                machine_info = new machine_info
                {
                    os = Environment.OSVersion.Platform.ToString(),
                    os_ver = Environment.OSVersion.Version.ToString(),
                    machine_id = Environment.MachineName,
                    machine_ip = Dns.GetHostAddresses(Dns.GetHostName()).First(a => a.AddressFamily == AddressFamily.InterNetwork).ToString(),
                },
            };
        }

        private static void AcceptCallback(IAsyncResult ar)
        {
            // Signalled before any work, so the main loop starts the next accept even if this
            // connection fails.
            allDone.Set();
            try
            {
                StateObject state = new StateObject();
                state.workSocket = ((Socket)ar.AsyncState).EndAccept(ar);
                // Each connection gets its own StateObject, whose buffer and text accumulate
                // across receives.
                state.workSocket.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0, ReadCallback, state);
            }
            catch (ObjectDisposedException)
            {
                // The listener was closed: the service is stopping.
            }
            catch (Exception ex)
            {
                loger.WriteLog("err", "AcceptCallback " + ex.ToString());
            }
        }

        private static void ReadCallback(IAsyncResult ar)
        {
            StateObject state = (StateObject)ar.AsyncState;
            Socket handler = state.workSocket;
            try
            {
                // A read of 0 bytes means the client closed its side. What has come so far is then
                // answered as it stands, even if incomplete.
                int read = handler.EndReceive(ar);
                state.sb.Append(Encoding.UTF8.GetString(state.buffer, 0, read));
                string request = state.sb.ToString();
                if (read > 0 && !IsComplete(request))
                {
                    // The request is not complete yet, so another receive is posted; Close is
                    // skipped by the return, leaving the socket open.
                    handler.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0, ReadCallback, state);
                    return;
                }
                // Capture's uncaught exceptions, such as a malformed certificate, land in the
                // catch below. The client then gets no answer.
                byte[] response = Encoding.UTF8.GetBytes(Respond(request));
                handler.Send(response);
                handler.Shutdown(SocketShutdown.Both);
            }
            catch (Exception ex)
            {
                loger.WriteLog("err", "ReadCallback " + ex.ToString());
            }
            // Runs on success and on error alike, so each connection is closed once its request is
            // answered or fails.
            handler.Close();
        }

        /// <summary>
        /// True once the headers and as many body bytes as Content-Length names have come.
        /// </summary>
        private static bool IsComplete(string request)
        {
            // Content-Length counts bytes, so the body is measured in UTF-8 bytes. For example,
            // headers with "Content-Length: 5" followed by a 4-byte body give false and reading
            // continues. Without the header, length stays 0 and the headers alone complete the
            // request.
            int end = request.IndexOf("\r\n\r\n");
            if (end < 0)
                return false;
            int length = 0;
            // Splitting on '\n' leaves a trailing '\r' on each line, which Trim removes. The 15
            // skipped characters are "Content-Length:". A non-numeric value throws, and
            // ReadCallback closes the connection without answering.
            foreach (string line in request.Substring(0, end).Split('\n'))
                if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                    length = int.Parse(line.Substring(15).Trim());
            return Encoding.UTF8.GetByteCount(request.Substring(end + 4)) >= length;
        }

        public static string Respond(string request)
        {
            // The method is the text before the first space, so "CAPTURE / HTTP/1.1" gives
            // CAPTURE. Matching is case-sensitive, so "capture" falls to the 405 branch.
            string method = request.Split(' ')[0].Trim();
            int end = request.IndexOf("\r\n\r\n");
            // With no blank line there is no body, and Capture receives an empty string, which is
            // answered with error 100.
            string body = end < 0 ? "" : request.Substring(end + 4);
            loger.WriteLog("dev", "request " + method);
            string answer;
            switch (method)
            {
                case "RDSERVICE":
                    answer = RD_Info();
                    break;
                case "DEVICEINFO":
                    answer = Serialize(DeviceInfo("P"));
                    break;
                case "CAPTURE":
                    answer = Capture(body);
                    break;
                // An OPTIONS preflight gets a 200 with an empty body; its CORS header comes from
                // the header helper.
                case "OPTIONS":
                    answer = "";
                    break;
                default:
                    return httpheader.Header405(0, "");
            }
            // The length passed is the body's UTF-8 byte count, which equals its character count
            // only for ASCII text.
            return httpheader.Header200(Encoding.UTF8.GetByteCount(answer), answer);
        }

        public static string RD_Info()
        {
            // Status reflects the scanner at the moment of the call, not at start-up.
            string status = Scanner.IsConnected() ? "READY" : "NOTREADY";
            return "<RDService status=\"" + status + "\" info=\"FenvaRo\">\n"
                + "<Interface id=\"DEVICEINFO\" path=\"/rd/info\" />\n"
                + "<Interface id=\"CAPTURE\" path=\"/rd/capture\" />\n"
                + "</RDService>";
        }

        /// <summary>
        /// dpId, rdsId, rdsVer and mi from the settings; dc and that env's mc from the registration.
        /// </summary>
        public static DeviceInfo DeviceInfo(string env)
        {
            // The certificate field is picked by name: the record becomes a JObject and "mc_" +
            // env is read, so env "P" gives mc_P. An env with no such field gives null
            // ModelCertificate.
            serialnumber_node node = globcls.serialnumber_node_obj_P;
            return new DeviceInfo
            {
                DeviceProviderId = globcls.db_obj.dpId,
                DeviceServiceId = globcls.db_obj.rdsId,
                DeviceServiceVersion = globcls.db_obj.rdsVer,
                ModelId = globcls.db_obj.mi,
                DeviceCode = node.DeviceCode,
                ModelCertificate = (string)JObject.FromObject(node)["mc_" + env],
            };
        }

        /// <summary>
        /// PidOptions in, PidData XML out: the fingers captured into a Pid, encrypted under a new
        /// session key for the env's UIDAI certificate. A failure answers a PidData with only Resp.
        /// </summary>
        public static string Capture(string pidOptions)
        {
            // Error codes are checked in this order: 100 for bad PidOptions, 140 for a format
            // other than 0, 720 for no scanner, 740 for no certificate for the env, and 730 for a
            // capture failure.
            pid_option opt;
            BiometricPosition posh;
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(pidOptions);
                // A document without /PidOptions/Opts leaves opts null, and the resulting
                // NullReferenceException is answered as 100. Missing attributes take the defaults,
                // so <Opts fCount="2"/> gives fType 0, env P and a null wadh.
                XmlElement opts = (XmlElement)doc.SelectSingleNode("/PidOptions/Opts");
                Func<string, string, string> attr = (name, dflt) => opts.HasAttribute(name) ? opts.GetAttribute(name) : dflt;
                opt = new pid_option
                {
                    fCount = int.Parse(attr("fCount", "1")),
                    fType = int.Parse(attr("fType", "0")),
                    format = int.Parse(attr("format", "0")),
                    pidVer = attr("pidVer", "2.0"),
                    timeout = int.Parse(attr("timeout", "10000")),
                    posh = attr("posh", "UNKNOWN"),
                    env = attr("env", "P"),
                    wadh = attr("wadh", null),
                };
                // Enum.Parse is case-sensitive here, and a name outside BiometricPosition throws,
                // answered as 100.
                posh = (BiometricPosition)Enum.Parse(typeof(BiometricPosition), opt.posh);
                if (opt.fCount < 1 || opt.fType < 0 || opt.fType > 2)
                    throw new FormatException("fCount " + opt.fCount + ", fType " + opt.fType);
            }
            catch (Exception ex)
            {
                loger.WriteLog("err", "Capture PidOptions " + ex.Message);
                return CaptureError("100", "Invalid PidOptions");
            }
            // Stored before the format and device checks, so options that are later rejected still
            // become the last PidOptions.
            globcls.pid_option_obj = opt;
            if (opt.format != 0)
                return CaptureError("140", "Unsupported format " + opt.format);
            if (!Scanner.IsConnected())
                return CaptureError("720", "Device not ready");
            // Read by name like mc_ above: env P reads uidai_cert_P, expected as base64 of the
            // certificate.
            string uidaiCert = (string)JObject.FromObject(globcls.serialnumber_node_obj_P)["uidai_cert_" + opt.env];
            if (string.IsNullOrEmpty(uidaiCert))
                return CaptureError("740", "Device not registered for env " + opt.env);

            List<BiometricEntry> bios = new List<BiometricEntry>();
            List<string> nmPoints = new List<string>();
            int quality = 0;
            try
            {
                // Fingers are requested by index 0 to fCount−1, and all of them share the one
                // posh. Any failed finger abandons the capture, so no partial result is sent.
                for (int i = 0; i < opt.fCount; i++)
                {
                    FingerCapture finger = Scanner.Capture(i);
                    // fType 0 records FMR only, 1 records FIR only, and 2 records both.
                    if (opt.fType != 1)
                        bios.Add(new BiometricEntry { Type = bioMetricType.FMR, Position = posh, Value = finger.Fmr });
                    if (opt.fType != 0)
                        bios.Add(new BiometricEntry { Type = bioMetricType.FIR, Position = posh, Value = finger.Fir });
                    nmPoints.Add(finger.Minutiae.ToString());
                    // The qScore below is the integer mean: qualities 60 and 75 with fCount 2 give
                    // 135 / 2 = 67. fCount ≥ 1 rules out division by zero.
                    quality += finger.Quality;
                }
            }
            catch (Exception ex)
            {
                loger.WriteLog("err", "Capture " + ex.Message);
                return CaptureError("730", "Capture failed");
            }

            Pid pid = new Pid { Timestamp = DateTime.Now, Version = opt.pidVer, AuthDataHash = opt.wadh, Bios = new Bios { Records = bios.ToArray() } };
            byte[] pidBytes = Encoding.UTF8.GetBytes(Serialize(pid));
            AesGcmCipher cipher = new AesGcmCipher();
            // A new session key is made for each capture. The one ts feeds the IV and AAD for Hmac
            // and the encryption of Data.
            byte[] sessionKey = cipher.generateSessionKey();
            string ts = cipher.getCurrentISOTimeInUTF8();
            // Exceptions from here on, such as bad base64 or a certificate without an RSA key, are
            // not caught in Capture.
            X509Certificate2 uidai = new X509Certificate2(Convert.FromBase64String(uidaiCert));
            // Skey carries the session key encrypted with PKCS#1 v1.5 under the certificate's
            // public key, and the certificate's expiry date as yyyyMMdd. Hmac encrypts the hash of
            // the plain Pid bytes.
            PidData pidData = new PidData
            {
                Resp = new Resp
                {
                    errCode = "0",
                    errInfo = "Capture Success",
                    fCount = opt.fCount.ToString(),
                    fType = opt.fType.ToString(),
                    nmPoints = string.Join(",", nmPoints),
                    qScore = (quality / opt.fCount).ToString(),
                },
                DeviceInfo = DeviceInfo(opt.env),
                Skey = new Skey_ { CertificateIdentifier = uidai.NotAfter.ToString("yyyyMMdd"), Value = uidai.GetRSAPublicKey().Encrypt(sessionKey, RSAEncryptionPadding.Pkcs1) },
                Hmac = cipher.encryptDecryptUsingSessionKey(true, sessionKey, cipher.generateIv(ts), cipher.generateAad(ts), cipher.generateHash(pidBytes)),
                Data = new AuthData { Value = cipher.encrypt(pidBytes, sessionKey, ts) },
            };
            return Serialize(pidData);
        }

        private static string CaptureError(string errCode, string errInfo)
        {
            // XmlSerializer omits null members, so the answer holds a PidData with only the Resp
            // element.
            return Serialize(new PidData { Resp = new Resp { errCode = errCode, errInfo = errInfo } });
        }

        public static string Serialize(object o)
        {
            // The type's XmlRoot namespace becomes the default namespace. Passing an explicit
            // namespace set stops XmlSerializer from adding its xsi and xsd declarations, so
            // DeviceInfo serializes as "<DeviceInfo rdsId=…", with no XML declaration either.
            XmlRootAttribute root = (XmlRootAttribute)Attribute.GetCustomAttribute(o.GetType(), typeof(XmlRootAttribute));
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            ns.Add("", root == null ? "" : root.Namespace);
            StringWriter sw = new StringWriter();
            using (XmlWriter w = XmlWriter.Create(sw, new XmlWriterSettings { OmitXmlDeclaration = true }))
                new XmlSerializer(o.GetType()).Serialize(w, o, ns);
            return sw.ToString();
        }
    }
}
