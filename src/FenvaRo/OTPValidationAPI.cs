/*
 * Request and reply shapes for OTP validation: Invoke_Register fills this request, and when
 * result_code is 0 it copies expiry into the device record as otp_to.
 */
namespace FenvaRo
{
    public static class OTPValidationAPI
    {
        public class Request
        {
            public string q { get; set; }
            public string serial_no { get; set; }
            public string phone_no { get; set; }
            public string otp { get; set; }
        }
        public class Response
        {
            [Newtonsoft.Json.JsonProperty("result_code")]
            public int result_code { get; set; }
            [Newtonsoft.Json.JsonProperty("result")]
            public string result { get; set; }
            [Newtonsoft.Json.JsonProperty("expiry")]
            public string expiry { get; set; }
        }
    }
}
