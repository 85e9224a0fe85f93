using System.Configuration;
using System.Security.Cryptography;
using System.Text;

namespace LORVETRO.iNetNet
{
    public class CommonMethods
    {
        // the session key that the calling product computes too: lower-case hex HMAC-SHA256 of "emailId|groupId|n",
        // keyed with the SESSION_KEY_SECRET that this site and the calling products share
        public static string GetSessionId(string strEmailId, string strGroupId, int nSession)
        {
            // A missing SESSION_KEY_SECRET setting passes null to GetBytes, which throws
            // ArgumentNullException.
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(ConfigurationManager.AppSettings["SESSION_KEY_SECRET"])))
            {
                byte[] arrHash = hmac.ComputeHash(Encoding.UTF8.GetBytes(strEmailId + "|" + strGroupId + "|" + nSession));
                StringBuilder sb = new StringBuilder();
                foreach (byte b in arrHash)
                {
                    // Two lower-case hex digits per byte turn the 32-byte hash into 64 characters,
                    // which the caller's key must match exactly.
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
