/*
 * Declares the flag and error enums the sync service returns and a SOAP client for it. Each method
 * sends its arguments through Invoke under the action named in its SoapDocumentMethod and copies
 * the answer array into its out parameters by position. The account is named by machine, user and
 * profile on every call. Authenticate, LastError, UploadDataChunk, Synchronize and Commit report
 * an OAuth error flag; UpdateSettings does not. Byte arrays travel as base64 in the XML.
 */
namespace BrivoRia.ValrariaSyncService {
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    /// <summary>What the server reports about the sync set-up of the user's account.</summary>
    [Flags]
    public enum enSyncFlags {
        /// <summary>
        /// As a Flags enum, the values combine: 3 means sync installed and contact sync forbidden
        /// together, so test single bits with a mask or HasFlag rather than with equality.
        /// </summary>
        eNone = 0,
        eMeciSyncInstalled = 1,
        eMeciContactSyncForbidden = 2,
    }

    /// <summary>Why the last synchronisation failed on the server.</summary>
    public enum enSyncError {
        eNone = 0,
        eException = 1,
        eWrongUserIdOrPassword = 2,
    }

    /// <summary>
    /// SOAP client of the server's Outlook synchronisation service ({server}/Services/OutlookSync/OutlookSyncService.svc):
    /// authenticate, store the sync criteria, upload the Outlook data in chunks, synchronise and commit.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [WebServiceBinding(Name="BasicHttpBinding_IOutlookSyncService", Namespace="http://tempuri.org/")]
    public partial class OutlookSyncService : SoapHttpClientProtocol {

        /// <summary>
        /// Ns serves as both the request and response namespace and the start of every SOAP action,
        /// which is Ns followed by "IOutlookSyncService/" and the method name.
        /// </summary>
        private const string Ns = "http://tempuri.org/";

        /// <summary>
        /// Sends the client version, the duplicate-check flag, the three account names and the
        /// token in one request, and fills five out values from one answer.
        /// </summary>
        [SoapDocumentMethod(Ns + "IOutlookSyncService/Authenticate", RequestNamespace=Ns, ResponseNamespace=Ns, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void Authenticate(int clientVersion, bool checkDuplicates, string machineName, string userName, string profileName, string authToken,
                out bool success, out bool syncSettingsExist, out string lastError, out enSyncFlags syncFlags, out bool oAuthError) {
            // The answer array lists the out values in the order of the parameters; the casts
            // below depend on that order matching what the server sends.
            object[] results = this.Invoke("Authenticate", new object[] { clientVersion, checkDuplicates, machineName, userName, profileName, authToken });
            success = (bool)results[0];
            syncSettingsExist = (bool)results[1];
            lastError = (string)results[2];
            syncFlags = (enSyncFlags)results[3];
            oAuthError = (bool)results[4];
        }

        /// <summary>
        /// force and checkOnly are passed to the server unchanged; this answer carries success,
        /// whether settings exist and an error text, but no OAuth flag.
        /// </summary>
        [SoapDocumentMethod(Ns + "IOutlookSyncService/UpdateSettings", RequestNamespace=Ns, ResponseNamespace=Ns, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void UpdateSettings(string machineName, string userName, string profileName, string criteriaXml, bool force, bool checkOnly,
                out bool success, out bool syncSettingsExist, out string lastError) {
            object[] results = this.Invoke("UpdateSettings", new object[] { machineName, userName, profileName, criteriaXml, force, checkOnly });
            success = (bool)results[0];
            syncSettingsExist = (bool)results[1];
            lastError = (string)results[2];
        }

        /// <summary>
        /// Reads the server's last recorded error for the account as an enSyncError code, the OAuth
        /// flag and a description text.
        /// </summary>
        [SoapDocumentMethod(Ns + "IOutlookSyncService/LastError", RequestNamespace=Ns, ResponseNamespace=Ns, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void LastError(string machineName, string userName, string profileName, out enSyncError syncError, out bool oAuthError, out string description) {
            object[] results = this.Invoke("LastError", new object[] { machineName, userName, profileName });
            syncError = (enSyncError)results[0];
            oAuthError = (bool)results[1];
            description = (string)results[2];
        }

        /// <summary>
        /// Each chunk is a separate call with its own success and OAuth flags, so a failed chunk
        /// can be detected before Synchronize runs.
        /// </summary>
        [SoapDocumentMethod(Ns + "IOutlookSyncService/UploadDataChunk", RequestNamespace=Ns, ResponseNamespace=Ns, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void UploadDataChunk(string machineName, string userName, string profileName, [XmlElement(DataType="base64Binary")] byte[] data,
                out bool success, out bool oAuthError) {
            object[] results = this.Invoke("UploadDataChunk", new object[] { machineName, userName, profileName, data });
            success = (bool)results[0];
            oAuthError = (bool)results[1];
        }

        /// <summary>
        /// Sends the data together with the criteria XML and returns the server's result as bytes
        /// decoded from base64, next to the success and OAuth flags.
        /// </summary>
        [SoapDocumentMethod(Ns + "IOutlookSyncService/Synchronize", RequestNamespace=Ns, ResponseNamespace=Ns, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void Synchronize(string machineName, string userName, string profileName, [XmlElement(DataType="base64Binary")] byte[] data, string criteriaXml,
                out bool success, out bool oAuthError, [XmlElement(DataType="base64Binary")] out byte[] result) {
            object[] results = this.Invoke("Synchronize", new object[] { machineName, userName, profileName, data, criteriaXml });
            success = (bool)results[0];
            oAuthError = (bool)results[1];
            result = (byte[])results[2];
        }

        /// <summary>
        /// Commit sends bytes in the same way as UploadDataChunk and gets back only the success and
        /// OAuth flags.
        /// </summary>
        [SoapDocumentMethod(Ns + "IOutlookSyncService/Commit", RequestNamespace=Ns, ResponseNamespace=Ns, Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void Commit(string machineName, string userName, string profileName, [XmlElement(DataType="base64Binary")] byte[] data,
                out bool success, out bool oAuthError) {
            object[] results = this.Invoke("Commit", new object[] { machineName, userName, profileName, data });
            success = (bool)results[0];
            oAuthError = (bool)results[1];
        }
    }
}
