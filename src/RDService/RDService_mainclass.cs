using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using NITGEN.SDK.NBioBSP;

namespace RDService
{
    /// <summary>
    /// The service's work: loads the settings and the device record, then answers the RD service
    /// methods on 127.0.0.1:RD_SERVICE_PORT until its thread is aborted.
    /// </summary>
    class RDService_mainclass
    {
        private static readonly ManualResetEvent allDone = new ManualResetEvent(false);

        public static void Main_start()
        {
            Socket listener = null;
            try
            {
                loger.WriteLog("sts", "Main_start");
                globcls.db_obj = new Database();
                globcls.serialnumber_node_obj_P = globcls.db_obj.LoadNode();
                if (Scanner.IsConnected())
                    globcls.serialnumber_node_obj_P.SR_Number = Scanner.SerialNumber();

                listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                listener.Bind(new IPEndPoint(IPAddress.Loopback, int.Parse(globcls.db_obj.RD_SERVICE_PORT)));
                listener.Listen(100);
                loger.WriteLog("sts", "listening on " + globcls.db_obj.RD_SERVICE_PORT);
                while (true)
                {
                    allDone.Reset();
                    listener.BeginAccept(AcceptCallback, listener);
                    allDone.WaitOne();
                }
            }
            catch (ThreadAbortException)
            {
                loger.WriteLog("sts", "Main_start stopped");
            }
            catch (Exception ex)
            {
                loger.WriteLog("err", "Main_start " + ex.ToString());
            }
            finally
            {
                if (listener != null)
                    listener.Close();
            }
        }

        private static void AcceptCallback(IAsyncResult ar)
        {
            allDone.Set();
            try
            {
                StateObject state = new StateObject();
                state.workSocket = ((Socket)ar.AsyncState).EndAccept(ar);
                state.workSocket.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0, ReadCallback, state);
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
                int read = handler.EndReceive(ar);
                state.sb.Append(Encoding.UTF8.GetString(state.buffer, 0, read));
                string request = state.sb.ToString();
                if (read > 0 && !IsComplete(request))
                {
                    handler.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0, ReadCallback, state);
                    return;
                }
                byte[] response = Encoding.UTF8.GetBytes(Respond(request));
                handler.Send(response);
                handler.Shutdown(SocketShutdown.Both);
            }
            catch (Exception ex)
            {
                loger.WriteLog("err", "ReadCallback " + ex.ToString());
            }
            handler.Close();
        }

        /// <summary>
        /// True once the headers and as many body bytes as Content-Length names have come.
        /// </summary>
        private static bool IsComplete(string request)
        {
            int end = request.IndexOf("\r\n\r\n");
            if (end < 0)
                return false;
            int length = 0;
            foreach (string line in request.Substring(0, end).Split('\n'))
                if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                    length = int.Parse(line.Substring(15).Trim());
            return Encoding.UTF8.GetByteCount(request.Substring(end + 4)) >= length;
        }

        public static string Respond(string request)
        {
            string method = request.Split(' ')[0].Trim();
            int end = request.IndexOf("\r\n\r\n");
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
                case "OPTIONS":
                    answer = "";
                    break;
                default:
                    return httpheader.Header405(0, "");
            }
            return httpheader.Header200(Encoding.UTF8.GetByteCount(answer), answer);
        }

        public static string RD_Info()
        {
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
            FenvaRo.serialnumber_node node = globcls.serialnumber_node_obj_P;
            return new DeviceInfo
            {
                DeviceProviderId = globcls.db_obj.dpId,
                DeviceServiceId = globcls.db_obj.rdsId,
                DeviceServiceVersion = globcls.db_obj.rdsVer,
                ModelId = globcls.db_obj.mi,
                DeviceCode = node.DeviceCode,
                ModelCertificate = env == "S" ? node.MachineCodeS : env == "PP" ? node.MachineCodePp : node.MachineCodeP,
            };
        }

        public static string Serialize(object o)
        {
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            ns.Add("", "");
            StringWriter sw = new StringWriter();
            using (XmlWriter w = XmlWriter.Create(sw, new XmlWriterSettings { OmitXmlDeclaration = true }))
                new XmlSerializer(o.GetType()).Serialize(w, o, ns);
            return sw.ToString();
        }
    }
}
