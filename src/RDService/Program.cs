/*
 * Entry point of the service process. It writes start-up lines to the log and hooks a handler that
 * logs any unhandled exception. It then passes one Service1 instance to ServiceBase.Run, which
 * blocks until the service stops.
 */
using System;
using System.IO.Ports;
using System.Management;
using System.Windows;
using System.Xml.Serialization;
using System.ServiceProcess;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;
using System.Configuration.Install;
using System.Security.Cryptography;
using RDService;
using NITGEN.SDK.NBioBSP;

namespace RDService
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            loger.WriteLog("sts", "FMR+FIR");
            loger.WriteLog("sts", "Ver : 1.0.3");
            loger.WriteLog("sts", "Mmain Start version : iv : 1.0.34");
            // Registered before Run so that exceptions escaping any thread are logged. The handler
            // only logs; it does not keep the process alive.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            ServiceBase.Run(new ServiceBase[] { new Service1() });
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                if (e != null && e.ExceptionObject != null)
                {
                    loger.WriteLog("err", "CurrentDomain_UnhandledException " + e.ExceptionObject.ToString());

                }

            }
            catch (Exception ex)
            {
                // This inner catch stops a failure while logging from escaping the handler itself.
                loger.WriteLog("err", "CurrentDomain_UnhandledException2" + ex.ToString());

            }
        }
    }
}
