/*
 * Keeps the contact sync options in memory and converts them to and from XML. Load reads an
 * element by the same element and attribute names that SaveToXml writes, and it looks up children
 * by tag name, so their order does not matter. Load first empties the lists and the selection,
 * then fills them from the element. Scalar options change only when their attribute or child
 * element is present. Booleans are read through MaxSyncCriteria.GetBooleanAttribute with a default
 * value passed in.
 */
using System.Collections.Generic;
using System.Xml;

namespace BrivoRia
{
    /// <summary>
    /// Contact sync settings, loaded from and saved to a "Contacts" settings element: the favourite list of
    /// the server whose entries are synchronised, the Outlook category they get, and how phone fields map.
    /// </summary>
    public class MaxSyncContactCriteria
    {
        public bool Enabled { get; set; }
        public bool MaxWins { get; set; }
        public bool IgnoreMachineName { get; set; }
        public string Category { get; set; }
        public bool DeleteOutlookContact { get; set; }
        /// <summary>The server's favourite lists, and the one synchronised (null for none).</summary>
        public List<MaxFavoriteList> FavoriteLists { get; private set; }
        /// <summary>
        /// SaveToXml marks Selected only on the entry of FavoriteLists that compares equal to this
        /// with ==. A selection that is not in the list is not written.
        /// </summary>
        public MaxFavoriteList SelectedFavoriteList { get; set; }
        /// <summary>Which server phone field each Outlook phone field is synchronised with.</summary>
        public List<MaxPhoneMapEntry> PhoneMap { get; private set; }
        /// <summary>The server's phone field names.</summary>
        public List<string> ValrariaPhones { get; private set; }

        /// <summary>
        /// Category starts as "", the lists start empty and the boolean options start false.
        /// </summary>
        public MaxSyncContactCriteria()
        {
            Category = "";
            FavoriteLists = new List<MaxFavoriteList>();
            PhoneMap = new List<MaxPhoneMapEntry>();
            ValrariaPhones = new List<string>();
        }

        public void Load(XmlElement ContactSyncSettings)
        {
            // The lists are cleared before the null check. Load(null) therefore empties them and
            // the selection but keeps Enabled, Category and the other scalar options.
            FavoriteLists.Clear();
            PhoneMap.Clear();
            ValrariaPhones.Clear();
            SelectedFavoriteList = null;
            if (ContactSyncSettings == null)
                return;

            // Enabled's default is passed as "True", while the other boolean options below pass
            // "Yes".
            Enabled = MaxSyncCriteria.GetBooleanAttribute(ContactSyncSettings, "Enabled", true.ToString());
            // GetElementsByTagName searches all descendants, and indexing an empty XmlNodeList
            // returns null. A missing element therefore leaves Category and DeleteOutlookContact
            // unchanged.
            XmlElement SyncCriteria = (XmlElement)ContactSyncSettings.GetElementsByTagName("SyncCriteria")[0];
            if (SyncCriteria != null)
            {
                // GetAttribute returns "" for a missing attribute, so Category becomes "" rather
                // than null.
                Category = SyncCriteria.GetAttribute("Category");
                DeleteOutlookContact = MaxSyncCriteria.GetBooleanAttribute(SyncCriteria, "DeleteOutlookContact", "Yes");
            }
            XmlElement SyncCriteriaExt = (XmlElement)ContactSyncSettings.GetElementsByTagName("SyncCriteriaExt")[0];
            if (SyncCriteriaExt != null)
            {
                MaxWins = MaxSyncCriteria.GetBooleanAttribute(SyncCriteriaExt, "MaxWins", "Yes");
                IgnoreMachineName = MaxSyncCriteria.GetBooleanAttribute(SyncCriteriaExt, "IgnoreMachineName", "Yes");
            }
            foreach (XmlElement list in ContactSyncSettings.GetElementsByTagName("FavoriteList"))
            {
                int id;
                // A missing or non-numeric Id leaves id at 0 after TryParse.
                int.TryParse(list.GetAttribute("Id"), out id);
                MaxFavoriteList fav = new MaxFavoriteList { Id = id, Name = list.GetAttribute("Name") };
                FavoriteLists.Add(fav);
                // Only the exact value "Yes" selects a list. If several are marked, the last one
                // wins.
                if (list.GetAttribute("Selected") == "Yes")
                    SelectedFavoriteList = fav;
            }
            // Missing attributes give "" names, so an incomplete entry is still added.
            foreach (XmlElement phone in ContactSyncSettings.GetElementsByTagName("PhoneMapEntry"))
                PhoneMap.Add(new MaxPhoneMapEntry { OutlookPhoneName = phone.GetAttribute("Outlook"), ValrariaPhoneName = phone.GetAttribute("Valraria") });
            foreach (XmlElement phone in ContactSyncSettings.GetElementsByTagName("ValrariaPhone"))
                ValrariaPhones.Add(phone.GetAttribute("Name"));
        }

        /// <summary>Writes the layout Load reads.</summary>
        public void SaveToXml(XmlDocument setingsDoc, XmlElement root)
        {
            // Each call appends a new Contacts element under root and does not remove one written
            // before.
            XmlElement Contacts = setingsDoc.CreateElement("Contacts");
            // bool.ToString writes "True" or "False" here, while the other boolean attributes use
            // "Yes" and "No".
            Contacts.SetAttribute("Enabled", Enabled.ToString());
            root.AppendChild(Contacts);

            XmlElement SyncCriteria = setingsDoc.CreateElement("SyncCriteria");
            Contacts.AppendChild(SyncCriteria);
            // A null Category is written as "".
            SyncCriteria.SetAttribute("Category", Category ?? "");
            SyncCriteria.SetAttribute("DeleteOutlookContact", DeleteOutlookContact ? "Yes" : "No");

            XmlElement SyncCriteriaExt = setingsDoc.CreateElement("SyncCriteriaExt");
            Contacts.AppendChild(SyncCriteriaExt);
            SyncCriteriaExt.SetAttribute("MaxWins", MaxWins ? "Yes" : "No");
            // The attribute is written only when the option is on.
            if (IgnoreMachineName)
                SyncCriteriaExt.SetAttribute("IgnoreMachineName", "Yes");

            foreach (MaxFavoriteList fav in FavoriteLists)
            {
                XmlElement list = setingsDoc.CreateElement("FavoriteList");
                list.SetAttribute("Id", fav.Id.ToString());
                list.SetAttribute("Name", fav.Name);
                // Selected is written only for the selected entry and never as "No".
                if (fav == SelectedFavoriteList)
                    list.SetAttribute("Selected", "Yes");
                Contacts.AppendChild(list);
            }
            foreach (MaxPhoneMapEntry entry in PhoneMap)
            {
                XmlElement phone = setingsDoc.CreateElement("PhoneMapEntry");
                phone.SetAttribute("Outlook", entry.OutlookPhoneName ?? "");
                phone.SetAttribute("Valraria", entry.ValrariaPhoneName ?? "");
                Contacts.AppendChild(phone);
            }
            // The server's phone names are written in list order, and Load reads them back in
            // document order.
            foreach (string name in ValrariaPhones)
            {
                XmlElement phone = setingsDoc.CreateElement("ValrariaPhone");
                phone.SetAttribute("Name", name);
                Contacts.AppendChild(phone);
            }
        }
    }
}
