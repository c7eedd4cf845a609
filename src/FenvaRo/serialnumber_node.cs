/*
 * Holds one serial-number record as plain strings: init results, OTP and activation windows with
 * their warning settings, version data, three registration groups and a device code.
 * Newtonsoft.Json reads and writes most properties under their own C# names. The JsonProperty
 * attributes map RequestId, ResponseId, the three model certificates and DeviceCode to the short
 * keys written in the attributes. Every value is text, including ranges, day counts and codes, so
 * a caller that needs a number or a date must parse it and handle empty input.
 */
using Newtonsoft.Json;

namespace FenvaRo
{
    public class serialnumber_node
    {
        public string SR_Number { get; set; }
        /// <summary>
        /// Because the attribute fixes the JSON key, renaming this property leaves the wire format
        /// unchanged. Editing the attribute string breaks round-tripping with existing data.
        /// </summary>
        [JsonProperty("aaa")]
        public string RequestId { get; set; }
        [JsonProperty("bbb")]
        public string ResponseId { get; set; }
        public string result_code_init { get; set; }
        public string result_init { get; set; }
        public string otp_phone_no { get; set; }
        public string otp_from { get; set; }
        public string otp_to { get; set; }
        /// <summary>
        /// This is a string, not an int. Code comparing day counts must parse it and cope with
        /// empty or non-numeric text.
        /// </summary>
        public string otp_days_for_warning { get; set; }
        public string otp_warning_msg { get; set; }
        public string activation_client { get; set; }
        public string activation_from { get; set; }
        public string activation_to { get; set; }
        public string activation_days_for_warning { get; set; }
        public string activation_warning_msg { get; set; }
        public string activation_link { get; set; }
        public string version_code { get; set; }
        public string version_path { get; set; }
        public string version_warning_msg { get; set; }
        public string version_days_for_warning { get; set; }
        public string result_code_reg_P { get; set; }
        public string result_reg_P { get; set; }
        /// <summary>
        /// The _P, _S and _PP groups repeat one layout side by side: a result code, a model certificate
        /// (mc), a UIDAI certificate and a key pair string each.
        /// </summary>
        [JsonProperty("mc_P")]
        public string ModelCertificateP { get; set; }
        public string uidai_cert_P { get; set; }
        public string KP_private_P { get; set; }
        public string KP_public_P { get; set; }
        public string result_code_reg_S { get; set; }
        public string result_reg_S { get; set; }
        [JsonProperty("mc_S")]
        public string ModelCertificateS { get; set; }
        public string uidai_cert_S { get; set; }
        public string KP_private_S { get; set; }
        public string KP_public_S { get; set; }
        public string result_code_reg_PP { get; set; }
        public string result_reg_PP { get; set; }
        [JsonProperty("mc_PP")]
        public string ModelCertificatePp { get; set; }
        public string uidai_cert_PP { get; set; }
        public string KP_private_PP { get; set; }
        public string KP_public_PP { get; set; }
        /// <summary>
        /// The same rule applies here: the key is the attribute string, not the property name.
        /// </summary>
        [JsonProperty("dc")]
        public string DeviceCode { get; set; }
        public string CompFP { get; set; }
    }
}
