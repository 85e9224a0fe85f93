using System;
using System.Web;

namespace LORVETRO.SessionManager
{
    public class GetLoggedinUser
    {
        // the signed-in user's manager version, "" when there is none
        public static string ManagerVersion
        {
            // Needs a request with session state, because HttpContext.Current is null outside a
            // request.
            get { return Convert.ToString(HttpContext.Current.Session["ManagerVersion"]); }
        }
    }
}
