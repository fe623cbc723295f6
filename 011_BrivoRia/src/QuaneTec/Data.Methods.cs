/*
 * Adds a GetSessionInfo call and a local-address check to the Data SOAP client. GetSessionInfo
 * sends the request bytes as base64 through Invoke and returns the first element of the answer
 * array as bytes.
 */
namespace BrivoRia.QuaneTec {
    using System;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    public partial class Data {

        /// <summary>The session (user id and the like) of the token in the request, as JSON bytes.</summary>
        [SoapDocumentMethod("http://Valraria.Data.Web/System/GetSessionInfo", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        [return: XmlElement("GetSessionInfoResult", DataType="base64Binary")]
        public byte[] GetSessionInfo([XmlElement(DataType="base64Binary")] byte[] request) {
            object[] results = this.Invoke("GetSessionInfo", new object[] { request });
            return ((byte[])(results[0]));
        }

        private bool IsLocalFileSystemWebService(string url) {
            // A null or empty URL gives false before new Uri is tried.
            if (((url == null) || ((object)url == (object)string.Empty))) {
                return false;
            }
            Uri wsUri = new Uri(url);
            if (((wsUri.Port >= 1024) && (string.Compare(wsUri.Host, "localHost", StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
}
