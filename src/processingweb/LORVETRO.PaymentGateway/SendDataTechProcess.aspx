<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="SendDataTechProcess.aspx.cs" Inherits="LORVETRO.PaymentGateway.SendDataTechProcess" %>
<%@ Register Src="~/UserControls/PopupHeader.ascx" TagName="PopupHeader" TagPrefix="uc1" %>
<%@ Register Src="~/UserControls/PGNavigator.ascx" TagName="PGNavigator" TagPrefix="uc2" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Payment Gateway</title>
</head>
<body>
    <form id="form1" runat="server">
        <uc1:PopupHeader ID="PopupHeader1" runat="server" />
        <uc2:PGNavigator ID="PGMenus1" runat="server" />
        <input type="hidden" id="hdWinWidth" runat="server" />
        <input type="hidden" id="hdWinHeight" runat="server" />
        <input type="hidden" id="hdPeriodicity" runat="server" />
        <input type="hidden" id="hdTotalAmount" runat="server" />
        <input type="hidden" id="hdAgencyDetails" runat="server" />
        <input type="hidden" id="hdContent" runat="server" />
        <input type="hidden" id="hdInterfaceType" runat="server" />
        <input type="hidden" id="hdUserID" runat="server" />
        <input type="hidden" id="hdUserGroupId" runat="server" />
        <input type="hidden" id="hdProduct" runat="server" />
        <input type="hidden" id="hdKey" runat="server" />
        <input type="hidden" id="hdTransactionId" runat="server" />
        <input type="hidden" id="hdManagerId" runat="server" />
        <input type="hidden" id="hdBankId" runat="server" />
        <input type="hidden" id="hdBank" runat="server" />
        <input type="hidden" id="hdUrl" runat="server" />
        <input type="hidden" id="hidManagerVersion" runat="server" />
        <table>
            <tr>
                <td><asp:Label ID="Label2" runat="server" Text="Product" /></td>
                <td><asp:DropDownList ID="cmbPeriodicity" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbPeriodicity_SelectedIndexChanged" /></td>
            </tr>
            <tr>
                <td><asp:Label ID="Label1" runat="server" Text="Amount" /></td>
                <td><input type="text" id="txtAmount" runat="server" /></td>
            </tr>
            <tr>
                <td></td>
                <td><input type="button" id="cmdAdd" runat="server" value="Add" onserverclick="cmdAdd_ServerClick" /></td>
            </tr>
        </table>
        <asp:Label ID="lblPayOutDisableMsg" runat="server" />
    </form>
</body>
</html>
