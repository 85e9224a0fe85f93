/*
 * Exposes the PostgreSQL connection string and the SSO product list from app settings; the
 * dictionary is rebuilt on each read.
 */
using System;
using System.Collections.Generic;
using System.Configuration;

namespace LORVETRO.GenericBL
{
    public class GenericConfigManager
    {
        public static string PG_CONN_STRING
        {
            get { return ConfigurationManager.AppSettings["PG_CONN_STRING"]; }
        }

        // comma-separated product names, keyed by upper-case name
        public static Dictionary<string, string> SSO_PRODUCT_LIST
        {
            get
            {
                Dictionary<string, string> dictProducts = new Dictionary<string, string>();
                foreach (string strProduct in Convert.ToString(ConfigurationManager.AppSettings["SSO_PRODUCT_LIST"]).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // Keys are trimmed and upper-cased for case-insensitive lookup, and a repeated
                    // name overwrites: " xplaza ,XPLAZA" leaves one key XPLAZA with the later
                    // value "XPLAZA".
                    dictProducts[strProduct.Trim().ToUpper()] = strProduct.Trim();
                }
                return dictProducts;
            }
        }
    }
}
