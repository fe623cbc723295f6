/*
 * Appends item elements to a ribbon drop-down node and hands back, through ref parameters, the
 * default type's id and label and a map from item id to label. The "none" item is always added
 * first and stays the default unless a server type carries Default="1". When the server call
 * fails, "none" is the only item.
 */
using System.Collections.Generic;
using System.Xml;

namespace BrivoRia
{
    /// <summary>
    /// Fills the compose ribbon's e-mail type drop-down with the types the server offers the current user
    /// (GETEMAILTYPEITEMS). Item ids read "EmailType_{type id}_{aggregation}"; "EmailType_0_0" is "none".
    /// </summary>
    internal class EmailTypeItems
    {
        internal const string NoneId = "EmailType_0_0";

        public void RegenerateXML(XmlDocument doc, XmlNode dropDown, string ns, ref string defaultEmailType,
            ref string defaultEmailTypeName, ref Dictionary<string, string> types)
        {
            // A new dictionary replaces the caller's map rather than clearing it.
            types = new Dictionary<string, string>();
            defaultEmailType = NoneId;
            defaultEmailTypeName = UtilitiesResString.ResString("EMAIL_TYPE_NONE");
            AddItem(doc, dropDown, ns, NoneId, defaultEmailTypeName);
            types[NoneId] = defaultEmailTypeName;

            string xml = "";
            // On failure the method returns with only the "none" item and "none" as the default.
            if (!new TalkToServer().GetEmailTypeXml(ref xml))
                return;
            XmlDocument answer = new XmlDocument();
            // With no resolver, no external entities or DTDs are fetched while loading.
            answer.XmlResolver = null;
            // Malformed text throws XmlException, which is not caught here.
            answer.LoadXml(xml);
            foreach (XmlElement type in answer.GetElementsByTagName("EmailType"))
            {
                // Id 7 with Aggregation 2 gives "EmailType_7_2". Missing attributes become "",
                // which gives "EmailType__".
                string id = "EmailType_" + type.GetAttribute("Id") + "_" + type.GetAttribute("Aggregation");
                string name = type.GetAttribute("Name");
                AddItem(doc, dropDown, ns, id, name);
                // A duplicate id keeps the last name in the map, but both items still reach the
                // drop-down.
                types[id] = name;
                // Only the exact value "1" counts. If several types are marked, the last one
                // becomes the default.
                if (type.GetAttribute("Default") == "1")
                {
                    defaultEmailType = id;
                    defaultEmailTypeName = name;
                }
            }
        }

        private static void AddItem(XmlDocument doc, XmlNode dropDown, string ns, string id, string label)
        {
            // The item is created in the ribbon's namespace so it belongs to the same XML
            // vocabulary as the drop-down.
            XmlElement item = doc.CreateElement("item", ns);
            item.SetAttribute("id", id);
            item.SetAttribute("label", label);
            dropDown.AppendChild(item);
        }
    }
}
