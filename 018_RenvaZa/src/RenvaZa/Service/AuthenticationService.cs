/*
 * Exposes one script-callable web method, with session state enabled, that returns the token from
 * WebAPIUtility.GetWebAPIToken unchanged as a JSON response to browser script.
 */
using System.Web;
using System.Web.Services;
using System.Web.Script.Serialization;
using System.Web.Script.Services;
using System.ComponentModel;
using System.Web.Security;
using RenvaZa.Service;

namespace RenvaZa.Service
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ToolboxItem(false)]
    [ScriptService]
    public class AuthenticationService : System.Web.Services.WebService
    {
        [WebMethod(EnableSession = true), ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public string GetWebAPIToken()
        {
            return RenvaZa.WebAPIUtility.GetWebAPIToken();
        }
    }
}
