/*
 * Implements two WCF contracts on one class: arithmetic test calls, a capture with fixed options,
 * INI setting writes, lookups in the device record, and requests to the management server. Shared
 * state lives in globcls. glob_update writes the INI file and reloads settings. UI_update reads
 * serialnumber_node_obj_P, and Invoke_Register replaces that record and saves it. otp_validation
 * depends on an earlier phone_verification call, because it sends the phone number that call
 * stored.
 */
using System.ServiceModel;
using System.Configuration.Install;
using System.IO.Ports;
using System.Management;
using System.Windows;
using System.Xml.Serialization;
using System.ServiceProcess;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NITGEN.SDK.NBioBSP;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using RDService;


namespace FenvaRo
{
    /// <summary>
    /// Its namespace differs from ITestContract's ("WCF_Server" there), so each client proxy must
    /// use the namespace of the contract it calls.
    /// </summary>
    [System.ServiceModel.ServiceContractAttribute(Namespace = "WCF_Server1")]
    interface IRegister
    {

        [System.ServiceModel.OperationContractAttribute()]
        int Remake_RD_TrayConnection(int a, int b);

        [System.ServiceModel.OperationContractAttribute()]
        string RD_Info();

        [System.ServiceModel.OperationContractAttribute()]
        string Invoke_Register(string a, string b);
        
    }

    [System.ServiceModel.ServiceContractAttribute(Namespace = "WCF_Server")]
    interface ITestContract
    {

        [System.ServiceModel.OperationContractAttribute()]
        int Add(int a, int b);

        [System.ServiceModel.OperationContractAttribute()]
        string capture_face(int a, int b);
        [System.ServiceModel.OperationContractAttribute()]
        string glob_update(string key, string value);

        [System.ServiceModel.OperationContractAttribute()]
        string UI_update(string key);

        [System.ServiceModel.OperationContractAttribute()]
        int Subtract(int a, int b);
    }

    /// <summary>
    /// The tray's side of the service, hosted by Main_start: one endpoint per contract.
    /// </summary>
    class WCF_Server : IRegister, ITestContract
    {
        public int Add(int a, int b) { return a + b; }

        public int Subtract(int a, int b) { return a - b; }

        public string RD_Info() { return RDService_mainclass.RD_Info(); }

        /// <summary>
        /// Ignores a and b. Returns 1 if the scanner reports itself connected, otherwise 0.
        /// </summary>
        public int Remake_RD_TrayConnection(int a, int b) { return Scanner.IsConnected() ? 1 : 0; }

        /// <summary>
        /// The CAPTURE path with fCount a and timeout b; answers the PidData XML.
        /// </summary>
        public string capture_face(int a, int b)
        {
            // With a=1 and b=10000 this sends <PidOptions ver="1.0"><Opts fCount="1"
            // timeout="10000"/></PidOptions>. Both values are ints, so no XML escaping is needed.
            return RDService_mainclass.Capture("<PidOptions ver=\"1.0\"><Opts fCount=\"" + a + "\" timeout=\"" + b + "\"/></PidOptions>");
        }

        public string glob_update(string key, string value)
        {
            IniRW.WriteSettingFromINI(Database.Section, key, value);
            // Settings are reloaded after the write so the in-memory values match the file.
            globcls.db_obj.LoadSettings();
            // The value returned is read back from the file, so the caller sees what was actually
            // persisted rather than its own input.
            return IniRW.ReadSettingFromINI(Database.Section, key);
        }

        public string UI_update(string key)
        {
            // Serializes the whole record on every call. A key that doesn't exist yields a null
            // token, which casts to a null string.
            return (string)JObject.FromObject(globcls.serialnumber_node_obj_P)[key];
        }

        /// <summary>
        /// a is the request to the management server: "phone_verification" (b the phone number),
        /// "otp_validation" (b the OTP) or "register" (b the env: P, S or PP). Answers the server's
        /// reply as JSON; what it grants is kept in the device record.
        /// </summary>
        public string Invoke_Register(string a, string b)
        {
            try
            {
                JObject record = JObject.FromObject(globcls.serialnumber_node_obj_P);
                string serial = (string)record["SR_Number"];
                object answer;
                switch (a)
                {
                    case "phone_verification":
                        answer = RDService_mainclass.Post<PhoneVerificationAPI.Response>(new PhoneVerificationAPI.Request { q = a, serial_no = serial, phone_no = b });
                        // The number is stored whatever the reply says, so a later otp_validation
                        // sends the most recent number submitted.
                        record["otp_phone_no"] = b;
                        break;
                    case "otp_validation":
                        OTPValidationAPI.Response otp = RDService_mainclass.Post<OTPValidationAPI.Response>(new OTPValidationAPI.Request { q = a, serial_no = serial, phone_no = (string)record["otp_phone_no"], otp = b });
                        // The expiry is stored only when the server reports success (code 0).
                        if (otp.result_code == 0)
                            record["otp_to"] = otp.expiry;
                        answer = otp;
                        break;
                    case "register":
                        // Every register call makes a fresh 2048-bit RSA pair. Only its public
                        // half, as base64 DER SubjectPublicKeyInfo, goes to the server.
                        IAsymmetricCipherKeyPairGenerator generator = GeneratorUtilities.GetKeyPairGenerator("RSA");
                        generator.Init(new KeyGenerationParameters(new SecureRandom(), 2048));
                        AsymmetricCipherKeyPair pair = generator.GenerateKeyPair();
                        string publicKey = System.Convert.ToBase64String(SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(pair.Public).GetDerEncoded());
                        RegisterAPI.Response reg = RDService_mainclass.Post<RegisterAPI.Response>(new RegisterAPI.Request { q = a, info = RDService_mainclass.Bundle(), env = b, device_public_key = publicKey });
                        // The code and text are recorded for every attempt; with b = "P" the keys
                        // are result_code_reg_P and result_reg_P.
                        record["result_code_reg_" + b] = reg.result_code.ToString();
                        record["result_reg_" + b] = reg.result;
                        if (reg.result_code == 0)
                        {
                            // The key pair and the server's values are kept only on code 0, so a
                            // failed attempt leaves any earlier registration for that env
                            // unchanged. dc has no env suffix, so the most recent successful env
                            // overwrites it.
                            record["KP_private_" + b] = System.Convert.ToBase64String(PrivateKeyInfoFactory.CreatePrivateKeyInfo(pair.Private).GetDerEncoded());
                            record["KP_public_" + b] = publicKey;
                            record["mc_" + b] = reg.mc;
                            record["uidai_cert_" + b] = reg.uidai_cert;
                            record["dc"] = reg.dc;
                        }
                        answer = reg;
                        break;
                    default:
                        // Caught below and turned into a fault; the record is not saved.
                        throw new System.ArgumentException("unknown request " + a);
                }
                // Every known request reaches this point and saves the record, including requests
                // whose reply carries a failure code.
                globcls.serialnumber_node_obj_P = record.ToObject<serialnumber_node>();
                globcls.db_obj.SaveNode(globcls.serialnumber_node_obj_P);
                return JsonConvert.SerializeObject(answer);
            }
            catch (System.Exception ex)
            {
                loger.WriteLog("err", "Invoke_Register " + ex.ToString());
                // The full exception goes to the log; the client receives only the message, as a
                // SOAP fault.
                throw new FaultException(ex.Message);
            }
        }
    }
}
