public partial class UserControls_PopupHeader : System.Web.UI.UserControl
{
}
