using System;
using System.Text;
using System.Xml;

namespace Valraria.Data.Import
{
    /// <summary>
    /// Imports a dashboard template file (the files under "Dashboard Templates", which the database management pages
    /// import into a new address book) into the library as a dashboard template
    /// (<see cref="LibraryItemType.KeyIndicator_DashBoard_Template"/>). The file is the XML form of a dashboard: a
    /// Dashboard element whose attributes are its settings and a KeyIndicator element per indicator (IndicatorID names
    /// it). The library keeps the definition text the dashboard generator reads: a [SETTINGS] section, then a section
    /// per indicator, one name=value line per attribute (the values are already escaped the same way in both forms).
    /// </summary>
    public class DashboardImporter
    {
        private readonly AddressBookMaster m_abMaster;
        private readonly string m_sLoginString;

        public DashboardImporter(AddressBookMaster abMaster, string loginString)
        {
            m_abMaster = abMaster;
            m_sLoginString = loginString;
        }

        /// <summary>Imports one dashboard. A file without a Dashboard_Version gets <paramref name="version"/>; a
        /// template of the same name is replaced when <paramref name="replaceExisting"/> is set, else kept.</summary>
        public void ImportXML(string xml, string version, bool replaceExisting)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            XmlElement dashboard = doc.DocumentElement;
            if (dashboard.GetAttribute("Dashboard_Version").Length == 0)
                dashboard.SetAttribute("Dashboard_Version", version ?? "");

            StringBuilder definition = new StringBuilder("[SETTINGS]\r\n");
            AppendSettings(definition, dashboard, "");
            foreach (XmlElement indicator in dashboard.GetElementsByTagName("KeyIndicator"))
            {
                definition.Append('[').Append(indicator.GetAttribute("IndicatorID")).Append("]\r\n");
                AppendSettings(definition, indicator, "IndicatorID");
            }
            byte[] data = Encoding.UTF8.GetBytes(definition.ToString());

            BridaTix.Library table = (BridaTix.Library)m_abMaster.CreateDocumentAccess(m_sLoginString).m_pMaHost.CreateObject("Library", m_sLoginString);
            table.Clear();
            table.Item_Type = (int)LibraryItemType.KeyIndicator_DashBoard_Template;
            table.Name = dashboard.GetAttribute("Dashboard_Name");
            if (table.Select(1))
            {
                if (replaceExisting)
                {
                    table.Data = data;
                    table.Size = data.Length;
                    table.Update();
                }
                table.EndSelect();
                return;
            }
            table.Status = 1;
            table.Private = 0;
            table.Data = data;
            table.Size = data.Length;
            if (!table.Insert())
                throw new MxException("The dashboard " + table.Name + " could not be imported.");
        }

        private static void AppendSettings(StringBuilder definition, XmlElement element, string skip)
        {
            foreach (XmlAttribute attribute in element.Attributes)
            {
                if (attribute.Name != skip)
                    definition.Append(attribute.Name).Append('=').Append(attribute.Value).Append("\r\n");
            }
        }
    }
}
