/*
 * Appends tab-separated log lines to one file per module under the site's App_Data folder,
 * creating the folder when it is absent.
 */
using System;
using System.IO;
using System.Web;

namespace LORVETRO
{
    public class LogWriter
    {
        private static readonly object objLock = new object();

        // appends one line (time, page, method, message) to App_Data/<module>.log of the site
        public static void WriteLog(string strPage, string strMethod, string strMessage, string strModule)
        {
            string strFolder = Path.Combine(HttpRuntime.AppDomainAppPath, "App_Data");
            // The static lock makes concurrent requests in this process write one at a time, so
            // lines do not interleave and appends do not collide on the file.
            lock (objLock)
            {
                Directory.CreateDirectory(strFolder);
                File.AppendAllText(Path.Combine(strFolder, strModule + ".log"),
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\t" + strPage + "\t" + strMethod + "\t" + strMessage + Environment.NewLine);
            }
        }
    }
}
