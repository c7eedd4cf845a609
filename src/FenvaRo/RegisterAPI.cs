/*
 * Request and reply shapes for registration. The request carries the device bundle, the env and a
 * base64 DER public key. When result_code is 0, Invoke_Register stores the reply's dc, mc and
 * uidai_cert in the device record.
 */
namespace FenvaRo
{
    public static class RegisterAPI
    {
        public class Request
        {
            public string q { get; set; }
            public DeviceInfoBundle info { get; set; }
            public string env { get; set; }
            public string device_public_key { get; set; }
        }
        public class Response
        {
            [Newtonsoft.Json.JsonProperty("result_code")]
            public int result_code { get; set; }
            [Newtonsoft.Json.JsonProperty("result")]
            public string result { get; set; }
            /// <summary>
            /// Invoke_Register never reads this value; it suffixes its keys with the env it sent.
            /// </summary>
            [Newtonsoft.Json.JsonProperty("env")]
            public string env { get; set; }
            [Newtonsoft.Json.JsonProperty("dc")]
            public string dc { get; set; }
            [Newtonsoft.Json.JsonProperty("mc")]
            public string mc { get; set; }
            [Newtonsoft.Json.JsonProperty("uidai_cert")]
            public string uidai_cert { get; set; }
        }
    }
}
