/*
 * Provides shared static helpers for the admin pages. They find section entries in the sections
 * XML configuration, build content URLs from them, query the licensing API and application
 * settings, and read the culture cookie. GetContentNode depends on GetSectionsXMLDocument, which
 * parses the configuration file once per session and keeps its XML text in session state. Both
 * flag checks turn any exception into false instead of letting it reach the page.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Xml;
using System.Web.UI.WebControls;
using Valraria.License;
using System.Configuration;

namespace RenvaZa {
public class General
{

    /// <summary>
    /// LicenseStatus compares user ids with this value to keep this account out of the user list
    /// when hosted cloud mode is on.
    /// </summary>
    public const string HiddenUserId = "HYZACFRCPL";


    /// <summary>
    /// Expects the node to have a url child element. For url "Users.aspx" and nodeId "42" the
    /// result is "~/Content/Users.aspx?CID=42".
    /// </summary>
    public static string FormCIDUrl(XmlNode node, string nodeId)
    {
        return "~/Content/" + node["url"].InnerText + "?CID=" + nodeId;
    }

    public static XmlDocument GetSectionsXMLDocument(Page _Page)
    {
        System.Web.SessionState.HttpSessionState session = _Page.Session;
        XmlDocument _XmlDocument;

        // The first call in a session loads the file and caches its text. Later calls reparse that
        // text, so each caller gets its own document and changes to it never reach the cached
        // copy.
        if (session["__SectionsXMLDocumentSessionID"] == null)
        {
            XmlDataSource _XmlDataSource = new XmlDataSource();
            _XmlDataSource.DataFile = "~/Config/sections.xml";
            _XmlDocument = _XmlDataSource.GetXmlDocument();
            session["__SectionsXMLDocumentSessionID"] = _XmlDocument.OuterXml;
        }

        else
        {
            string xmldata = (string)session["__SectionsXMLDocumentSessionID"];
            _XmlDocument = new XmlDocument();
            _XmlDocument.LoadXml(xmldata);

        }
        return _XmlDocument;
    }

    public static XmlNode GetContentNode(Page _Page, string ContentID)
    {
        //Retrieves corresponding XmlNode from XML Document
        XmlDocument _XmlDocument = GetSectionsXMLDocument(_Page);
        XmlNodeList _XmlNodeList = _XmlDocument.GetElementsByTagName("section");

        //Main node
        foreach (XmlNode _XmlNode in _XmlNodeList)
        {
            // Matching ignores case and covers only top-level sections and their direct
            // subsections. Each section needs an id attribute and a subsections child, or the
            // lookup throws. Returns null when nothing matches.
            if (_XmlNode.Attributes["id"].Value.ToUpper() == ContentID.ToUpper())
            {
                return _XmlNode;
            }

            //Check sub nodes
            XmlNode subsections = _XmlNode["subsections"];
            XmlNodeList subSectionList = subsections.ChildNodes;

            if (subSectionList.Count > 0)
            {
                foreach (XmlNode subsection in subSectionList)
                {
                    if (subsection.Attributes["id"].Value.ToUpperInvariant() == ContentID.ToUpperInvariant())
                    {
                        return subsection;
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Purpose:    Call Licensing API to check if the Valraria Mobile license is installed.
    /// </summary>
    public static bool IsMaxMobileLicenseInstalled()
    {
        try
        {
            LicenseControl license = new LicenseControl();

            int count = license.LicenseManagerGetLicenseCount(LicenseType.MOBILE_LICENSE);

            if (count > 0)
            {
                return true;
            }

            return false;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Returns true when the EnableHostedCloudMode application setting is "true".
    /// </summary>
    public static bool IsEnabledHostedCloudMode()
    {
        bool enabled = false;
        try
        {
            // The comparison ignores case, so "TRUE" also enables the mode. If the setting is
            // missing, ToString throws on null and the catch turns that into false.
            enabled = String.Compare(ConfigurationManager.AppSettings["EnableHostedCloudMode"].ToString(), "true", true) == 0;
        }
        catch (Exception)
        {
            enabled = false;
        }
        return enabled;
    }

    public static string GetCulturePreference(HttpRequest Request)
    {
        // Returns an empty string, not null, when the CulturePref cookie is absent.
        if (Request.Cookies["CulturePref"] != null)
        {
            return Request.Cookies["CulturePref"].Value;
        }
        else
        {
            return "";
        }
    }



}
}
