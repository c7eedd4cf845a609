/*
 * Groups three string-only data classes, for the device serial number, the RD service details and
 * the host machine, into one bundle. Each bundle property has the same name as its type, so code
 * here reads the name as a type or a property depending on context.
 */
namespace FenvaRo
{
    public class DeviceInfoBundle
    {
        public device_info device_info { get; set; }
        public rds_info rds_info { get; set; }
        public machine_info machine_info { get; set; }
    }
    public class device_info
    {
        public string serial_no { get; set; }
    }
    public class rds_info
    {
        public string uidai_dpid { get; set; }
        public string uidai_mi { get; set; }
        public string uidai_rds_ver { get; set; }
        public string internal_ver_name { get; set; }
        public string internal_ver_code { get; set; }
    }
    public class machine_info
    {
        public string os { get; set; }
        public string os_ver { get; set; }
        public string machine_id { get; set; }
        public string machine_ip { get; set; }
    }
}
