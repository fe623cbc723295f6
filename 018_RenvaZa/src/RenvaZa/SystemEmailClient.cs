/*
 * Declares a WCF contract for sending a system email, but CallService returns an empty string
 * without using its arguments or calling any service.
 */
using System.Web;
using System.ServiceModel;
using Valraria.Data;

namespace RenvaZa
{
    internal class SystemEmailClient
    {
        [ServiceContract]
        public interface IWCFService
        {
            [OperationContract]
            string SendSystemEmail(string From, string To, string Subject, string Body); 
        }

        internal static string CallService(GlobalAccess ga,string From, string To, string Subject, string Body)
        {
            return "";
        }
    }
}
