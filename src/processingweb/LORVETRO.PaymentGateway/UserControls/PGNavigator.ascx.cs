public partial class UserControls_PGNavigator : System.Web.UI.UserControl
{
}
