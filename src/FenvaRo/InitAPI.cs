/*
 * Request and reply shapes for one exchange with the management server. The request carries q and
 * a DeviceInfoBundle. Its properties have no JsonProperty attributes, so any Newtonsoft
 * serialization writes them under the names as written. The reply is read from snake_case JSON: a
 * result code and text, an optional top-level activation_link, and a data object holding
 * activation, OTP and version sections.
 */
using System.Linq;

namespace FenvaRo
{
    public static class InitAPI
    {
        public class Request
        {
            public string q { get; set; }
            public DeviceInfoBundle info { get; set; }
        }
        public class Response
        {
            /// <summary>
            /// Every reply property is bound by its JsonProperty key, so renaming a C# property is
            /// harmless, but changing a key string breaks binding to the server's JSON.
            /// </summary>
            [Newtonsoft.Json.JsonProperty("result_code")]
            public int result_code { get; set; }
            [Newtonsoft.Json.JsonProperty("result")]
            public string result { get; set; }
            /// <summary>
            /// The JSON key "data" is bound to obj_data; the property name differs from the key.
            /// </summary>
            [Newtonsoft.Json.JsonProperty("data")]
            public data obj_data { get; set; }
            [Newtonsoft.Json.JsonProperty("activation_link")]
            public string activation_link { get; set; }
        }

        /// <summary>
        /// Any section missing from the JSON stays null under Newtonsoft defaults, so check
        /// obj_activation_info, obj_otpv_info and obj_version_info for null before reading them.
        /// </summary>
        public class data
        {
            [Newtonsoft.Json.JsonProperty("activation_info")]
            public activation_info obj_activation_info { get; set; }
            [Newtonsoft.Json.JsonProperty("otpv_info")]
            public otpv_info obj_otpv_info { get; set; }
            [Newtonsoft.Json.JsonProperty("version_info")]
            public version_info obj_version_info { get; set; }
        }
        public class activation_info
        {
            [Newtonsoft.Json.JsonProperty("client")]
            public string client { get; set; }
            /// <summary>
            /// from and to are kept as raw strings; no date parsing happens here.
            /// </summary>
            [Newtonsoft.Json.JsonProperty("from")]
            public string from { get; set; }
            [Newtonsoft.Json.JsonProperty("to")]
            public string to { get; set; }
            /// <summary>
            /// This is an int, so if the key is absent it stays 0 rather than null.
            /// </summary>
            [Newtonsoft.Json.JsonProperty("days_for_warning")]
            public int days_for_warning { get; set; }
            [Newtonsoft.Json.JsonProperty("warning_msg")]
            public string warning_msg { get; set; }
            [Newtonsoft.Json.JsonProperty("activation_link")]
            public string activation_link { get; set; }
        }
        public class otpv_info
        {
            [Newtonsoft.Json.JsonProperty("phone_no")]
            public string phone_no { get; set; }
            [Newtonsoft.Json.JsonProperty("from")]
            public string from { get; set; }
            [Newtonsoft.Json.JsonProperty("to")]
            public string to { get; set; }
            [Newtonsoft.Json.JsonProperty("days_for_warning")]
            public int days_for_warning { get; set; }
            [Newtonsoft.Json.JsonProperty("warning_msg")]
            public string warning_msg { get; set; }
        }
        public class version_info
        {
            [Newtonsoft.Json.JsonProperty("version_code")]
            public string version_code { get; set; }
            [Newtonsoft.Json.JsonProperty("path")]
            public string path { get; set; }
            [Newtonsoft.Json.JsonProperty("days_for_warning")]
            public int days_for_warning { get; set; }
            [Newtonsoft.Json.JsonProperty("warning_msg")]
            public string warning_msg { get; set; }
        }
    }
}
