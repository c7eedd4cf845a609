using System;
using System.IO;
using FenvaRo;
using Newtonsoft.Json;

namespace RDService
{
    /// <summary>
    /// Settings that change how the service answers, read from Settings.ini with the rest.
    /// </summary>
    class fixed_val
    {
        public string CustOpts_cors;
        public string Is_Developer_Log_Enabled;
    }

    /// <summary>
    /// The Opts attributes of the last CAPTURE's PidOptions.
    /// </summary>
    class pid_option
    {
        public int fCount;
        public int fType;
        public int format;
        public string pidVer;
        public int timeout;
        public string posh;
        public string env;
        public string wadh;
    }

    /// <summary>
    /// The settings from Settings.ini beside RDService.exe (all in its [RDService] section), and the
    /// device record, kept as JSON in serialnumber_node.json beside the exe.
    /// </summary>
    class Database
    {
        public const string Section = "RDService";
        public string RD_SERVICE_PORT;
        public string WCF_PORT;
        public string SERVER_URL;
        public string dpId;
        public string rdsId;
        public string rdsVer;
        public string mi;
        public fixed_val fixed_val_o = new fixed_val();

        private static string NodeFile { get { return AppDomain.CurrentDomain.BaseDirectory + "\\serialnumber_node.json"; } }

        public Database()
        {
            LoadSettings();
        }

        public void LoadSettings()
        {
            RD_SERVICE_PORT = IniRW.ReadSettingFromINI(Section, "RD_SERVICE_PORT");
            WCF_PORT = IniRW.ReadSettingFromINI(Section, "WCF_PORT");
            SERVER_URL = IniRW.ReadSettingFromINI(Section, "SERVER_URL");
            dpId = IniRW.ReadSettingFromINI(Section, "dpId");
            rdsId = IniRW.ReadSettingFromINI(Section, "rdsId");
            rdsVer = IniRW.ReadSettingFromINI(Section, "rdsVer");
            mi = IniRW.ReadSettingFromINI(Section, "mi");
            fixed_val_o.CustOpts_cors = IniRW.ReadSettingFromINI(Section, "CustOpts_cors");
            fixed_val_o.Is_Developer_Log_Enabled = IniRW.ReadSettingFromINI(Section, "Is_Developer_Log_Enabled");
        }

        public serialnumber_node LoadNode()
        {
            if (!File.Exists(NodeFile))
                return new serialnumber_node();
            return JsonConvert.DeserializeObject<serialnumber_node>(File.ReadAllText(NodeFile));
        }

        public void SaveNode(serialnumber_node node)
        {
            File.WriteAllText(NodeFile, JsonConvert.SerializeObject(node, Formatting.Indented));
        }
    }
}
