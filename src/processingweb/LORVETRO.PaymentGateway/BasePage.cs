/*
 * Empty subclass of the WebForms Page; derived pages get only the standard Page behaviour.
 */
namespace LORVETRO.GenericBL
{
    public class BasePage : System.Web.UI.Page
    {
    }
}
