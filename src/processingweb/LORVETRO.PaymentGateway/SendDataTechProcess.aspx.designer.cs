namespace LORVETRO.PaymentGateway
{
    public partial class SendDataTechProcess
    {
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::UserControls_PopupHeader PopupHeader1;
        protected global::UserControls_PGNavigator PGMenus1;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdWinWidth;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdWinHeight;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdPeriodicity;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdTotalAmount;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdAgencyDetails;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdContent;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdInterfaceType;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdUserID;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdUserGroupId;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdProduct;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdKey;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdTransactionId;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdManagerId;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdBankId;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdBank;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdUrl;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hidManagerVersion;
        protected System.Web.UI.WebControls.Label Label2;
        protected System.Web.UI.WebControls.DropDownList cmbPeriodicity;
        protected System.Web.UI.WebControls.Label Label1;
        protected System.Web.UI.HtmlControls.HtmlInputText txtAmount;
        protected System.Web.UI.HtmlControls.HtmlInputButton cmdAdd;
        protected System.Web.UI.WebControls.Label lblPayOutDisableMsg;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
