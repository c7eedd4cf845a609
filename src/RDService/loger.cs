/*
 * Appends timestamped lines to an hourly log file in a Logs folder under the startup path,
 * creating the folder when it is missing. The log type sets the tag: sts gives Status, err gives
 * Error, dev gives Developer, and any other type gets a fixed tag. Every branch builds the same
 * path and line format; only the tag differs. Any exception is caught and dropped, including a
 * null globcls.db_obj on the dev path, so logging never throws to callers.
 */
using System;
using System.Management;
using System.IO;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace RDService
{
    public static class loger
    {

        public static string PathSeparator = "\\";


        public static void WriteLog(string logtype, string log)
        {
            try
            {
                if (logtype == "sts")
                {

                    var path = Application.StartupPath + "\\Logs";
                    // The file name is stamped to the hour, so each new hour starts a new file and
                    // all entries within that hour share one file.
                    string logname = PathSeparator + DateTime.Now.ToString("yyyyMMddHH") + ".txt";
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                    string path1 = path + logname;
                    // The newline is written before the entry, so each file begins with an empty
                    // line and its last entry has no trailing newline.
                    File.AppendAllText(path1, Environment.NewLine + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "\tStatus\t" + log);
                }
                else if (logtype == "err")
                {


                    var patherr = Application.StartupPath + "\\Logs";
                    string logerr = PathSeparator + DateTime.Now.ToString("yyyyMMddHH") + ".txt";
                    if (!Directory.Exists(patherr))
                    {
                        Directory.CreateDirectory(patherr);
                    }
                    string path1err = patherr + logerr;
                    File.AppendAllText(path1err, Environment.NewLine + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "\tError\t" + log);
                }
                else if (logtype == "dev")
                {
                    // Developer lines are written only when the flag is exactly the lower-case
                    // string "true". "True" or any other value drops them silently.
                    if (globcls.db_obj.fixed_val_o.Is_Developer_Log_Enabled == "true")
                    {
                        var patherr = Application.StartupPath + "\\Logs";
                        string logerr = PathSeparator + DateTime.Now.ToString("yyyyMMddHH") + ".txt";
                        if (!Directory.Exists(patherr))
                        {
                            Directory.CreateDirectory(patherr);
                        }
                        string path1err = patherr + logerr;
                        File.AppendAllText(path1err, Environment.NewLine + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "\tDeveloper\t" + log);
                    }
                }
                else
                {
                    var patherr = Application.StartupPath + "\\Logs";
                    string logerr = PathSeparator + DateTime.Now.ToString("yyyyMMddHH") + ".txt";
                    if (!Directory.Exists(patherr))
                    {
                        Directory.CreateDirectory(patherr);
                    }
                    string path1err = patherr + logerr;
                    File.AppendAllText(path1err, Environment.NewLine + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "\tPPPPPPPP\t" + log);
                }
            }
            catch
            {

            }

        }

    }
}
