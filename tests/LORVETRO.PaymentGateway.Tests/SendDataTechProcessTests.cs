/*
 * Exercises SendDataTechProcess.aspx end to end over HTTP. xUnit builds a new instance for each
 * test, so every test starts from freshly reset bank rows and its own cookie-holding client. Each
 * test requests the page with a signed query, then reads either the rendered hidden fields or the
 * redirect target. Settings come from the site's own web.config, so the signing secret and
 * connection string match the site's. Postbacks replay the page's hidden fields with an event
 * target, as a browser would.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using GenericDBManipulation;
using Xunit;

namespace LORVETRO.PaymentGateway.Tests
{
    // runs against the site that "./run.sh test" started, over HTTP as a browser sends it
    public class SendDataTechProcessTests
    {
        private const string strPageUrl = "http://127.0.0.1:8080/SendDataTechProcess.aspx";
        /// <summary>
        /// Resolved from this source file's compile-time path, so the result does not depend on the
        /// test run's working directory.
        /// </summary>
        private static readonly string strSiteFolder = SiteFolder();
        private static readonly string strConnString = Setting("PG_CONN_STRING");
        private static readonly string strSecret = Setting("SESSION_KEY_SECRET");
        /// <summary>
        /// Redirects are not followed, so tests can assert the 302 and its Location header; the
        /// handler keeps cookies, so requests within one test share one ASP.NET session.
        /// </summary>
        private readonly HttpClient client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });

        public SendDataTechProcessTests()
        {
            // Active bank TP1 (interface TPSL) has products 1, 7 and 8, each with a merchant and
            // group; bank OLD is inactive.
            Execute("DELETE FROM tbl_BankProduct; DELETE FROM tbl_Bank; " +
                    "INSERT INTO tbl_Bank VALUES ('TP1', 'TechProcess', 'TPSL', true), ('OLD', 'Closed Bank', 'EPI', false); " +
                    "INSERT INTO tbl_BankProduct VALUES ('TP1', '1', 'Equity', 'M1', 5), ('TP1', '7', 'IPO', 'M7', 5), ('TP1', '8', 'MutualFund', 'M8', 5)");
        }

        #region Jobs

        [Fact]
        public void OpenListsBankProductsAndSelectsPeriodicity()
        {
            // Periodicity=7 preselects product 7, so its name and its merchant and group joined as
            // M7|5 fill the hidden fields.
            string strHtml = Get(Query("NETNET") + "&Periodicity=7").Content.ReadAsStringAsync().Result;

            Assert.Contains("<option selected=\"selected\" value=\"7\">IPO</option>", strHtml);
            Assert.Contains("<option value=\"8\">MutualFund</option>", strHtml);
            Assert.Contains("<option value=\"Select Product\">Select Product</option>", strHtml);
            Assert.Equal("IPO", Field(strHtml, "hdProduct"));
            Assert.Equal("M7|5", Field(strHtml, "hdAgencyDetails"));
            Assert.Equal("TPSL", Field(strHtml, "hdInterfaceType"));
            // A TPSL bank yields transaction id 1; the navigated EPI case below yields 0.
            Assert.Equal("1", Field(strHtml, "hdTransactionId"));
            Assert.Equal("TP1", Field(strHtml, "hdBank"));
        }

        [Fact]
        public void ChoosingProductLoadsItsMerchantAndGroup()
        {
            string strUrl = Query("NETNET") + "&Periodicity=7";
            // Posting with cmbPeriodicity as event target and value 8 stands in for the dropdown's
            // change postback.
            string strHtml = Post(strUrl, Get(strUrl), "cmbPeriodicity", "cmbPeriodicity", "8").Content.ReadAsStringAsync().Result;

            Assert.Equal("M8|5", Field(strHtml, "hdAgencyDetails"));
            Assert.Equal("MutualFund", Field(strHtml, "hdProduct"));
        }

        [Fact]
        public void AddGoesToTheFormsUrl()
        {
            string strUrl = Query("NETNET") + "&Periodicity=7";
            // hdUrl is overwritten in the posted form, so the redirect goes wherever that field
            // says.
            HttpResponseMessage response = Post(strUrl, Get(strUrl), "cmdAdd", "hdUrl", "/Confirm.aspx?Amount=100");

            Assert.Equal(HttpStatusCode.Found, response.StatusCode);
            Assert.Equal("/Confirm.aspx?Amount=100", response.Headers.Location.OriginalString);
        }

        [Fact]
        public void RefusalsRedirectAndLog()
        {
            string strLogFile = Path.Combine(strSiteFolder, "App_Data", "PG.log");
            // The log's current length is recorded so only text appended during this test is
            // checked.
            int nLogStart = File.Exists(strLogFile) ? File.ReadAllText(strLogFile).Length : 0;
            // In order: no UserID parameter goes to Unauthorised.htm; a missing ManagerId, a wrong
            // key and product TRADING each go to Error.aspx.
            Assert.EndsWith("Unauthorised.htm", Get(Query("NETNET").Replace("UserID=", "User=")).Headers.Location.OriginalString);
            Assert.EndsWith("Error.aspx", Get("UserID=a@b.com&GroupId=5&Product=NETNET&Key=" + Key()).Headers.Location.OriginalString);
            Assert.EndsWith("Error.aspx", Get(Query("NETNET").Replace(Key(), "wrong")).Headers.Location.OriginalString);
            Assert.EndsWith("Error.aspx", Get(Query("TRADING")).Headers.Location.OriginalString);

            string strLog = File.ReadAllText(strLogFile).Substring(nLogStart);
            // Tab separators follow LogWriter's line format, here the method column and then the
            // message.
            Assert.Contains("Page Load\tPage Load: Session is invalid for netnet user.", strLog);
            Assert.Contains("It is passed as TRADING", strLog);

            // a refused caller naming another user leaves the session's user as it was
            Assert.Equal(HttpStatusCode.OK, Get(Query("NETNET")).StatusCode);
            Assert.EndsWith("Error.aspx", Get(Query("NETNET").Replace("a@b.com", "c@d.com")).Headers.Location.OriginalString);
            // Without UserID the page still renders, relying on the user the session already
            // holds.
            Assert.Equal(HttpStatusCode.OK, Get(Query("NETNET").Replace("UserID=a@b.com", "Periodicity=7")).StatusCode);
        }

        #endregion

        #region Branches

        [Fact]
        public void NavigatedEpiBankGivesTransactionIdZero()
        {
            // Adds an active EPI bank for this test only; the finally block removes it even when
            // an assertion fails.
            Execute("INSERT INTO tbl_Bank VALUES ('EPI1', 'EPI Bank', 'EPI', true); INSERT INTO tbl_BankProduct VALUES ('EPI1', '7', 'IPO', 'E7', 9)");
            try
            {
                // NavigatefromSendData=Y together with BankId selects that bank in place of TP1.
                string strHtml = Get(Query("NETNET") + "&Periodicity=7&NavigatefromSendData=Y&BankId=EPI1").Content.ReadAsStringAsync().Result;

                Assert.Equal("0", Field(strHtml, "hdTransactionId"));
                Assert.Equal("EPI1", Field(strHtml, "hdBank"));
                Assert.Equal("E7|9", Field(strHtml, "hdAgencyDetails"));
            }
            finally
            {
                Execute("DELETE FROM tbl_BankProduct WHERE sBankId = 'EPI1'; DELETE FROM tbl_Bank WHERE sBankId = 'EPI1'");
            }
        }

        [Fact]
        public void SsoListedAndIpoProductsNeedTheirKey()
        {
            // Both xplaza and XPLAZA are sent, so product matching ignores case; a wrong or empty
            // key is refused for the SSO product and for MutualFund alike.
            Assert.Equal(HttpStatusCode.OK, Get(Query("xplaza")).StatusCode);
            Assert.EndsWith("Error.aspx", Get(Query("XPLAZA").Replace(Key(), "wrong")).Headers.Location.OriginalString);
            Assert.Equal(HttpStatusCode.OK, Get(Query("MutualFund")).StatusCode);
            Assert.EndsWith("Error.aspx", Get(Query("MutualFund").Replace(Key(), "")).Headers.Location.OriginalString);
        }

        [Fact]
        public void DataFetcherErrorSetsCodeAndMessage()
        {
            int nErrCode = 0;
            string strErrMsg = "";
            // The EXEC rewrite runs SELECT * FROM stp_NoSuchProcedure('TP1'), and PostgreSQL
            // reports the unquoted name folded to lower case, hence the lower-case assertion.
            DataSet ds = new DataFetcher(strConnString).ExecuteDataSet("EXEC stp_NoSuchProcedure 'TP1'", ref nErrCode, ref strErrMsg);

            Assert.NotEqual(0, nErrCode);
            Assert.Contains("stp_nosuchprocedure", strErrMsg);
            // A failure returns an empty DataSet rather than a partial one.
            Assert.Empty(ds.Tables);
        }

        #endregion

        #region Helpers

        private static string SiteFolder([CallerFilePath] string strThisFile = "")
        {
            // Two levels up from the tests project folder is the repository root, which holds the
            // src tree.
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(strThisFile), "..", "..", "src", "processingweb", "LORVETRO.PaymentGateway"));
        }

        private static string Setting(string strKey)
        {
            // Takes the first add element with that key anywhere in web.config; First throws if
            // the key is absent.
            return XDocument.Load(Path.Combine(strSiteFolder, "web.config"))
                .Descendants("add").First(a => (string)a.Attribute("key") == strKey).Attribute("value").Value;
        }

        // the calling product's key: HMAC-SHA256 of "UserID|GroupId|0" with the shared secret
        private static string Key()
        {
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(strSecret)))
            {
                return string.Concat(hmac.ComputeHash(Encoding.UTF8.GetBytes("a@b.com|5|0")).Select(b => b.ToString("x2")));
            }
        }

        private static string Query(string strProduct)
        {
            // ManagerId=1 is always sent, since a query without it is one of the refused cases.
            return "UserID=a@b.com&GroupId=5&Product=" + strProduct + "&Key=" + Key() + "&ManagerId=1";
        }

        private static void Execute(string strQuery)
        {
            int nErrCode = 0;
            string strErrMsg = "";
            // Each call opens its own connection and closes it afterwards; the assertion shows the
            // database error message when a setup statement fails.
            DataFetcher df = new DataFetcher(strConnString);
            df.ExecuteDataSet(strQuery, ref nErrCode, ref strErrMsg);
            df.CloseConnection();
            Assert.True(nErrCode == 0, strErrMsg);
        }

        private static string Field(string strHtml, string strId)
        {
            // Throws KeyNotFoundException when the page rendered no hidden field with that name.
            return HiddenFields(strHtml)[strId];
        }

        // the form's hidden fields, name to value
        private static Dictionary<string, string> HiddenFields(string strHtml)
        {
            Dictionary<string, string> dictForm = new Dictionary<string, string>();
            // Matches hidden inputs whose attributes are double-quoted, in any order; a missing
            // value becomes "", and values are HTML-decoded so &amp; compares as &.
            foreach (Match m in Regex.Matches(strHtml, "<input[^>]*type=\"hidden\"[^>]*>"))
            {
                string strField = Regex.Match(m.Value, "name=\"([^\"]*)\"").Groups[1].Value;
                dictForm[strField] = WebUtility.HtmlDecode(Regex.Match(m.Value, "value=\"([^\"]*)\"").Groups[1].Value);
            }
            return dictForm;
        }

        private HttpResponseMessage Get(string strQuery)
        {
            return client.GetAsync(strPageUrl + "?" + strQuery).Result;
        }

        // posts the form back as a browser does: its hidden fields, the event target and one changed field
        private HttpResponseMessage Post(string strQuery, HttpResponseMessage page, string strTarget, string strName, string strValue)
        {
            // Sending back view state and the other hidden fields lets WebForms treat the request
            // as a postback; the changed field overwrites or adds to them.
            Dictionary<string, string> dictForm = HiddenFields(page.Content.ReadAsStringAsync().Result);
            dictForm["__EVENTTARGET"] = strTarget;
            dictForm[strName] = strValue;
            return client.PostAsync(strPageUrl + "?" + strQuery, new FormUrlEncodedContent(dictForm)).Result;
        }

        #endregion
    }
}
