/*
 * Registers the service to run as LocalSystem with automatic start and hooks install and uninstall
 * events on both the outer installer and the service installer. Before install it stops any
 * running service with the same name and removes the old registration. After install it tries to
 * start the service and ignores any failure. Before uninstall it kills every process whose name
 * contains a fixed tray-app name, then stops the service. Steps are appended as lines to a log
 * file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceProcess;

namespace RDService
{
    [RunInstaller(true)]
    public class ProjectInstaller : System.Configuration.Install.Installer
    {


        public ProjectInstaller()
        {

            // This call creates serviceInstaller1 and wires every handler. Without it, the
            // handlers that read serviceInstaller1.ServiceName would hit null.
            InitializeComponent();
        }

        /// <summary>
        /// Stops a running copy of the service and then uninstalls the existing registration so the
        /// new install can proceed. A failure to stop or to uninstall aborts the install.
        /// </summary>
        private void ProjectInstaller_BeforeInstall(object sender, InstallEventArgs e)
        {
            LogService("ProjectInstaller_BeforeInstall");
            try
            {
                // FirstOrDefault returns null when no service of that name is registered. That is
                // the first-install case, and the stop block is then skipped.
                ServiceController sc = ServiceController.GetServices().Where(s => s.ServiceName == serviceInstaller1.ServiceName).FirstOrDefault();
                if (sc != null)
                {
                    if (sc.Status != ServiceControllerStatus.Stopped && sc.Status != ServiceControllerStatus.StopPending)
                    {
                        sc.Stop();
                    }
                    // Stop only sends the request: wait for Stopped, or the uninstall below only
                    // marks the running service for deletion and the new install fails.
                    sc.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                }
            }
            catch (Exception ex)
            {
                // Only the message is kept. The original exception type and stack trace are lost
                // in the InstallException.
                throw new InstallException(ex.Message);
            }

            try
            {
                // The services are enumerated again here. The loop handles at most one match and
                // breaks after removing it.
                List<ServiceController> services = new List<ServiceController>(ServiceController.GetServices());

                foreach (ServiceController service in services)
                {
                    if (service.ServiceName == serviceInstaller1.ServiceName)
                    {
                        // A separate ServiceInstaller shares this Context to remove the old
                        // registration. Its ServiceName is a literal equal to
                        // serviceInstaller1.ServiceName, so both must change together.
                        var installer = new System.ServiceProcess.ServiceInstaller();
                        installer.Context = this.Context;
                        installer.ServiceName = "FenvaRo";
                        installer.Uninstall(null);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new InstallException(ex.Message);
            }
        }

        /// <summary>
        /// A substring test: any process whose name merely contains the text counts as a match.
        /// </summary>
        bool IsProcessOpen(string name)
        {
            foreach (Process clsProcess in Process.GetProcesses())
            {
                if (clsProcess.ProcessName.Contains(name))
                {
                    return true;
                }
            }
            return false;
        }

        private void ProjectInstaller_BeforeUninstall(object sender, InstallEventArgs e)
        {
            try
            {
                LogService("ProjectInstaller_BeforeUninstall");
                // This only guards the loop. The loop repeats the same Contains test and kills
                // every matching process, not just the first.
                if (IsProcessOpen("RenbevexSystemTrayApp"))
                {
                    foreach (Process clsProcess in Process.GetProcesses())
                    {
                        if (clsProcess.ProcessName.Contains("RenbevexSystemTrayApp"))
                        {
                            LogService("Killing RenbevexSystemTrayApp");
                            clsProcess.Kill();
                        }
                    }
                }
                ServiceController sc = ServiceController.GetServices().Where(s => s.ServiceName == serviceInstaller1.ServiceName).FirstOrDefault();
                if (sc != null)
                {
                    if (sc.Status != ServiceControllerStatus.Stopped && sc.Status != ServiceControllerStatus.StopPending)
                    {
                        sc.Stop();
                    }
                    // If the service has not reached Stopped within 30 seconds, this throws a
                    // timeout exception, which the catch turns into an InstallException.
                    sc.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                }
            }
            catch (Exception ex)
            {
                throw new InstallException(ex.Message);
            }
        }

        private void ProjectInstaller_AfterInstall(object sender, InstallEventArgs e)
        {
            try
            {
                LogService("ProjectInstaller_AfterInstall");
                ServiceController sc1 = new ServiceController(serviceInstaller1.ServiceName);
                // Start only sends the request. Any exception here, for instance when the service
                // cannot start, is swallowed so the install still completes.
                sc1.Start();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Wired up in InitializeComponent but does nothing. The same holds for the other empty
        /// handlers below.
        /// </summary>
        private void serviceInstaller1_AfterInstall(object sender, InstallEventArgs e)
        {


        }

        private void serviceInstaller1_BeforeInstall(object sender, InstallEventArgs e)
        {


        }

        private void LogService(String content)
        {
            // The C:\FenvaRo directory must already exist or FileStream throws. In BeforeInstall
            // this call sits outside the try block. Seeking to the end makes each call append
            // instead of overwriting from the start.
            FileStream fs = new FileStream(@"C:\FenvaRo\InstallServiceLog.txt", FileMode.OpenOrCreate, FileAccess.Write);
            StreamWriter m_streamWriter = new StreamWriter(fs);
            m_streamWriter.BaseStream.Seek(0, SeekOrigin.End);
            m_streamWriter.WriteLine(content);
            m_streamWriter.Flush();
            // Closing the writer also closes the FileStream, so the next call can open the file
            // again.
            m_streamWriter.Close();
        }

        private void serviceInstaller1_BeforeUninstall(object sender, InstallEventArgs e)
        {
            LogService("serviceInstaller1_BeforeUninstall");

        }

        private void serviceInstaller1_AfterUninstall(object sender, InstallEventArgs e)
        {
            LogService("serviceInstaller1_AfterUninstall");

        }

        private void serviceProcessInstaller1_AfterInstall(object sender, InstallEventArgs e)
        {

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// The process installer is added ahead of the service installer, and the framework runs
        /// child installers in that order.
        /// </summary>
        private void InitializeComponent()
        {
            this.serviceProcessInstaller1 = new System.ServiceProcess.ServiceProcessInstaller();
            this.serviceInstaller1 = new System.ServiceProcess.ServiceInstaller();
            // 
            // serviceProcessInstaller1
            // 
            this.serviceProcessInstaller1.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            this.serviceProcessInstaller1.Password = null;
            this.serviceProcessInstaller1.Username = null;
            this.serviceProcessInstaller1.AfterInstall += new System.Configuration.Install.InstallEventHandler(this.serviceProcessInstaller1_AfterInstall);
            // 
            // serviceInstaller1
            // 
            this.serviceInstaller1.Description = "Authentication Service for RegisterDevices";
            this.serviceInstaller1.DisplayName = "FenvaRo";
            this.serviceInstaller1.ServiceName = "FenvaRo";
            this.serviceInstaller1.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
            this.serviceInstaller1.AfterInstall += new System.Configuration.Install.InstallEventHandler(this.serviceInstaller1_AfterInstall);
            this.serviceInstaller1.AfterUninstall += new System.Configuration.Install.InstallEventHandler(this.serviceInstaller1_AfterUninstall);
            this.serviceInstaller1.BeforeInstall += new System.Configuration.Install.InstallEventHandler(this.serviceInstaller1_BeforeInstall);
            this.serviceInstaller1.BeforeUninstall += new System.Configuration.Install.InstallEventHandler(this.serviceInstaller1_BeforeUninstall);
            // 
            // ProjectInstaller
            // 
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.serviceProcessInstaller1,
            this.serviceInstaller1});
            this.AfterInstall += new System.Configuration.Install.InstallEventHandler(this.ProjectInstaller_AfterInstall);
            this.BeforeInstall += new System.Configuration.Install.InstallEventHandler(this.ProjectInstaller_BeforeInstall);
            this.BeforeUninstall += new System.Configuration.Install.InstallEventHandler(this.ProjectInstaller_BeforeUninstall);

        }

        /// <summary>
        /// Nothing here assigns this field, so Dispose finds it null and disposes only the base.
        /// </summary>
        private IContainer components;
        public ServiceProcessInstaller serviceProcessInstaller1;
        public ServiceInstaller serviceInstaller1;
    }
}
