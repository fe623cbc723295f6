/*
 * Obtains a web API token by sending an AuthenticateRequest, serialized as JSON, to the
 * Authenticate operation through a QuaneTec.DataClient. The client's binding security follows the
 * URL scheme, the Windows-authentication flag and whether a basic password is given. The reply is
 * read as an AuthenticateResponse, and its token is returned only when Code is 0. Any failure
 * during the call or the parsing gives null. The DataContract classes below fix the JSON shapes
 * exchanged with the service.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Security.Principal;
using System.ServiceModel;

namespace Valraria.Notification.Iterator
{
    public class WebAPIClient
    {
        /// <summary>
        /// Vendor id and app key are always sent empty. Creating the client and serializing the
        /// request happen before the try, so exceptions there, such as from a malformed URL, reach
        /// the caller instead of giving null.
        /// </summary>
        public static string GetWebAPIToken(string APIUrl, string database, string UserId, string Password, bool useWinAuth, string basicAuthenticationPassword)
        {
            string vendorId = "";
            string appKey = "";
            string webAPIToken = null;

            bool useSSL = APIUrl.ToLowerInvariant().StartsWith("https://");
            QuaneTec.DataClient dc = GetDataClient(APIUrl, useWinAuth, useSSL, basicAuthenticationPassword);

            DataContractJsonSerializer serializerRequest = new DataContractJsonSerializer(typeof(AuthenticateRequest));
            Stream ms = new MemoryStream();
            serializerRequest.WriteObject(ms, new AuthenticateRequest
            {
                Database = database,
                UID = UserId,
                Password = Password,
                VendorId = vendorId,
                AppKey = appKey
            });
            // WriteObject leaves the position at the end of the stream, so without this rewind the
            // service would read an empty body.
            ms.Seek(0, SeekOrigin.Begin);

            try
            {
                Stream response = dc.Authenticate(ms);

                DataContractJsonSerializer serializerData = new DataContractJsonSerializer(typeof(AuthenticateResponse));
                AuthenticateResponse authenticateResponse = (AuthenticateResponse)serializerData.ReadObject(response);

                // a code of 0 means the authentication succeeded
                if (authenticateResponse.Code == 0)
                {
                    // A Code of 0 with a missing Data object throws here and is caught by the
                    // block below, which also gives null.
                    webAPIToken = authenticateResponse.Data.Token;
                }
            }
            catch
            {
                // do nothing
            }
            return webAPIToken;
        }

        /// <summary>
        /// With Windows auth over https, a basic password selects Transport security with Basic
        /// credentials; without one, Transport security uses Windows credentials. Windows auth over
        /// http always uses TransportCredentialOnly with Windows credentials. Without Windows auth,
        /// only the mode is set: Transport for https and None for http.
        /// </summary>
        private static QuaneTec.DataClient GetDataClient(string url, bool useWinAuth, bool useSSL, string basicAuthenticationPassword)
        {
            var binding = new BasicHttpBinding();
            var endpoint = new EndpointAddress(url);

            if (useWinAuth)
            {
                // Unhandled HTTP error: The request requires Digest authentication security scheme.
                // this error shows up in the windows eventvwr log file - this allows the web API
                // requests to fallback to using Windows Authentication

                if (useSSL)
                {
                    binding.Security.Mode = BasicHttpSecurityMode.Transport;
                }
                else
                {
                    // Without SSL, TransportCredentialOnly authenticates over plain HTTP without
                    // encrypting the messages.
                    binding.Security.Mode = BasicHttpSecurityMode.TransportCredentialOnly;
                }
                // Basic is chosen only over SSL. The identical test further down must stay in
                // step, so that a user name and password are supplied exactly when Basic is the
                // credential type.
                if (!string.IsNullOrEmpty(basicAuthenticationPassword) && useSSL)
                {
                    binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;
                }
                else
                {
                    binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Windows;
                }
            }
            else
            {
                if (useSSL)
                {
                    binding.Security.Mode = BasicHttpSecurityMode.Transport;
                }
                else
                {
                    binding.Security.Mode = BasicHttpSecurityMode.None;
                }
            }

            var client = new QuaneTec.DataClient(binding, endpoint);
            if (useWinAuth)
            {
                if (!string.IsNullOrEmpty(basicAuthenticationPassword) && useSSL)
                {
                    client.ClientCredentials.UserName.UserName = System.Environment.UserDomainName + "\\" + System.Environment.UserName;
                    client.ClientCredentials.UserName.Password = basicAuthenticationPassword;
                }
                else
                {
                    // Delegation lets the service act on the caller's Windows identity beyond the
                    // service itself.
                    client.ClientCredentials.Windows.AllowedImpersonationLevel = TokenImpersonationLevel.Delegation;
                }
            }

            return client;
        }
    }

	
	/// <summary>
	/// JSON shape of the TokenValid request; TokenValidResponse carries that operation's result
	/// code.
	/// </summary>
	[DataContract]
	public class TokenValidRequest
	{
		[DataMember]
		public string Token { get; set; }
	}

	[DataContract]
	public class TokenValidResponse
	{
		[DataMember]
		public int Code { get; set; }
	}

	[DataContract]
	public class AuthenticateRequest
	{
		[DataMember]
		public string Database { get; set; }
		[DataMember]
		public string UID { get; set; }
		[DataMember]
		public string Password { get; set; }
		[DataMember]
		public string VendorId { get; set; }
		[DataMember]
		public string AppKey { get; set; }
	}

	[DataContract]
	public class AuthenticationResponseData
	{
		[DataMember]
		public string Token { get; set; }
	}

	/// <summary>
	/// Code 0 marks success, in which case Data holds the token.
	/// </summary>
	[DataContract]
	public class AuthenticateResponse
	{
		[DataMember]
		public int Code { get; set; }
		[DataMember]
		public AuthenticationResponseData Data { get; set; }
	}
}
