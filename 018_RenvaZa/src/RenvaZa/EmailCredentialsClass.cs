/*
 * Data contracts for two service exchanges. A token check sends a token and gets an integer code
 * back. A login sends database, user ID, password, vendor ID and app key, and gets a code plus a
 * data object that carries the new token.
 */
using System.Runtime.Serialization;

namespace RenvaZa
{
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
    /// The code and the nested Data are separate members, so a caller reads the token through
    /// Data.Token.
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
