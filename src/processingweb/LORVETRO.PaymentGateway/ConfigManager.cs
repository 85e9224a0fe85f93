/*
 * Reads the XPLAZA_ACTIVE_STATUS app setting from the site's configuration again on every access,
 * with no caching.
 */
using System.Configuration;

namespace LORVETRO.PaymentGateway
{
    public class ConfigManager
    {
        // ON or OFF
        public static string XPLAZA_ACTIVE_STATUS
        {
            get { return ConfigurationManager.AppSettings["XPLAZA_ACTIVE_STATUS"]; }
        }
    }
}
