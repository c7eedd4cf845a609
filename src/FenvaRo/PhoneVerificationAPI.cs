/*
 * Request and reply shapes for phone verification; Invoke_Register sends the serial and phone
 * number and keeps the number as otp_phone_no.
 */
namespace FenvaRo
{
    public static class PhoneVerificationAPI
    {
        public class Request
        {
            public string q { get; set; }
            public string serial_no { get; set; }
            public string phone_no { get; set; }
           
        }
        public class Response
        {
            [Newtonsoft.Json.JsonProperty("result_code")]
            public int result_code { get; set; }
            [Newtonsoft.Json.JsonProperty("result")]
            public string result { get; set; }
        }
    }
}
