/*
 * Windows service wrapper. OnStart runs RDService_mainclass.Main_start on its own thread so the
 * start request can return while that work continues, and OnStop aborts that thread. USBDeviceInfo
 * only holds a device ID string.
 */
using System;
using System.IO.Ports;
using System.Management;
using System.Windows;
using System.Xml.Serialization;
using System.ServiceProcess;
using FenvaRo;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;
using System.Configuration.Install;
using System.Threading;
using System.Security.Cryptography;
using RDService;

namespace RDService
{
    class USBDeviceInfo
    {
        public USBDeviceInfo(string deviceID)
        {
            this.DeviceID = deviceID;
        }
        public string DeviceID { get; private set; }
    }

  
    public partial class Service1 : ServiceBase
    {
        /// <summary>
        /// Set by OnStart and read by OnStop. If OnStart fails before assignment it stays null;
        /// OnStop's Abort then throws, and the inner catch logs that.
        /// </summary>
        Thread mainstart_thread;
        public Service1()
        {
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            try
            {
                loger.WriteLog("sts", "6");
                mainstart_thread = new Thread(RDService_mainclass.Main_start);
                loger.WriteLog("sts", "7");
                mainstart_thread.Start();
                loger.WriteLog("sts", "8");


            }
            catch (Exception ex)
            {
                loger.WriteLog("err", "OnStart exception" + ex.ToString());
                // Rethrown so the service controller sees that the start failed.
                throw;
            }

        }
        protected override void OnStop()
        {
            try
            {
              
                loger.WriteLog("sts", "OnStop");
                try
                {
                 
                    // Abort raises ThreadAbortException inside Main_start. Any failure here is
                    // logged, not rethrown, so the stop still completes.
                    mainstart_thread.Abort();
                }
                catch (Exception ex)
                {
                    loger.WriteLog("err", "OnStop3 " + ex.ToString());

                }
            }
            catch (Exception ex)
            {
                loger.WriteLog("err", "OnStop4_main" + ex.ToString());

            }
           
        }

    }

}
