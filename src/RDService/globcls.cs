/*
 * Process-wide static fields shared across the service. Each is null until something assigns it.
 */
using FenvaRo;

namespace RDService
{
    class globcls
    {
        public static Database db_obj;
        public static serialnumber_node serialnumber_node_obj_P;
        public static pid_option pid_option_obj;
        public static fixed_val fixed_val_obj;
        public static InitAPI.Response InitAPIResponse;
    }

    class SharedState
    {
    }
}
