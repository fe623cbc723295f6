/*
 * Collects key/value entries as Meta objects, serializes them into a Metas XML document and sends
 * it through ActivationServiceClient.Activate, then keeps the returned element for later lookups.
 * Callers add entries with the Add methods, or pass everything to the convenience Activate
 * overload, which replaces the list. After Activate they read per-key results with
 * GetActivationToken and GetActivationFailureCode. Errors are not thrown: Activate stores
 * exception messages, the getters append their own messages to the same text, and GetLastError
 * returns it. The crypting methods each hand off to a new CryptingEngine.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Xml;
using Valraria.SharedUtilities.Activation;

using Valraria.Activation.Crypting;

namespace Valraria.SharedUtilities
{
    [System.Runtime.InteropServices.GuidAttribute("D844289B-EF60-46D2-A252-26CCDC1B401C")]
    public class ActivationInterface : IActivationInterface 
    {
        /// <summary>
        /// Entries for the next Activate call. The Add methods append to it, and the parameterless
        /// Activate does not clear it, so calling that overload again resends the earlier entries.
        /// </summary>
        List<Meta> m_lstMetas = new List<Meta>();
        string m_strLastError = string.Empty;
        /// <summary>
        /// Holds both service exception messages and lookup errors; only Activate resets it.
        /// </summary>
        string m_strLastResponse = string.Empty;
        /// <summary>
        /// Response from the last call that succeeded. A failed call leaves the previous response
        /// in place, because the assignment is never reached.
        /// </summary>
        XmlElement m_xmlReturn = null;

        public ActivationInterface()
        {
        }

        public void Activate()
        {
            try
            {
                m_strLastResponse = string.Empty;

                Valraria.SharedUtilities.Activation.ActivationServiceClient client = new SharedUtilities.Activation.ActivationServiceClient();
                XmlDocument xmlDoc = Serialize(m_lstMetas);
                m_xmlReturn = client.Activate(xmlDoc.DocumentElement);
            }

            catch (Exception ex)
            {
                m_strLastResponse = ex.Message;

                // Outer message "A" with inner message "B" gives "A - B".
                if (ex.InnerException != null)
                    m_strLastResponse += @" - " + ex.InnerException.Message;
            }

        }

        public void AddMNT(string mnt)
        {
            AddMetaData("MNT", mnt, 0);
        }

        public void AddPSN(string psn)
        {
            AddMetaData("PSN", psn, 0);
        }

        public void AddPLN(string pln)
        {
            AddMetaData("PLN", pln, 0);
        }

        /// <summary>
        /// true maps to action code 1 and false to 2; the MNT, PSN and PLN helpers and the
        /// convenience Activate use 0.
        /// </summary>
        public void AddMetaData(string key, string value, bool UseInTokenGeneration)
        {
            AddMetaData(key, value, UseInTokenGeneration ? 1 : 2);
        }

        void AddMetaData(string key, string value, int actionCode)
        {
            m_lstMetas.Add(new Meta() { ActionCode = actionCode, KeyType = key, StringValue = value });
        }

        public string GetActivationToken(string key)
        {
            if (m_xmlReturn != null)
            {
                // The XPath "//" searches the whole response document, so key "PSN" matches the
                // first Activation_PSN_Response element at any depth.
                XmlNode node = m_xmlReturn.SelectSingleNode("//Activation_" + key + "_Response");

                // A missing node or Token child appends an error and falls through to return an
                // empty string, the same value as an empty token, so GetLastError is the way to
                // tell them apart.
                if (node != null)
                    if (node["Token"] != null)
                        return node["Token"].InnerText;
                    else
                        AddToLastError("Token did not exist!");
                else
                    AddToLastError("Response did not exist!");

            }

            else
            {
                AddToLastError("No Return XML");
                return "";
            }

            return "";

        }

        public int GetActivationFailureCode(string key)
        {
            if (m_xmlReturn != null)
            {
                XmlNode node = m_xmlReturn.SelectSingleNode("//Activation_" + key + "_Response");

                // Returns 0 when the response or its ErrorCode child is missing, after adding the
                // reason to the error text.
                if (node != null)
                    if (node["ErrorCode"] != null)
                        return int.Parse(node["ErrorCode"].InnerText);
                    else
                        AddToLastError("ErrorCode did not exist!");
                else
                    AddToLastError("Response did not exist!");

            }
            else
                AddToLastError("No Return XML");

            return 0;
        }

        void AddToLastError(string strValue)
        {
            // Each message is prefixed with a newline, so the text starts with a line break when
            // no exception message came before it.
            m_strLastResponse += Environment.NewLine + strValue;
        }

        public string GetLastError()
        {
            return m_strLastResponse;
        }

        //Additional Convenience Methods

        public void Activate(string CustomerNumber, string CompanyName, string FirstName, string LastName, string EmailAddress, string ProductCode, string PSN, string[] PLNs)
        {
            // Replaces the list instead of extending it, so entries added earlier with the Add
            // methods are not sent.
            m_lstMetas = new List<Meta>();
            Meta objMeta = new Meta();
            objMeta.KeyType = "CustomerNumber";
            objMeta.StringValue = CustomerNumber;
            objMeta.ActionCode = 0;
            m_lstMetas.Add(objMeta);
            objMeta = new Meta();
            objMeta.KeyType = "CompanyName";
            objMeta.StringValue = CompanyName;
            objMeta.ActionCode = 0;
            m_lstMetas.Add(objMeta);
            objMeta = new Meta();
            objMeta.KeyType = "FirstName";
            objMeta.StringValue = FirstName;
            objMeta.ActionCode = 0;
            m_lstMetas.Add(objMeta);
            objMeta = new Meta();
            objMeta.KeyType = "LastName";
            objMeta.StringValue = LastName;
            objMeta.ActionCode = 0;
            m_lstMetas.Add(objMeta);
            objMeta = new Meta();
            objMeta.KeyType = "EmailAddress";
            objMeta.StringValue = EmailAddress;
            objMeta.ActionCode = 0;
            m_lstMetas.Add(objMeta);
            objMeta = new Meta();
            objMeta.KeyType = "ProductCode";
            objMeta.StringValue = ProductCode;
            objMeta.ActionCode = 0;
            m_lstMetas.Add(objMeta);
            objMeta = new Meta();
            objMeta.KeyType = "PSN";
            objMeta.StringValue = PSN;
            objMeta.ActionCode = 0;
            m_lstMetas.Add(objMeta);


            // Each PLN becomes its own entry with surrounding whitespace trimmed; e.g. [" A1 ",
            // "B2"] adds PLN entries "A1" and "B2" after the seven fixed entries.
            foreach (string strPLN in PLNs)
                m_lstMetas.Add(new Meta() { KeyType = "PLN", StringValue = strPLN.Trim(), ActionCode = 0 });

            Activate();
        }

        XmlDocument Serialize(List<Meta> metas)
        {
            XmlDocument xmlDocument = new XmlDocument();
            // The declaration goes in before Metas; XmlDocument allows only one root element, and
            // Metas becomes it.
            XmlNode declarationNode = xmlDocument.AppendChild(xmlDocument.CreateXmlDeclaration("1.0", "UTF-8", null));

            XmlElement metasElement = xmlDocument.CreateElement("Metas");

            // An empty list still yields an empty Metas element, which is sent as is.
            foreach (Meta meta in metas)
                Serialize(xmlDocument, metasElement, meta);

            xmlDocument.AppendChild(metasElement);

            return xmlDocument;
        }

        void Serialize(XmlDocument xmlDocument, XmlElement parentElement, Meta meta)
        {
            // An entry with ActionCode 1, KeyType "PSN" and value "X" becomes <Meta
            // _ActionCode="1"><KeyType>PSN</KeyType><StringValue>X</StringValue></Meta>.
            XmlElement metaElement = xmlDocument.CreateElement("Meta");
            metaElement.SetAttribute("_ActionCode", meta.ActionCode.ToString());

            XmlElement keyTypeElement = xmlDocument.CreateElement("KeyType");
            keyTypeElement.InnerText = meta.KeyType;

            XmlElement StringValueElement = xmlDocument.CreateElement("StringValue");
            StringValueElement.InnerText = meta.StringValue;

            metaElement.AppendChild(keyTypeElement);
            metaElement.AppendChild(StringValueElement);

            parentElement.AppendChild(metaElement);
        }

        #region Crypting Operations

        public string Encrypt(string str)
        { 
            // Each call builds a fresh CryptingEngine, so no engine state is kept between calls.
            CryptingEngine crypting=new CryptingEngine();
            return crypting.EncryptStrong(str);
        }

        public string Decrypt(string str)
        {
            CryptingEngine crypting=new CryptingEngine();
            return crypting.DecryptStrong(str);
        }

        public string ComputeHash(string str)
        {
            CryptingEngine crypting=new CryptingEngine();
            return crypting.ComputeHash(str);
        }

        #endregion

    }
}
