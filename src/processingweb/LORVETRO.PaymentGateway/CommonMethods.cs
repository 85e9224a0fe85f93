using System.Security.Cryptography;
using System.Text;

namespace LORVETRO.iNetNet
{
    public class CommonMethods
    {
        // the session key that the calling product computes too: lower-case hex SHA-256 of "emailId|groupId|n"
        public static string GetSessionId(string strEmailId, string strGroupId, int nSession)
        {
            using (SHA256 sha = SHA256.Create())
            {
                byte[] arrHash = sha.ComputeHash(Encoding.UTF8.GetBytes(strEmailId + "|" + strGroupId + "|" + nSession));
                StringBuilder sb = new StringBuilder();
                foreach (byte b in arrHash)
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
