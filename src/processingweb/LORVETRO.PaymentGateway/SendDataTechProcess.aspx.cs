/*
 * Serves a payment-gateway page that checks a query-string key against a session id derived from
 * the user id and group id, then lists one bank's products so the user can pick one and enter an
 * amount. Page_Load runs the checks only on a first, non-postback request, loads the bank through
 * stp_GetActiveBankDetails and passes its id and interface type to FillProductDetail, which fills
 * cmbPeriodicity through FillDropDown. FillDropDown locks the list on the product passed in and,
 * when one was passed, calls cmbPeriodicity_SelectedIndexChanged at once to load merchant and
 * group ids into hdAgencyDetails. Failures in these steps go through ErrorLog, which logs and
 * redirects without ending the response, so each caller returns right after it. State between
 * requests is carried in Session, ViewState["BankId"] and hidden fields.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
using LORVETRO.SessionManager;
using GenericDBManipulation;
using LORVETRO.GenericBL;

namespace LORVETRO.PaymentGateway
{
    public partial class SendDataTechProcess : BasePage, System.Web.SessionState.IRequiresSessionState
    {

        /// <summary>
        /// Each method that queries creates a new DataFetcher and overwrites this field, and
        /// ErrorLog closes whichever instance is passed to it.
        /// </summary>
        private DataFetcher df;
        private string strProduct;
        private string strGroupID;
        private string strKey;
        private string strSessionKey;
        private string strManagerId;
        private string strUserID;
        /// <summary>
        /// Collects the query-string values for the log; it is created only on a first load, so it
        /// is null during postbacks.
        /// </summary>
        private StringBuilder sb;

        //code added from the Master Page
        #region MasterPage Properties
        protected new System.Web.Profile.DefaultProfile Profile
        {
            // Both properties hide the base members and return the context's profile and
            // application instance cast to the site's generated types.
            get { return (System.Web.Profile.DefaultProfile)this.Context.Profile; }
        }

        protected new ASP.global_asax ApplicationInstance
        {
            get { return (ASP.global_asax)this.Context.ApplicationInstance; }
        }
        #endregion

        #region PageEvents

        #region PageLoad
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // A missing UserID or GroupId, or a null Session["MODE"], throws here and the empty
            // catch skips the rest of this block; strUserID then stays null, so the email lookup
            // below falls back to Session["UserID"].
            try
            {
                strUserID = Request.QueryString["UserID"].Trim();
                strGroupID = Request.QueryString["GroupId"].Trim();
                // PGMODE becomes "Refresh" for any mode except "Streaming", an empty mode
                // included; in Streaming mode it is left unchanged.
                if (Session["MODE"].ToString() != "")
                {
                    if (Session["MODE"].ToString() != "Streaming")
                        Session["PGMODE"] = "Refresh";
                }
                else
                {
                    Session["PGMODE"] = "Refresh";
                }
            }
            catch (Exception ex) { }

            try
            {
                df = new DataFetcher(GenericConfigManager.PG_CONN_STRING);

                string strErrMsg, strEmailId;
                bool bTransOk;
                string strBank, strInterfaceType;
                DataSet dsBankList;
                int nSQLERRCODE;
                string strSQLSTATE, strPeriodicity;

                if (!IsPostBack)
                {
                    // The amount box stays disabled until a product with a positive id is chosen.
                    txtAmount.Disabled = true;

                    sb = new StringBuilder();
                    strErrMsg = "";
                    strEmailId = strUserID ?? Convert.ToString(Session["UserID"]);

                    // set default URL on page load
                    hdUrl.Value = "";

                    // An empty id from both sources ends the request at Unauthorised.htm; ErrorLog
                    // does not stop the response, so the return is what halts processing.
                    if (strEmailId == "")
                    {
                        ErrorLog(df, "SendData1.aspx", "Page Load", strErrMsg, "Unauthorised.htm");
                        return;
                    }

                    // Four or fewer query-string keys of any name counts as a missing parameter;
                    // which keys are present is not checked, so a needed key can still be absent
                    // and throw further down.
                    if (Request.QueryString.Count <= 4)
                    {
                        strErrMsg = "Page Load: QueryString value 'not passed ";
                        ErrorLog(df, "SendData1.aspx", "Page Load", strErrMsg, "Error.aspx");
                        return;
                    }

                    hdProduct.Value = Request.QueryString["Product"].ToString();
                    strProduct = hdProduct.Value;
                    sb.Append("Product passed is: ").Append(strProduct);

                    hdUserGroupId.Value = Request.QueryString["GroupId"].Trim();
                    strGroupID = hdUserGroupId.Value;
                    sb.Append("GroupId passed is: ").Append(strGroupID);

                    hdKey.Value = Request.QueryString["Key"].ToString();
                    strKey = hdKey.Value;
                    // Only a mask is logged for the key, so its value does not reach the log.
                    sb.Append("Key passed is: ").Append(string.IsNullOrEmpty(strKey) ? "" : "****");

                    strPeriodicity = Convert.ToString(Request.QueryString["Periodicity"]);
                    sb.Append("Periodicity passed is: ").Append(strPeriodicity);

                    // Session key is generated
                    // generate the session id based on the email and groupId
                    strSessionKey = LORVETRO.iNetNet.CommonMethods.GetSessionId(strEmailId, strGroupID, 0);

                    // These are stored before the product checks, so a rejected request still
                    // leaves its key and product in Session.
                    Session["SessionID"] = strKey;
                    Session["Product"] = strProduct;

                    LogWriter.WriteLog("frmSendData.aspx", "Page_Load", sb.ToString(), "PG");

                    bTransOk = true;

                    // Every accepted product needs the passed key to equal the derived session
                    // key; the branches differ only in their error text, and any product outside
                    // the SSO list, IPO, MUTUALFUND, the three NETNET names and SSO is rejected.
                    // Comparisons use the upper-cased product, so "ipo" and "IPO" match alike.
                    if (GenericConfigManager.SSO_PRODUCT_LIST.ContainsKey(strProduct.ToUpper()))
                    {
                        if (strKey != strSessionKey)
                        {
                            strErrMsg = "Page Load: Session is invalid for " + strProduct.ToUpper() + " user.";
                            bTransOk = false;
                        }
                    }
                    else if (strProduct.Trim().ToUpper() == "IPO" || strProduct.Trim().ToUpper() == "MUTUALFUND")
                    {
                        if (strKey != strSessionKey)
                        {
                            strErrMsg = "Page Load: Session is invalid for " + strProduct.ToUpper() + " user.";
                            bTransOk = false;
                        }
                    }
                    else
                    {
                        switch (strProduct.Trim().ToUpper())
                        {
                            case "NETNET":
                            case "NETNETSL":
                            case "NETNETSLEXE":
                                {
                                    if (strKey != strSessionKey)
                                    {
                                        strErrMsg = "Page Load: Session is invalid for netnet user.";
                                        bTransOk = false;
                                    }
                                }
                                break;
                            case "SSO":
                                {
                                    if (strKey != strSessionKey)
                                    {
                                        strErrMsg = "Page Load: Session is invalid for SSO user.";
                                        bTransOk = false;
                                    }
                                }
                                break;
                            default:
                                {
                                    strErrMsg = "Error Page Load: Value of QueryString 'Product' is not valid. It is passed as ";
                                    strErrMsg += strProduct;
                                    bTransOk = false;
                                }
                                break;
                        }
                    }


                    if ((bTransOk == false))
                    {
                        ErrorLog(df, "SendData1.aspx", "Page Load", strErrMsg, "Error.aspx");
                        return;
                    }

                    // Identity goes into Session only after validation has passed.
                    Session["UserID"] = strEmailId;
                    Session["GroupId"] = strGroupID;

                    hdManagerId.Value = Request.QueryString["ManagerId"].ToString();
                    strManagerId = hdManagerId.Value;
                    sb.Append("ManagerId passed is: ").Append(strManagerId);

                    // sb still holds the earlier entries, so this second log repeats them with the
                    // manager id added.
                    LogWriter.WriteLog("frmSendData.aspx", "Page_Load", sb.ToString(), "PG");
                    string strBankQuery = "";

                    hdUserID.Value = Session["UserID"].ToString();

                    strBank = "";
                    strInterfaceType = "";


                    // With no NavigatefromSendData flag all active banks are requested; with the
                    // flag set to Y only the bank named by BankId is requested, and its id goes to
                    // ViewState for the product handler.
                    if (Request.QueryString["NavigatefromSendData"] == null)
                    {
                        strBankQuery = "EXEC stp_GetActiveBankDetails";
                    }


                    if ((Request.QueryString["NavigatefromSendData"] != null) && (Request.QueryString["NavigatefromSendData"].Trim().ToUpper().Equals("Y")))
                    {
                        strBank = Request.QueryString["BankId"].Trim();
                        strBankQuery = "EXEC stp_GetActiveBankDetails '" + EscapeSql(strBank) + "'";
                        ViewState["BankId"] = strBank;
                    }

                    nSQLERRCODE = 0;
                    strSQLSTATE = "";
                    dsBankList = df.ExecuteDataSet(strBankQuery, ref nSQLERRCODE, ref strSQLSTATE);
                    df.CloseConnection();

                    // Get the first bank details
                    if (Request.QueryString["NavigatefromSendData"] == null)
                    {
                        // A bank is picked only when exactly two rows come back, and the second
                        // row is used; with any other count strBank and strInterfaceType stay
                        // empty and FillProductDetail runs with empty values.
                        if (dsBankList.Tables[0].Rows.Count == 2)
                        {
                            // strBank is overwritten by the next line, so it ends up holding
                            // sBankId.
                            strBank = dsBankList.Tables[0].Rows[1]["sBankName"].ToString();
                            strBank = dsBankList.Tables[0].Rows[1]["sBankId"].ToString();
                            ViewState["BankId"] = strBank;
                            strInterfaceType = dsBankList.Tables[0].Rows[1]["sInterfaceType"].ToString();
                        }
                    }
                    else if ((Request.QueryString["NavigatefromSendData"] != null))
                    {
                        dsBankList.Tables[0].Rows[0]["sBankName"].ToString().Trim();
                        // On the navigated path the interface type comes from the first row, while
                        // strBank keeps the BankId from the query string.
                        strInterfaceType = dsBankList.Tables[0].Rows[0]["sInterfaceType"].ToString().Trim();
                    }

                    // Set before FillProductDetail because its product query reads this hidden
                    // field.
                    hidManagerVersion.Value = LORVETRO.SessionManager.GetLoggedinUser.ManagerVersion;
                    FillProductDetail(strBank, strInterfaceType, strPeriodicity);
                }
                else
                {
                    string[] arrProductdetails = hdContent.Value.Split('$');
                }
            }
            catch (System.Threading.ThreadAbortException tex)
            {
                // Both handlers log only the exception message and send the user to Error.aspx.
                ErrorLog(df, "SendDataTechProcess.aspx", "Page Load", tex.Message, "Error.aspx");
            }
            catch (Exception ex)
            {
                ErrorLog(df, "SendDataTechProcess.aspx", "Page Load", ex.Message, "Error.aspx");
            }
        }
        #endregion


        #region UserDefined Events

        protected void cmbPeriodicity_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // FillDropDown adds a placeholder row with this value; choosing it does nothing.
                if (cmbPeriodicity.SelectedValue == "Select Product")
                {
                    return;
                }

                df = new DataFetcher(GenericConfigManager.PG_CONN_STRING);

                DataSet ds;
                int retVal = 0;
                string errMsg = "", strQuery2 = "";
                // When XPLAZA_ACTIVE_STATUS is "ON" (trimmed, any case) the user's group id is
                // sent as a third argument; otherwise only bank id and product id are.
                // ViewState["BankId"] must already be set by Page_Load, or the null throws and the
                // catch redirects to Error.aspx.
                if (ConfigManager.XPLAZA_ACTIVE_STATUS.Trim().ToUpper() == "ON")
                {
                    strQuery2 = "EXEC stp_GetBankMerchantAndGroupId '" + EscapeSql(ViewState["BankId"].ToString()) + "', ";
                    strQuery2 = strQuery2 + "'" + EscapeSql(cmbPeriodicity.Items[cmbPeriodicity.SelectedIndex].Value) + "', '" + EscapeSql(hdUserGroupId.Value.Trim()) + "'";
                }
                else
                {
                    strQuery2 = "EXEC stp_GetBankMerchantAndGroupId '" + EscapeSql(ViewState["BankId"].ToString()) + "', ";
                    strQuery2 = strQuery2 + "'" + EscapeSql(cmbPeriodicity.Items[cmbPeriodicity.SelectedIndex].Value) + "'";
                }
                ds = df.ExecuteDataSet(strQuery2, ref retVal, ref errMsg);
                df.CloseConnection();
                // Details and the amount box are reset before the result is checked, so a failed
                // lookup leaves them cleared and disabled.
                hdAgencyDetails.Value = "";
                txtAmount.Disabled = true;

                // Product ids 8 and 7 switch the posted product to MutualFund and IPO; any other
                // id restores the product the page was opened with.
                if (cmbPeriodicity.SelectedValue == "8")
                {
                    hdProduct.Value = "MutualFund";
                }
                else if (cmbPeriodicity.SelectedValue == "7")
                {
                    hdProduct.Value = "IPO";
                }
                else
                {
                    hdProduct.Value = Convert.ToString(Session["Product"]);
                }
                if (retVal != 0)
                {
                    ErrorLog(df, "SendData1.aspx", "cmbPeriodicity_SelectedIndexChanged", errMsg, "Error.aspx");
                    return;
                }

                string merchant;
                string groupID;

                // The first row's merchant id and group id are joined by a pipe, e.g. M01 and 42
                // give "M01|42"; with no row the field stays empty.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    merchant = ds.Tables[0].Rows[0]["sMerchantId"].ToString();
                    groupID = ds.Tables[0].Rows[0]["nGroupId"].ToString();
                    hdAgencyDetails.Value = merchant + "|" + groupID;
                }
                else
                {
                    hdAgencyDetails.Value = "";
                }

                // A non-numeric product id throws here and ends at Error.aspx; only ids above zero
                // re-enable the amount box.
                if (int.Parse(cmbPeriodicity.Items[cmbPeriodicity.SelectedIndex].Value) > 0)
                {
                    txtAmount.Disabled = false;
                    txtAmount.Focus();
                }
            }
            catch (System.Threading.ThreadAbortException tex)
            {
                ErrorLog(df, "SendData1.aspx", "cmbPeriodicity_SelectedIndexChanged", tex.Message, "Error.aspx");
            }
            catch (Exception ex)
            {
                ErrorLog(df, "SendData1.aspx", "cmbPeriodicity_SelectedIndexChanged", ex.Message, "Error.aspx");
            }
        }

        #endregion

        #region "common methods"
        protected void FillProductDetail(string strBankId, string strInterfaceType, string strPeriodicity)
        {
            try
            {
                df = new DataFetcher(GenericConfigManager.PG_CONN_STRING);

                hdInterfaceType.Value = strInterfaceType;

                // Interface type EPI sets the transaction id to 0; any other value, empty
                // included, sets it to 1.
                if (hdInterfaceType.Value == "EPI")
                {
                    hdTransactionId.Value = "0";
                }
                else
                {
                    hdTransactionId.Value = "1";
                }

                hdBank.Value = strBankId;

                string strQuery;
                // Both values sit inside quoted literals of the EXEC string, so EscapeSql doubles
                // their single quotes.
                strQuery = "EXEC stp_GetProductsForBank '" + EscapeSql(strBankId) + "', '" + EscapeSql(hidManagerVersion.Value) + "'";
                FillDropDown(df, strQuery, cmbPeriodicity, "sProductName", "sProductId", strPeriodicity );
                // The amount is cleared after FillDropDown returns, so this also follows any
                // product handler call it made.
                txtAmount.Value = "";
            }
            catch (System.Threading.ThreadAbortException tex)
            {
                // Errors here are logged with the full exception text, not only the message as in
                // Page_Load.
                ErrorLog(df, "SendData1.aspx", "cmbBank_selectedIndexChanged", tex.ToString(), "Error.aspx");
            }
            catch (Exception ex)
            {
                ErrorLog(df, "SendData1.aspx", "cmbBank_selectedIndexChanged", ex.ToString(), "Error.aspx");
            }
        }

        protected void cmdAdd_ServerClick(object sender, System.EventArgs e)
        {
            // hdUrl is cleared on first load, so the target is whatever value arrives in the
            // posted hidden field.
            Response.Redirect(hdUrl.Value.Trim(), false);
        }

        #region Helper Methods

        public void ErrorLog(DataFetcher df, string strPageName, string strMethodName, string strErrMsg, string strRedirectUrl)
        {
            // The connection is closed first, then the message is logged under the PG category and
            // the user redirected; passing false lets the page keep running, so callers must
            // return after calling this.
            df.CloseConnection();
            LORVETRO.LogWriter.WriteLog(strPageName, strMethodName, strErrMsg, "PG");
            Response.Redirect(strRedirectUrl, false);
        }

        private static string EscapeSql(string value)
        {
            // Doubles each single quote and turns null into an empty string, e.g. O'Neil becomes
            // O''Neil.
            return (value ?? "").Replace("'", "''");
        }


        public void FillDropDown(DataFetcher df, string strQuery, System.Web.UI.WebControls.DropDownList dr, string strDataTextField, string strDataValField, string strSelectedValue)
        {

            int retVal = 0;
            string errMsg = "";

            // retVal and errMsg from the query are not checked; the first table is read straight
            // away.
            DataSet ds = df.ExecuteDataSet(strQuery, ref retVal, ref errMsg);
            df.CloseConnection();

            DataTable dtAll = ds.Tables[0];

            // A "Select Product" row is appended after the data rows, with the same text in the
            // value and text fields.
            DataRow allRow = dtAll.NewRow();
            allRow[strDataValField] = "Select Product";
            allRow[strDataTextField] = "Select Product";

            ds.Tables[0].Rows.Add(allRow);

            dr.DataSource = ds.Tables[0];
            dr.DataTextField = strDataTextField;
            dr.DataValueField = strDataValField;

            dr.DataBind();

            // The value is set after binding; a value not in the list makes the setter throw,
            // which FillProductDetail catches.
            dr.SelectedValue = strSelectedValue;
            // The list is locked on the chosen value and the amount box enabled; the product
            // handler below may disable it again.
            dr.Enabled = false;
            txtAmount.Disabled = false;
            // A non-empty product id runs the handler at once, with null arguments it does not
            // read, to load merchant details for the preselected product.
            if (strSelectedValue != string.Empty)
            {
                cmbPeriodicity_SelectedIndexChanged(null, null);
            }
        }


        #endregion

        #endregion



        #endregion
    }

}
